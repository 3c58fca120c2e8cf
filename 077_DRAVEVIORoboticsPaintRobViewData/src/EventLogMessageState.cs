/*
 * Marks a stored event log message as unread, read or deleted.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog
{
  public enum EventLogMessageState
  {
    Unread = 0,
    Read = 1,
    Deleted = 2
  }
}
