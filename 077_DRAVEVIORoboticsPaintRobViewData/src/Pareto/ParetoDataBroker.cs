/*
 * Builds the Pareto dataset for a time window. One query counts EventLogMessage rows grouped by
 * source, number and severity, and each group becomes a ParetoData in a ParetoDataCollection. Each
 * row's title is then read with a separate query through GetTitle. CreateSqlCommand fills the
 * query template with the window bounds and the optional source and severity clause, whose source
 * values travel as parameters. UpdateIndices is called last, so the collection is sorted and its
 * source list and index list are ready before the caller sees it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Pareto
{
    class ParetoDataBroker : IParetoDataBroker
    {
        #region Class Variables
        /// <summary>
        /// {0} and {1} are the window bounds as quoted strings. Both comparisons are strict, so
        /// rows stamped exactly at From or To are left out. {2} is either empty or ends with a
        /// closing parenthesis, which lets GROUP BY follow without a space.
        /// </summary>
        string eventLogMessagesSql = "SELECT Source, Number, COUNT(TimeStamp) AS ErrorCount, Severity "
                                   + "FROM EventLogMessage where '{0}' < TimeStamp and TimeStamp < '{1}' {2}"
                                   + "GROUP BY Source, Number, Severity ";
        /// <summary>
        /// Takes the title of any one row with the number, whatever its source.
        /// </summary>
        string getMessageTitle = "SELECT top 1 title FROM EventLogMessage WHERE number = {0}";
        #endregion

        #region IParetoDataBroker Members

        public IParetoDataCollection GetParetoData(DateTime from, DateTime to, List<string> sources, List<Severity> severities)
        {
            IParetoDataCollection collection = new ParetoDataCollection(from, to);
            List<SqlParameter> parameters = new List<SqlParameter>();
            string sqlCommand = CreateSqlCommand(from, to, sources, severities, parameters);
            SqlCommand sqlCmd = new SqlCommand(sqlCommand);
            sqlCmd.Parameters.AddRange(parameters.ToArray());
            using (SqlConnection connection = ConnectionBrokerFactory.Current.RobView.GetConnection(120))
            {
                sqlCmd.Connection = connection;
                connection.Open();
                SqlDataReader reader = null;
                try
                {
                    reader = sqlCmd.ExecuteReader();
                    while (reader.Read())
                    {
                        string source = reader.GetString(0);
                        int number = reader.GetInt32(1);
                        int count = reader.GetInt32(2);
                        int sev = reader.GetInt32(3);
                        // Severity is stored as an integer and cast back to the enum; the title
                        // stays empty until AddParetoDataTitles runs.
                        collection.Add(new ParetoData(number, count, (Severity)sev, source));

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
            // Titles are fetched after the first connection is closed, one query and connection
            // per row. The cast that follows holds because the collection was created as a
            // ParetoDataCollection above, and UpdateIndices must run before GetIndices or the
            // per-source counts are used.
            AddParetoDataTitles(collection);
            ((ParetoDataCollection)collection).UpdateIndices();
            return collection;
        }

        /// <summary>
        /// Returns the title from the first row read, or null when no row has the number; the
        /// finally block closes the reader and connection before the early return completes.
        /// </summary>
        public string GetTitle(int number)
        {

            string sqlCommand = string.Format(getMessageTitle, number);
            SqlCommand sqlCmd = new SqlCommand(sqlCommand);
            using (SqlConnection connection = ConnectionBrokerFactory.Current.RobView.GetConnection("GetTitle"))
            {
                sqlCmd.Connection = connection;
                connection.Open();
                SqlDataReader reader = null;
                try
                {
                    reader = sqlCmd.ExecuteReader();
                    while (reader.Read())
                    {
                        return reader.GetString(0);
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
            return null;
        }

        private string CreateSqlCommand(DateTime from, DateTime to, List<string> sources, List<Severity> severities, List<SqlParameter> parameters)
        {
            // In .NET a ':' in a custom format is replaced by the culture's time separator, so a
            // culture that uses '.' gives 13.45.00, and Replace turns it back into 13:45:00. The
            // format has no other dots.
            string fromString = from.ToString("yyyyMMdd HH:mm:ss").Replace(".", ":");
            string toString = to.ToString("yyyyMMdd HH:mm:ss").Replace(".", ":");
            string sourceAndSeverityFilter = CreateSourceAndSeverityFilter(sources, severities, parameters);
            string command = string.Format(eventLogMessagesSql, fromString, toString, sourceAndSeverityFilter);
            // Logs the full SQL text at Debug level; source values do not appear in it because
            // they are parameters.
            Logger.Internal.LogMessage(PluginAPI.Severity.Debug, "ParetoDataBroker", "sqlCommand= " + command);
            return command;
        }
        /// <summary>
        /// Same clause builder as in HistogramDataBroker: sources become numbered parameters added
        /// to parameters, severities are written as integers, and an empty or null list adds
        /// nothing.
        /// </summary>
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
                    sourceAndSeverityFilter.Append(",");
                }
                sourceAndSeverityFilter.Remove(sourceAndSeverityFilter.Length-1, 1);
                sourceAndSeverityFilter.Append(")");
	        }

            if (severities != null && severities.Count > 0)
            {
                sourceAndSeverityFilter.Append(" AND Severity in (");
                foreach (Severity severity in severities)
                {
                    sourceAndSeverityFilter.Append((int)severity);
                    sourceAndSeverityFilter.Append(",");
                }
                sourceAndSeverityFilter.Remove(sourceAndSeverityFilter.Length - 1, 1);
                sourceAndSeverityFilter.Append(")");
            }

            return sourceAndSeverityFilter.ToString();
        }
        /// <summary>
        /// Each item is cast to ParetoData because only that class exposes the Title setter.
        /// </summary>
        private void AddParetoDataTitles(IParetoDataCollection collection)
        {
            foreach (ParetoData data in collection)
            {
                data.Title = GetTitle(data.Number);
            }
        }

        #endregion
    }
}
