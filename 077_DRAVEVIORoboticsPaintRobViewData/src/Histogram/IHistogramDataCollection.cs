/*
 * Histogram buckets as a list, plus their resolution and the covered period's date parts.
 */
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Histogram
{
  public interface IHistogramDataCollection : IList<IHistogramData>
  {
    HistogramResolution GetDataResolution();
    int Hour { get; }
    int Day { get; }
    Month Month { get; }
    int Year { get; }
  }
}
