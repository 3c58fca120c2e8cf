using ici.abbr;

namespace ici
{
  public enum NodeState
  {
    /// <summary>
    /// Zero is the default, so a state that has not been set reads as Unavailable.
    /// </summary>
    Unavailable = 0,
    Online,
    Offline,
    Deleted
  }

  #region Delegates
  public delegate void OnLogMessageDelegate(IciNode node, LogMessage msg);
  public delegate void OnElogMessageDelegate(IciNode node, ElogMessage msg);
  public delegate void OnDeviceCreateDelegate(ips.Device dev);
  public delegate void OnDeviceChangedDelegate(ips.Device dev);
  public delegate void OnStateChangeDelegate(IciNode node, NodeState newState, NodeState oldState);


  #endregion
}
