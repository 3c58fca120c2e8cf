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
    Deleted,
    /// <summary>
    /// Reported by a node that is still starting; listeners see it as Offline.
    /// </summary>
    Startup
  }

  /// <summary>
  /// Command codes of cmd.execute. The values only have to agree with the native ICI library.
  /// </summary>
  public enum IciService
  {
    ICI_CMD_THIS_NODE = 0x100,
    ICI_CMD_DEVICE_INFO = 0x101
  }

  /// <summary>
  /// Sub-commands of ICI_CMD_THIS_NODE, and the bits of the startup_complete reply.
  /// </summary>
  public enum this_info
  {
    execution_time = 0,
    startup_complete = 1,
    MaskComplete = 0x01,
    MaskSuccess = 0x02
  }

  public enum this_general
  {
    execute_user_cmd = 0x10
  }

  /// <summary>
  /// Unit numbers of event-log messages (ElogMessage.Unit).
  /// </summary>
  public static class ElogUnitType
  {
    public const int Device = 1;
  }

  #region Delegates
  public delegate void OnLogMessageDelegate(IciNode node, LogMessage msg);
  public delegate void OnElogMessageDelegate(IciNode node, ElogMessage msg);
  public delegate void OnDeviceCreateDelegate(ips.Device dev);
  public delegate void OnDeviceChangedDelegate(ips.Device dev);
  public delegate void OnStateChangeDelegate(IciNode node, NodeState newState, NodeState oldState);


  #endregion
}

namespace ici.abbr
{
  /// <summary>
  /// Command code of the XY-curve service.
  /// </summary>
  public enum cmd_t
  {
    XYC = 0x104
  }

  /// <summary>
  /// Sub-commands of cmd_t.XYC: find lists the curve owners, get reads one curve.
  /// </summary>
  public enum action : byte
  {
    find = 0,
    get = 1
  }

  /// <summary>
  /// Multicast codes; 2 is the calibration progress multicast that Calibration subscribes.
  /// </summary>
  public enum mcast_id_t : byte
  {
    XYCURVE = 3,
    CURVEPOINT = 4
  }
}
