/*
 * Builds Pareto data over a time span for chosen sources and severities, and resolves titles.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Pareto
{
  public interface IParetoDataBroker
  {
    IParetoDataCollection GetParetoData(DateTime from, DateTime to, List<string> sources, List<Severity> severity);
    string GetTitle(int number);
  }
}
