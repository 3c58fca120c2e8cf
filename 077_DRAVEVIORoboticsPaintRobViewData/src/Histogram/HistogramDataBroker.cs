/*
 * Counts EventLogMessage rows per time bucket and returns a histogram with one entry per bucket,
 * empty buckets included. Each GetData overload narrows the rows by year and, as given, by month,
 * day and hour, groups by the next finer date part, and asks for results in bucket order.
 * CreateSourceAndSeverityFilter adds the optional source and severity clause and fills the
 * parameter list that ReadDataFromDatabase attaches to the command. ReadDataFromDatabase then
 * walks the ordered rows and pads every missing index between the start and end bucket with a zero
 * count, filling the collection that the overload created for that period.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Histogram
{
    class HistogramDataBroker : IHistogramDataBroker
    {
        #region IHistogramDataBroker Members

        /// <summary>
        /// Month histogram: buckets run from 1 to 12, so a year with events only in March still
        /// yields twelve entries.
        /// </summary>
        public IHistogramDataCollection GetData(int year, List<string> sources, List<Severity> severites)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            string sourceAndSeverityFilter = CreateSourceAndSeverityFilter(sources, severites, parameters);
            string sqlCommand = "Select DatePart(m, TimeStamp) as Month, count(*) as DataCount from EventLogMessage where DatePart(yy, TimeStamp) = " + year + " " + sourceAndSeverityFilter + " Group By Datepart(m, TimeStamp) order by Month";
            return ReadDataFromDatabase(sqlCommand, parameters, 12, 1, new HistogramDataCollection(year));
        }

        /// <summary>
        /// Day histogram for one month: buckets run from 1 to the number of days in that month, for
        /// example 1 to 29 for a February in a leap year. The Month value cast to int must lie in 1
        /// to 12, or DateTime.DaysInMonth throws ArgumentOutOfRangeException before any query runs.
        /// </summary>
        public IHistogramDataCollection GetData(int year, Month month, List<string> sources, List<Severity> severites)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            string sourceAndSeverityFilter = CreateSourceAndSeverityFilter(sources, severites, parameters);
            string sqlCommand = "Select DatePart(d, TimeStamp) as DayOfMonth, count(*) as DataCount from EventLogMessage where" +
            " DatePart(m, TimeStamp) = " + (int) month + " AND DatePart(yy, TimeStamp) = " + year + " " + sourceAndSeverityFilter + " Group By Datepart(d, TimeStamp) order by DayOfMonth";

            return ReadDataFromDatabase(sqlCommand, parameters,
                DateTime.DaysInMonth(year, (int)month), 1, 
                new HistogramDataCollection(year, month));
        }

        /// <summary>
        /// Hour histogram for one day: the range 0 to 23 inclusive gives 24 buckets, since hours
        /// start at 0.
        /// </summary>
        public IHistogramDataCollection GetData(int year, Month month, int day, List<string> sources, List<Severity> severites)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            string sourceAndSeverityFilter = CreateSourceAndSeverityFilter(sources, severites, parameters);
            string sqlCommand = "Select DatePart(hh, TimeStamp) as hourOfDay, count(*) as DataCount from EventLogMessage where" +
            " DatePart(m, TimeStamp) = " + (int)month + " AND DatePart(yy, TimeStamp) = " + year + " AND DatePart(d, TimeStamp) = " + day + " " + sourceAndSeverityFilter + " Group By Datepart(hh, TimeStamp) order by hourOfDay";

            return ReadDataFromDatabase(sqlCommand, parameters, 23, 0, new HistogramDataCollection(year, month, day));
        }

        public IHistogramDataCollection GetData(int year, Month month, int day, int hour, List<string> sources, List<Severity> severites)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            string sourceAndSeverityFilter = CreateSourceAndSeverityFilter(sources, severites, parameters);
            string sqlCommand = "Select DatePart(mi, TimeStamp) as minOfHour, count(*) as DataCount from EventLogMessage where" +
            " DatePart(m, TimeStamp) = " +(int) month + " AND DatePart(yy, TimeStamp) = "+year+" AND DatePart(d, TimeStamp) = "+day
                +" AND DatePart(hh, TimeStamp) = " + hour + " " + sourceAndSeverityFilter + " Group By Datepart(mi, TimeStamp) order by minOfHour";
            // Minutes run from 0 to 59, so the range is 0 to 59 inclusive, 60 buckets.
            return ReadDataFromDatabase(sqlCommand, parameters, 59, 0, new HistogramDataCollection(year, month, day, hour));
        }

        private string CreateSourceAndSeverityFilter(List<string> sources, List<Severity> severities, List<SqlParameter> parameters)
        {
            StringBuilder sourceAndSeverityFilter = new StringBuilder();
            if (sources != null && sources.Count > 0)
            {
                sourceAndSeverityFilter.Append(" AND Source in (");

                foreach (string source in sources)
                {
                    string parameterName = "@source" + parameters.Count;
                    parameters.Add(new SqlParameter(parameterName, source));
                    sourceAndSeverityFilter.Append(parameterName);
                    sourceAndSeverityFilter.Append( ",");
                }
                sourceAndSeverityFilter.Remove(sourceAndSeverityFilter.Length - 1, 1);
                sourceAndSeverityFilter.Append( ")");
            }
            if (severities != null && severities.Count > 0)
            {
                sourceAndSeverityFilter.Append(" AND Severity in (");
                foreach (Severity severity in severities)
                {
                    sourceAndSeverityFilter.Append((int)severity);
                    sourceAndSeverityFilter.Append( ",");
                }
                sourceAndSeverityFilter.Remove(sourceAndSeverityFilter.Length - 1, 1);
                sourceAndSeverityFilter.Append( ")");
            }
            return sourceAndSeverityFilter.ToString();
        }
        /// <summary>
        /// Turns the grouped rows into a contiguous series from startCollection to maxCollection
        /// inclusive. Rows must arrive in ascending bucket order, which the ORDER BY in every
        /// caller provides.
        /// </summary>
        private IHistogramDataCollection ReadDataFromDatabase(string sqlCommand, List<SqlParameter> parameters, int maxCollection, int startCollection, IHistogramDataCollection histogramData)
        {
            SqlCommand sqlCmd = new SqlCommand(sqlCommand);
            sqlCmd.Parameters.AddRange(parameters.ToArray());
            using (SqlConnection connection = ConnectionBrokerFactory.Current.RobView.GetConnection("ReadDataFromDatabase"))
            {
                sqlCmd.Connection = connection;
                connection.Open();
                SqlDataReader reader = null;
                try
                {
                    reader = sqlCmd.ExecuteReader();

                    // count is the next bucket index still to be written, and the gap before each
                    // returned index is filled with zeros. For months, rows (3, 5) and (7, 2) add
                    // 1 and 2 as zero, then 3 with 5, then 4 to 6 as zero, then 7 with 2, leaving
                    // count at 8.
                    int count = startCollection;
                    while (reader.Read())
                    {
                        int collectionIndex = reader.GetInt32(0);
                        int dataCount = reader.GetInt32(1);

                        while (count < collectionIndex)
                        {
                            histogramData.Add(new HistogramData(count++, 0));
                        }

                        histogramData.Add(new HistogramData(collectionIndex, dataCount));
                        count = collectionIndex + 1;
                    }
                    // Resuming from the number of entries written gives the same next index,
                    // because the collection starts empty and each index from startCollection on
                    // has been added once; in the example 1 + 7 = 8, so months 8 to 12 are added
                    // as zero.
                    count = startCollection + histogramData.Count;
                    while (count <= maxCollection)
                    {
                        histogramData.Add(new HistogramData(count++, 0));
                    }

                }
                finally
                {
                    if (reader != null)
                        reader.Close();
                    if (connection != null)
                        connection.Close();
                }
            }
            return histogramData;
        }
        #endregion
    }
}
