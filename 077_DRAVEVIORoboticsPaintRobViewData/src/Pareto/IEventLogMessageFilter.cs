/*
 * Filter key naming one message by its source and number.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Pareto
{
  public interface IEventLogMessageFilter
  {
    string Source { get; }
    int Number { get; }
  }
}
