/*
 * Pareto entries for the span From to To. Adds error counts by index, source or overall,
 * percentages, maximum and total counts, source lookup, message titles and a settable message
 * filter.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Pareto
{
  public interface IParetoDataCollection : IList<IParetoData>
  {
    DateTime From { get; }
    DateTime To { get; }
    IList<int> GetErrorCount(int index);
    IList<int> GetErrorCount(string source);
    IList<int> GetErrorCount();
    IList<int> GetIndices();
    IList<double> GetPercentage();
    List<IEventLogMessageFilter> Filter { get; set; }
    string GetMesseageTitle(int number);
    int GetMaxErrorCount();
    int TotalErrorCount { get; }
    int GetNumberOfSources();
    string GetSource(int index);
  }
}
