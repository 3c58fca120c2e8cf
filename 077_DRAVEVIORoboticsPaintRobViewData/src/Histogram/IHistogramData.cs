/*
 * One histogram bucket: a message count paired with an integer indicator.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Histogram
{
  public interface IHistogramData
  {
    int Count { get; }
    int Indicator { get; }
  }
}
