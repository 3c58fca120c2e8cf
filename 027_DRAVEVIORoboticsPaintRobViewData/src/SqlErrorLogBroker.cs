/*
 * Stores and reads log messages in the ErrorLog table through SQL Server commands that are built
 * once in the constructor and reused. Each public method locks the command it uses, attaches a
 * fresh connection from ConnectionBrokerFactory, fills in parameters and executes, so concurrent
 * callers take turns on a shared command. Save inserts one row and, on every hundredth insert or
 * when the server reports error 1105, queues a background cleanup unless one is already running;
 * the cleanup trims the table back to its newest rows. Reads run under read-uncommitted
 * transactions and map rows through ReadAndCreateErrroLog, and GetStatus reports row count and
 * data size through sp_spaceused.
 */
using DRAVEVIO.Robotics.Paint.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.ErrorLog
{
    class SqlErrorLogBroker : IErrorLogBroker
    {
        /// <summary>
        /// Each command is shared by every call, and callers lock on the command object itself
        /// before changing its text, parameters or connection.
        /// </summary>
        SqlCommand m_insertCommand;
        SqlCommand m_getTopMessagesCommand;
        SqlCommand m_deleteFromToCommand;
        SqlCommand m_deleteToCommand;
        SqlCommand m_errorLogStatusCommand;
        SqlCommand m_deleteCommand;
        SqlCommand m_delete10KCommand;
        SqlCommand m_getRowCount;
        SqlCommand m_getTopErrorMessagesCommand;
        /// <summary>
        /// Set before a cleanup is queued and cleared in the worker's finally block, so Save does
        /// not queue a second cleanup while one is in progress.
        /// </summary>
        bool m_runningCleanUP;
        /// <summary>
        /// The {0} placeholder is replaced with the requested count by string.Format on each call;
        /// since the argument is an int, only a number can appear there.
        /// </summary>
        string m_getTopMessagesCommandText      = "Select Top {0} * From ErrorLog order by Timestamp desc";
        /// <summary>
        /// Same query restricted to rows whose Severity is 4; used by GetLatestErrorMessages and
        /// GetTop.
        /// </summary>
        string m_getTopErrorMessagesCommandText = "Select Top {0} * From ErrorLog where Severity = 4 order by Timestamp desc";

        /// <summary>
        /// Cleanup keeps the newest MAX_ROWS rows but starts only once the count exceeds MAX_ROWS +
        /// MAX_ROWS_BUFFER (31000), so a table hovering just above 30000 is not trimmed on every
        /// check.
        /// </summary>
        readonly int MAX_ROWS        = 30000;
        readonly int MAX_ROWS_BUFFER = 1000;
        readonly int CHECK_ON_EVERY  = 100; // checks table every N time something is inserted 

        /// <summary>
        /// Save tests the value before incrementing it, so the first size check happens on the
        /// 100th insert (value 100), then on the 200th, and so on.
        /// </summary>
        int m_insertCount            = 1; //starting on one so we don't check on first time. We just started so it is not big.
        public SqlErrorLogBroker()
        {
            // Only the status command is given a connection during setup; every other command gets
            // a new connection on each call.
            SetupSQLCommands();
        }

        private void SetupSQLCommands()
        {
            // The Sql commands are done once for performance reasons
            SetupInsertCommand();
            SetupGetTopMessagesCommand();
            SetupDeleteCommands();
            SetupErrrorLogStatusCommand();
            SetupCleanCommands();
        }

        private void SetupDeleteCommands()
        {
            // Strict comparisons here and below keep rows whose TimeStamp equals @to or @from; for
            // example, Delete(d) leaves rows stamped exactly d.
            m_deleteToCommand = new SqlCommand("Delete from Errorlog where TimeStamp < @to");
            m_deleteToCommand.CommandTimeout = 900; // 15 min
            m_deleteToCommand.Parameters.Add("@to", SqlDbType.DateTime);
            m_deleteFromToCommand = new SqlCommand("Delete from Errorlog where TimeStamp > @from AND TimeStamp < @to");
            m_deleteFromToCommand.CommandTimeout = 900; // 15 min
            m_deleteFromToCommand.Parameters.Add("@from", SqlDbType.DateTime);
            m_deleteFromToCommand.Parameters.Add("@to", SqlDbType.DateTime);
        }

        private void SetupErrrorLogStatusCommand()
        {
            // sp_spaceused with @objname reports row count and space for the ErrorLog table;
            // GetStatus reads column 1 (rows) and column 3 (data size, given as text with a KB
            // suffix).
            m_errorLogStatusCommand = new SqlCommand("sp_spaceused", ConnectionBrokerFactory.Current.RobView.GetConnection());
            m_errorLogStatusCommand.CommandType = CommandType.StoredProcedure;

            m_errorLogStatusCommand.Parameters.Add("@objname", SqlDbType.NVarChar);
            m_errorLogStatusCommand.Parameters["@objname"].Value = "ErrorLog";
        }

        private void SetupGetTopMessagesCommand()
        {
            // Both commands start empty, and their CommandText is set on each call with the
            // requested TOP count.
            m_getTopMessagesCommand      = new SqlCommand();
            m_getTopErrorMessagesCommand = new SqlCommand();
        }
        
        private void SetupInsertCommand()
        {
            m_insertCommand = new SqlCommand();

            // ErrorLogId is left out of the column list, so its value comes from the table
            // definition.
            m_insertCommand.CommandText = "INSERT INTO [ErrorLog] ([Timestamp], [Source], [Severity], [Message]) " +
                                                  "VALUES ( @Timestamp, @Source, @Severity, @Message)";

            m_insertCommand.Parameters.Add(new SqlParameter("@Timestamp", SqlDbType.DateTime));
            m_insertCommand.Parameters.Add(new SqlParameter("@Source"   , SqlDbType.NVarChar, 150));
            m_insertCommand.Parameters.Add(new SqlParameter("@Severity" , SqlDbType.Int));
            // Int32.MaxValue as the size lets the NText parameter carry messages of any length.
            m_insertCommand.Parameters.Add(new SqlParameter("@Message"  , SqlDbType.NText, Int32.MaxValue));
        }

        private void SetupCleanCommands()
        {
            // Get Row count command
            m_getRowCount             = new SqlCommand();
            m_getRowCount.CommandText = "Select count(*) from ErrorLog";

            // Delete command delete everything after specific number of rows
            m_deleteCommand = new SqlCommand();
            // Keeps the MAX_ROWS newest rows by Timestamp and deletes all others in one statement;
            // MAX_ROWS is fixed into the text at setup.
            m_deleteCommand.CommandText = string.Format("delete from ErrorLog WHERE ErrorLogId NOT IN (select TOP {0} ErrorLogId from ErrorLog ORDER BY [Timestamp] DESC)", MAX_ROWS);

            // Delete command delete first 10.000 rows
            m_delete10KCommand = new SqlCommand();
            // Deletes the 10000 oldest rows by Timestamp.
            m_delete10KCommand.CommandText = "delete from ErrorLog WHERE ErrorLogId IN (select TOP 10000 ErrorLogId from ErrorLog ORDER BY [Timestamp] ASC)";
        }

        private IErrorLogMessage ReadAndCreateErrroLog(SqlDataReader reader)
        {
            // Expects the five columns of SELECT * in table order: id, timestamp, source,
            // severity, message. FieldCount is the same for every row of a result, so a different
            // shape returns null for each row and the callers end up with an empty list.
            if (reader.FieldCount != 5)
            {
                return null;
            }

            Int32 errorLogMessageId = reader.GetInt32(0);
            DateTime timeStmap      = reader.GetDateTime(1);
            // GetString and GetInt32 throw on a NULL value or a mismatched column type, and that
            // exception leaves the calling read method.
            string source           = reader.GetString(2);
            Int32 severity          = reader.GetInt32(3);
            string message          = reader.GetString(4);

            // Arguments follow the constructor's order (source before message), not the column
            // order.
            return new ErrorLogMessage(errorLogMessageId, timeStmap, source, message, severity);
        }

        #region IErrorLogBroker Members

        public List<IErrorLogMessage> GetLatestMessages(int numberOfMessages)
        {
            List<IErrorLogMessage> messages = new List<IErrorLogMessage>();

            SqlConnection connection = null;
            SqlDataReader reader     = null;
            SqlTransaction transaction = null;
            try
            {
                // The lock covers setting CommandText, Connection and Transaction and reading all
                // rows, because the command object is shared across calls.
                lock (m_getTopMessagesCommand)
                {
                    // With numberOfMessages = 50, the text becomes "Select Top 50 * From ErrorLog
                    // order by Timestamp desc", which returns the newest rows first.
                    m_getTopMessagesCommand.CommandText = string.Format(m_getTopMessagesCommandText, numberOfMessages);

                    using (connection = ConnectionBrokerFactory.Current.RobView.GetConnection(120))
                    {
                        connection.Open();
                        // ReadUncommitted lets this read proceed without waiting on rows locked by
                        // concurrent inserts or cleanup deletes, though it may see rows that are
                        // not yet committed.
                        transaction = connection.BeginTransaction(IsolationLevel.ReadUncommitted);
                        m_getTopMessagesCommand.CommandTimeout = 120;
                        m_getTopMessagesCommand.Connection = connection;
                        m_getTopMessagesCommand.Transaction = transaction;
                        
                        
                        reader = m_getTopMessagesCommand.ExecuteReader();
                        {
                            while (reader.Read())
                            {
                                // Rows that do not map are skipped rather than added as null.
                                IErrorLogMessage errorLogMessage = ReadAndCreateErrroLog(reader);
                                if (null != errorLogMessage)
                                {
                                    messages.Add(errorLogMessage);
                                }
                            }
                        }
                    }
                }
            }
            catch (SqlException)
            {
                // Only rethrows; the finally block still closes the reader and the connection
                // before the exception leaves the method.
                throw;
            }
            finally
            {
                // reader is still null when the failure happened before ExecuteReader returned.
                if (null != reader)
                {
                    reader.Close();
                }
                if (null != connection)
                {
                    connection.Close();
                }
            }
            return messages;
        }

        /// <summary>
        /// Same flow as GetLatestMessages, but only rows with Severity 4 are returned, newest
        /// first.
        /// </summary>
        public List<IErrorLogMessage> GetLatestErrorMessages(int numberOfErrorMessages)
        {
            List<IErrorLogMessage> messages = new List<IErrorLogMessage>();

            SqlConnection connection = null;
            SqlDataReader reader = null;
            SqlTransaction transaction = null;
            try
            {
                lock (m_getTopErrorMessagesCommand)
                {
                    m_getTopErrorMessagesCommand.CommandText = string.Format(m_getTopErrorMessagesCommandText, numberOfErrorMessages);

                    using (connection = ConnectionBrokerFactory.Current.RobView.GetConnection(120))
                    {
                        connection.Open();
                        transaction = connection.BeginTransaction(IsolationLevel.ReadUncommitted);
                        m_getTopErrorMessagesCommand.CommandTimeout = 120;
                        m_getTopErrorMessagesCommand.Connection = connection;
                        m_getTopErrorMessagesCommand.Transaction = transaction;


                        reader = m_getTopErrorMessagesCommand.ExecuteReader();
                        {
                            while (reader.Read())
                            {
                                IErrorLogMessage errorLogMessage = ReadAndCreateErrroLog(reader);
                                if (null != errorLogMessage)
                                {
                                    messages.Add(errorLogMessage);
                                }
                            }
                        }
                    }
                }
            }
            catch (SqlException)
            {
                throw;
            }
            finally
            {
                if (null != reader)
                {
                    reader.Close();
                }
                if (null != connection)
                {
                    connection.Close();
                }
            }
            return messages;
        }

        public void Save(IErrorLogMessage errorLogMessage)
        {
            try
            {
                // The lock covers filling the shared parameters and executing, so two threads
                // cannot mix their values in one insert.
                lock (m_insertCommand)
                {
                    m_insertCommand.Parameters["@Timestamp"].Value = errorLogMessage.TimeStamp;
                    // A null Value on a SqlParameter leaves the parameter unsupplied, so a null
                    // Source or Message is sent as an empty string.
                    m_insertCommand.Parameters["@Source"].Value    = errorLogMessage.Source  == null ? "" : errorLogMessage.Source;
                    m_insertCommand.Parameters["@Severity"].Value  = errorLogMessage.Severity;
                    m_insertCommand.Parameters["@Message"].Value   = errorLogMessage.Message == null ? "" : errorLogMessage.Message;

                    using (SqlConnection connection = ConnectionBrokerFactory.Current.RobView.GetConnection())
                    {
                        connection.Open();
                        m_insertCommand.Connection = connection;

                        m_insertCommand.ExecuteNonQuery();
                    }
                }
                // The size check only queues work, so this insert returns without waiting for the
                // count or the delete.
                if (m_insertCount++ % CHECK_ON_EVERY == 0) // check if we need to cleanup in database
                {
                    // check if we have started to cleanup already
                    if (!m_runningCleanUP)
                    {
                        DoErrorlogCleanUp();
                    }
                }
            }
            catch (SqlException sqlException)
            {
                // Error 1105 starts a cleanup attempt before the exception is rethrown, so the
                // caller still sees the failure.
                if (sqlException.Number == 1105) // not enough space to save messages
                {
                    //start cleanup
                    if (!m_runningCleanUP)
                    {
                        DoErrorlogCleanUp();
                    }
                }
                throw; // sqlexception goes to db broker wca this needs to be propigated
            }
        }

        private void DoErrorlogCleanUp()
        {
            // Set on the calling thread before queuing, so a Save that arrives while the work item
            // is still waiting in the pool sees the flag and does not queue another.
            m_runningCleanUP = true;
            ThreadPool.QueueUserWorkItem((object obj) =>
            {
              try
              {
                // Start cleaning up ErrorLog table
                int rowCount = GetErrorLogRowCount();

                Log.Msg(Log.Severity.Error, "ErrorLog broker", "Found {0} number of ErrorLog rows", rowCount);

                // Example: at 31000 rows nothing is deleted; at 31001 rows the table is cut back
                // to 30000; above 90000 rows the batch path is taken.
                if (rowCount > MAX_ROWS + MAX_ROWS_BUFFER)
                {
                    try
                    {
                        Log.Msg(Log.Severity.Error, "ErrorLog broker", "Started to delete old ErrorLog rows");

                        if (rowCount > MAX_ROWS * 3)
                        {
                            BatchCleanUpDelete(rowCount);
                        }
                        else
                        {
                            CleanUpDelete();
                        }
                        Log.Msg(Log.Severity.Error, "ErrorLog broker", "Finished deleting ErrorLog rows");
                    }
                    catch (SqlException sqle)
                    {
                        // Catching my self :-/
                        Log.Msg(Log.Severity.Warning, "ErrorLog broker", "Error while trying to deleting ErrorLog rows, will try again later");
                        Log.Exception(sqle);
                    }
                }
              }
              catch (Exception e)
              {
                  // Any other exception is only logged, so nothing escapes the thread-pool
                  // callback, where an unhandled exception would end the process.
                  Log.Exception(e);
              }
              finally
              {
                // Reset even when an exception escapes, so cleanup can run again later.
                m_runningCleanUP = false;
              }
            });
        }

        private void CleanUpDelete()
        {
            // The lock stops two threads from reassigning the shared delete command's connection
            // at the same time, and the connection is opened inside it.
            using (SqlConnection connection = ConnectionBrokerFactory.Current.RobView.GetConnection(180))
            {
                lock (m_deleteCommand)
                {
                    connection.Open();
                    m_deleteCommand.Connection = connection;
                    m_deleteCommand.ExecuteNonQuery();
                }
            }
        }

        private void BatchCleanUpDelete(int rowCount)
        {
            // Example: with 100000 rows, the delete runs at 100000 and again at 70000, then the
            // loop stops at 40000. rowCount is reduced by MAX_ROWS on each pass and is not re-read
            // from the table.
            while (rowCount > MAX_ROWS * 2)
            {
                CleanUpDelete();
                rowCount = rowCount - MAX_ROWS;
            }
        }

        private int GetErrorLogRowCount()
        {
            using (SqlConnection connection = ConnectionBrokerFactory.Current.RobView.GetConnection(180))
            {
                lock (m_getRowCount)
                {
                    connection.Open();
                    m_getRowCount.Connection = connection;
                    m_getRowCount.CommandTimeout = 180;
                    object rowCountObj = m_getRowCount.ExecuteScalar();

                    // Returns -1 when the scalar is not a boxed int; DoErrorlogCleanUp then sees a
                    // count below the threshold and deletes nothing.
                    return rowCountObj is int ? (int)rowCountObj : -1;
                }
            }
        }

        #endregion // IErrorLogBroker Members

        #region IErrorLogBrokerInternal Members

        public void Save(List<IErrorLogMessage> errorLogMessages)
        {
            // Saves one row at a time, each with its own connection; if one insert throws, rows
            // already saved stay in the table and the rest are not attempted.
            foreach(IErrorLogMessage errorLogMessage in errorLogMessages)
            {
                Save(errorLogMessage);
            }
        }

        #endregion // IErrorLogBrokerInternal

        #region IErrorLogBrokerInternal Members

        public int Delete(DateTime from, DateTime to)
        {
            int result;
            // Returns the affected row count from ExecuteNonQuery; both bounds are exclusive, so
            // rows stamped exactly at from or at to remain.
            using (SqlConnection connection = ConnectionBrokerFactory.Current.RobView.GetConnection(900)) // 15 min
            {
                lock (m_deleteFromToCommand)
                {
                    m_deleteFromToCommand.Connection = connection;
                    connection.Open();
                    m_deleteFromToCommand.Parameters["@from"].Value = from;
                    m_deleteFromToCommand.Parameters["@to"].Value = to;

                    result = m_deleteFromToCommand.ExecuteNonQuery();
                }
            }
            return result;
        }

        public int Delete(DateTime to)
        {
            int result;
            using (SqlConnection connection = ConnectionBrokerFactory.Current.RobView.GetConnection(900)) // 15 min
            {
                lock (m_deleteToCommand)
                {
                    m_deleteToCommand.Connection = connection;
                    connection.Open();
                    m_deleteToCommand.Parameters["@to"].Value = to;

                    Log.Msg(Log.Severity.Debug, "EventLogMessageTable", m_deleteToCommand.CommandText + " to: {0}", to.ToShortDateString());
                    result = m_deleteToCommand.ExecuteNonQuery();
                }
            }
            return result;
        }

        public ITableStatus GetStatus()
        {
            SqlDataReader reader = null;
            SqlConnection connection = null;
            try
            {
                using (connection = ConnectionBrokerFactory.Current.RobView.GetConnection("IErrorLogStatus::GetStatus"))
                {
                    lock (m_errorLogStatusCommand)
                    {
                        m_errorLogStatusCommand.Connection = connection;
                        connection.Open();
                        reader = m_errorLogStatusCommand.ExecuteReader();
                        // Only the first result row is used, because the method returns from
                        // inside the loop; an empty result falls through to return null.
                        while(reader.Read())
                        {
                            // sp_spaceused returns its figures as strings, so the data column has
                            // its KB suffix stripped before decimal.Parse. A value that does not
                            // parse throws FormatException, which is not caught here.
                            int rowCount = int.Parse(reader.GetString(1));
                            string sizeData = reader.GetString(3);
                            decimal sizeKb = decimal.Parse(sizeData.Replace("KB", "").Trim());
                            return new ErrroLogStatus(rowCount, sizeKb);
                        }
                    }
                }
            }
            catch(SqlException e)
            {
                // A SqlException is logged and swallowed, so the caller gets null;
                // ErrorLogBrokerFactory treats null as an error when the table already existed.
                Log.Exception(e);                
            }
            finally
            {
                if (null != reader)
                {
                    reader.Close();
                }
                if (null != connection)
                {
                    connection.Close();
                }
            }
            return null;
        }

        public IList GetTop(int number)
        {
            // Returns only Severity 4 messages, as a non-generic IList.
            return GetLatestErrorMessages(number);
        }

        #endregion // IErrorLogBrokerInternal Members
    }
}
