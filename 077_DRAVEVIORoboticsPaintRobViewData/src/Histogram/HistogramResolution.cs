/*
 * Time granularity of histogram buckets, from coarsest (Month) to finest (Minute).
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Histogram
{
  public enum HistogramResolution
  {
    Month = 0,
    Day = 1,
    Hour = 2,
    Minute = 3
  }
}
