/*
 * Administrative operation that adds a timestamp index for event log messages.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog
{
  public interface IEventLogMessageAdmin
  {
    void AddEventLogMessageTimeStampIndex();
  }
}
