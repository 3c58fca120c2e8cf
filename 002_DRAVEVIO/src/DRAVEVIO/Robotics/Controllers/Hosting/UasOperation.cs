using System;

namespace DRAVEVIO.Robotics.Controllers.Hosting
{
  /// <summary>
  /// Provides a base class for a UasOperation.
  /// </summary>
  public abstract class UasOperation : NotifyOperation
  {
    private UserInfo _user;

    /// <summary>
    /// The user is stored by the base constructor before it notifies the host.
    /// </summary>
    protected UasOperation(UserInfo user, Guid id, INotify destination)
      : base(id, destination, op => ((UasOperation)op)._user = user)
    {
    }

    /// <summary>
    /// Gets information about the logged on user whose id is <code>SystemId</code> .
    /// </summary>
    public UserInfo User
    {
      get
      {
        return this._user;
      }
    }
  }
}
