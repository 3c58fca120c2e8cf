using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Histogram;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogHistogram
{
    /// <summary>
    /// One entry of the month list: the year and month the histogram shows, listed as "May 2024".
    /// </summary>
    public class YearMonth
    {
        public YearMonth(int year, Month month)
        {
            Year = year;
            Month = month;
        }

        public int Year { get; }

        public Month Month { get; }

        public override string ToString()
        {
            return Month + " " + Year;
        }
    }
}
