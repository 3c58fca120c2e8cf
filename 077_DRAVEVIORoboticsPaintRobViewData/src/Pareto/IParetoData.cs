/*
 * Error count of one message for a Pareto chart, comparable for sorting.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Pareto
{
  public interface IParetoData : IComparable
  {
    int ErrorCount { get; }
    int Number { get; }
    Severity Severity { get; }
    string Title { get; set; }
    string Source { get; }
  }
}
