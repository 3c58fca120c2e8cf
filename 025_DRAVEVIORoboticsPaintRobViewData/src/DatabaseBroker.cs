/*
 * Base for database brokers: it holds the connection string and a status that derived brokers set,
 * and provides a size probe through the sp_spaceused stored procedure. Table checks, table
 * creation and the connection broker are left to subclasses. ConnectionBroker reads
 * GetBrokerStatus to decide whether to hand out connections.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Database;
using Logger = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using System.Data.SqlClient;
using System;
using System.Globalization;

namespace DRAVEVIO.Robotics.Paint.RobView.Database
{
    public abstract class DatabaseBroker
    {
        private string m_connectionString;

        private DatabaseBrokerStatus m_brokerStatus;

        protected DatabaseBrokerStatus BrokerStatus
        {
            get { return m_brokerStatus; }
            set { m_brokerStatus = value; }
        }

        protected string ConnectionString
        {
            get { return m_connectionString; }
            set { m_connectionString = value; }
        }

        public abstract IConnectionBroker ConnectionBroker { get; }

        /// <summary>
        /// Returns null when the broker is in Error state, when the procedure yields no row, or
        /// when anything throws (the exception is logged). Otherwise it returns the size from the
        /// first row only.
        /// </summary>
        public virtual IStatus GetDatabaseStatus()
        {
            if (BrokerStatus == DatabaseBrokerStatus.Error)
            {
                return null;
            }
            SqlConnection connection = null;
            SqlDataReader reader = null;
            try
            {
                using (connection = new SqlConnection(ConnectionString))
                {
                    SqlCommand sqlCommand = new SqlCommand("sp_spaceused", connection);
                    sqlCommand.CommandType = System.Data.CommandType.StoredProcedure;

                    Console.WriteLine(connection.ConnectionString);
                    connection.Open();

                    reader = sqlCommand.ExecuteReader();

                    while (reader.Read())
                    {
                        string row_string = reader.GetString(1);
                        Logger.Internal.LogDebugMessage("Database Status", "reading result sp_spacedused " + row_string);
                        // Column 1 holds the size text. For example, "12,50 MB" becomes "12,50",
                        // then "12.50" for the en-US parse, which is 12.50 MB, and 12.50 x 1024 =
                        // 12800 KB is returned.
                        row_string = row_string.Replace("MB", "").Trim();

                        // hack om till engelska formatet (cultureinfo en-US)
                        decimal dbSize = decimal.Parse(row_string.Replace(",", "."), new CultureInfo("en-US").NumberFormat);

                        return new DatabaseStatus(dbSize * 1024);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
            finally
            {
                // The reader is not in a using block, so this is what closes it, both on the early
                // return inside the loop and on errors.
                if (reader != null)
                    reader.Close();

                if (connection != null)
                    connection.Close();
            }
            return null;
        }

        public virtual DatabaseBrokerStatus GetBrokerStatus()
        {
            return m_brokerStatus;
        }

        public abstract TableStatus CheckForTable(TableCheckerHelper table);

        public abstract TableStatus CheckForTable(string tableName);

        public abstract void CreateTable(TableCheckerHelper table);
    }
}
