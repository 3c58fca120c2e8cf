/*
 * Message severities; each value is a distinct bit, with None as zero.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog
{
  public enum Severity
  {
    None = 0,
    Debug = 8,
    Info = 1,
    Warning = 2,
    Error = 4
  }
}
