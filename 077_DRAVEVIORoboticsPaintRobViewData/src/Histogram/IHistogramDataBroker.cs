/*
 * Fetches histogram data for a year, month, day or hour. Each overload narrows the period by one
 * more date part and limits results to the given sources and severities.
 */
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Histogram
{
  public interface IHistogramDataBroker
  {
		IHistogramDataCollection GetData(int year, Month month, int day, List<string> sources, List<Severity> severites);
    IHistogramDataCollection GetData(int year, Month month, int day, int hour, List<string> sources, List<Severity> severites);
    IHistogramDataCollection GetData(int year, List<string> sources, List<Severity> severites);
    IHistogramDataCollection GetData(int year, Month month, List<string> sources, List<Severity> severites);
  }
}
