using System;

namespace DRAVEVIO.Robotics.Controllers.Hosting
{
  /// <summary>
  /// Describes a logoff operation.
  /// </summary>
  public class LogoffOperation : UasOperation
  {
    /// <summary>
    /// A logoff for the given user. The host is notified as soon as the object is constructed.
    /// </summary>
    public LogoffOperation(UserInfo user, Guid id, INotify destination)
      : base(user, id, destination)
    {
    }
  }
}
