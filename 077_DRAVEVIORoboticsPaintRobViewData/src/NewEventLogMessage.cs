/*
 * Event handler signature that passes the sender and the new event log message.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog
{
  public delegate void NewEventLogMessage(object sender, IEventLogMessage eventLogMessage);
}
