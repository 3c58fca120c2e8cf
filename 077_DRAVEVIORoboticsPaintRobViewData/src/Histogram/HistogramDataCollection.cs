/*
 * Holds the histogram buckets for one period together with the year, month, day and hour that
 * define it. Each constructor chains to the shorter one and sets one more field, and
 * GetDataResolution reads which fields were set to tell the bucket size.
 */
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Histogram
{
    class HistogramDataCollection : List<IHistogramData>, IHistogramDataCollection
    {
        /// <summary>
        /// -1 and Month.Unkown mark parts of the period that were not given.
        /// </summary>
        int m_day = -1, m_hour = -1;
        Month m_month = Month.Unkown;
        int m_year = -1;
       
        public HistogramDataCollection(int year) : base()
        {
            m_year = year;
        }
        public HistogramDataCollection(int year, Month month) : this(year)
        {
            m_month = month;
        }
        public HistogramDataCollection(int year, Month month, int day)
            : this(year, month)
        {
            m_day = day;
        }
        public HistogramDataCollection(int year, Month month, int day, int hour)
            : this(year, month, day)
        {
            m_hour = hour;
        }

        public int Year
        {
            get { return m_year; }
        }
        public Month Month
        {
            get { return m_month; }
        }
        public int Hour
        {
            get { return m_hour; }
        }
        public int Day
        {
            get{return m_day;}
        }

        /// <summary>
        /// Checks run from coarse to fine: a collection made with a year and month only leaves Day
        /// at -1 and reports Day resolution, while one made with year, month, day and hour reports
        /// Minute.
        /// </summary>
        public HistogramResolution GetDataResolution()
        {
            HistogramResolution res;
            if (this.Month == Month.Unkown)
                res = HistogramResolution.Month;
            else if (Day == -1)
                res = HistogramResolution.Day;
            else if (Hour == -1)
                res = HistogramResolution.Hour;
            else 
                res = HistogramResolution.Minute;

            return res;
        }
    }
}
