using System.ComponentModel;

namespace DRAVEVIO.Robotics.Internal
{
  /// <summary>
  /// Both values are fixed by the constructor and exposed read-only, so one instance answers both
  /// questions. A default instance reports false and the status enum's zero value.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public struct MastershipInfo
  {
    // A set of information that two consumer can perform
    // this is done to avoid two calls to the Get method in
    // the client which may be time consuming.
    private bool _currentUser;
    private MastershipStatus _status;

    /// <summary>
    /// Constructor of MastershipInfo
    /// </summary>
    /// <param name="isCurrent">Indicate whether current consumer is the current user or not</param>
    /// <param name="status">Mastership status</param>
    public MastershipInfo(bool isCurrent, MastershipStatus status)
    {
      _currentUser = isCurrent;
      _status = status;
    }

    /// <summary>
    /// Return whether current consumer is the current user or not
    /// </summary>
    public bool CurrentUserIsMaster
    {
      get
      {
        return _currentUser;
      }
    }

    /// <summary>
    /// Return mastership status
    /// </summary>
    public MastershipStatus Status
    {
      get
      {
        return _status;
      }
    }

  } // end class
} // end namespace
