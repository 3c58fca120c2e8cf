using System;

namespace DRAVEVIO.Robotics.Controllers.Hosting
{
  /// <summary>
  /// Describes a logon operation.
  /// </summary>
  public class LogonOperation : UasOperation
  {
    /// <summary>
    /// Stays 0 unless Complete(int) is called.
    /// </summary>
    private int _userId;

    public LogonOperation(UserInfo user, Guid id, INotify destination)
      : base(user, id, destination)
    {
    }

    /// <summary>
    /// Gets the user id associated with this logon.
    /// </summary>
    public int UserId
    {
      get
      {
        return _userId;
      }
    }

    public override void Complete()
    {
      base.Complete();
    }

    /// <summary>
    /// Stores the id assigned by the host before marking the operation complete, so the completion
    /// handler can read it.
    /// </summary>
    public void Complete(int userId)
    {
      _userId = userId;

      base.Complete();
    }
  }
}
