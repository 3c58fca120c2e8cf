using System.ComponentModel;

namespace DRAVEVIO.Robotics.Internal
{
  /// <summary>
  /// Both values are fixed by the constructor and exposed read-only. A default instance reports
  /// false and the RmmpStatus zero value.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public struct RmmpInfo
  {
    private bool _currentUser;
    private RmmpStatus _status;

    /// <summary>
    /// Constructor of RmmpInfo
    /// </summary>
    /// <param name="isCurrent">Indicate whether current consumer is the current user or not</param>
    /// <param name="status">Rmmp status</param>
    public RmmpInfo(bool isCurrent, RmmpStatus status)
    {
      _status = status;
      _currentUser = isCurrent;
    }

    /// <summary>
    /// Return Rmmp status
    /// </summary>
    public RmmpStatus Status
    {
      get
      {
        return _status;
      }
    }

    /// <summary>
    /// Return whether current consumer is the current user or not
    /// </summary>
    public bool CurrentUserHasRmmp
    {
      get
      {
        return _currentUser;
      }
    }
  } // end class
} // end namespace
