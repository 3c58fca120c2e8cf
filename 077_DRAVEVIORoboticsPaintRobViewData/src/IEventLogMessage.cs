/*
 * The fields of one event log message: source, number, severity, category, status, timestamp and
 * texts, with a read-only Description.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog
{
  public interface IEventLogMessage
  {
    string Body { get; set; }
    int Category { get; set; }
    int EventLogMessageId { get; set; }
    int Number { get; set; }
    int Severity { get; set; }
    string Source { get; set; }
    int Status { get; set; }
    DateTime TimeStamp { get; set; }
    string Title { get; set; }
    string Description { get; }
  }
}
