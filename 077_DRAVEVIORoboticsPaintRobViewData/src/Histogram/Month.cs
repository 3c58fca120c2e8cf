/*
 * Calendar months valued 1 to 12, so (int)Month.March is 3; Unkown is -1.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Histogram
{
  public enum Month
  {
    Unkown = -1,
    January = 01,
    February = 02,
    March = 03,
    April = 04,
    May = 05,
    June = 06,
    July = 07,
    August = 08,
    September = 09,
    October = 10,
    November = 11,
    December = 12
  }
}
