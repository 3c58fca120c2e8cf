/*
 * Persists and queries event log messages in a SQL Server EventLogMessage table through one lazily
 * created shared instance. The constructor builds every SqlCommand once. Each method then locks
 * its command, fills its parameters, opens a fresh connection from the connection broker,
 * executes, and closes the connection in a finally block. Reads run inside ReadUncommitted
 * transactions and turn rows into EventLogMessage objects through
 * ReadAndCreateEventLogMessageObject. Save notifies the event log broker and inserts the row. On
 * every hundredth call, unless a clean-up is already marked as running, it also queues a
 * background clean-up that trims the table toward two million rows. Range counts, deletes and
 * status updates act only on rows strictly between two timestamps.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using System.Data;
using System.Data.SqlClient;
using System.Threading;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.SQL
{
    using Severity = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity;
    /// <summary>
    /// Class use to read/save rows from/to the EventLopMessage table 
    /// </summary>
    internal class EventLogMessageTable
    {
        /// <summary>
        /// The instance is created on first read, and every caller of Current then shares its
        /// prepared commands. Per-call values therefore live in command parameters and are guarded
        /// by the locks in each method.
        /// </summary>
        internal static EventLogMessageTable Current
        {
            get
            {
                if (m_current == null)
                    m_current = new EventLogMessageTable();

                return m_current;
            }
        }

        /// <summary>
        /// Builds each command once; later calls only change parameter values, connection,
        /// transaction and, for some commands, the command text. The size command already asks the
        /// connection broker for a connection here, so the broker must be usable before Current is
        /// first read.
        /// </summary>
        private EventLogMessageTable()
        {
            SetupEventLogSizeCommand();
            SetupGetSourcesCommand();
            SetupInsertCommand();
            SetupMessageExistCommand();
            SetupSelectTopEventLogMessageCommand();
            SetupUpdateEventLogMessageStatus();
            SetupGetEventLogMessageCommand();
            SetupGetCountCommand();
            SetupDeleteToCommand();
            SetupGetRowCount(); 
            SetupDeleteCommand();
        }

        /// <summary>
        /// Save a IEventLogMessage to the database.
        /// </summary>
        /// <param name="eventLogMessage">The IEventLogMessage object to save.</param>
        public void Save(IEventLogMessage eventLogMessage)
        {
            //Trim the title otherwise it will not be stored in the same way.
            eventLogMessage.Title = eventLogMessage.Title != null ? eventLogMessage.Title.Trim() : "";

            // Subscribers are notified before the insert runs, so they see the message even when
            // no connection is available and the row is never written.
            EventLogBrokerFactory.Current.FireNewEventLogMessage(this,eventLogMessage);
            SqlConnection connection = null;
            try
            {
                // The lock keeps concurrent saves from overwriting each other's values on the
                // shared insert command between assignment and execution.
                lock (m_insertCommand)
                {
                    m_insertCommand.Parameters["@TimeStamp"].Value = eventLogMessage.TimeStamp;
                    // A null source or body is stored as the literal text "MISSING/NULL" rather
                    // than as a database NULL.
                    m_insertCommand.Parameters["@Source"].Value    = eventLogMessage.Source == null ? "MISSING/NULL" : eventLogMessage.Source;
                    m_insertCommand.Parameters["@Title"].Value     = eventLogMessage.Title == null ? "MISSING/NULL" : eventLogMessage.Title;
                    m_insertCommand.Parameters["@Number"].Value    = eventLogMessage.Number;
                    m_insertCommand.Parameters["@Category"].Value  = eventLogMessage.Category;
                    m_insertCommand.Parameters["@Severity"].Value  = eventLogMessage.Severity;
                    m_insertCommand.Parameters["@Body"].Value      = eventLogMessage.Body == null ? "MISSING/NULL" : eventLogMessage.Body;
                    m_insertCommand.Parameters["@Status"].Value    = eventLogMessage.Status;


                    using(connection = ConnectionBrokerFactory.Current.RobView.GetConnection())
                    {
                        // With no connection the message is dropped; a warning is logged and no
                        // exception reaches the caller.
                        if (connection != null)
                        {                    
                            connection.Open();
                            m_insertCommand.Connection = connection;
                            m_insertCommand.ExecuteNonQuery();
                        }
                        else
                            Logger.Internal.LogMessage(Severity.Warning, "Database", "Failed to eventlog entry to the SQL database. No connection.");
                    }
                    // This is a post-increment and the counter starts at 1, so the test sees 1, 2,
                    // 3 and so on. It fires on the 100th, 200th and later saves, and is skipped
                    // while a clean-up is marked as running.
                    if(m_insertCount++%CHECK_ON_EVERY == 0 && !m_runningCleanUP)
                    {
                        WaitCallback cb = obj => DoEventLogCleanUp();
                        // The clean-up runs on a thread-pool thread, so Save returns without
                        // waiting for the count and delete queries.
                        ThreadPool.QueueUserWorkItem(cb);

                    }
                                                             
                  }
            }
            finally
            {
                if(connection != null)
                    connection.Close();
            }
        }

        /// <summary>
        /// Counts the rows and trims the table. Above MAX_ROWS + 2*MAX_ROWS_BUFFER (2,020,000) it
        /// deletes the oldest rows in batches of 10,000. From 2,010,001 to 2,020,000 it runs one
        /// delete that keeps only the 2,000,000 newest rows. At or below 2,010,000, and on a failed
        /// count of -1, it does nothing.
        /// </summary>
        private void DoEventLogCleanUp()
        {
            // Set for the whole run so Save does not queue a second clean-up while this one is
            // counting or deleting.
            m_runningCleanUP = true;
            int eventLogSize = GetEventLogSize();
            Logger.Internal.LogMessage(Severity.Info, "EventLogMessage table","Found {0} number of EventLogMessage rows",eventLogSize);
            
            // Example: 2,035,000 rows takes this branch. The loop deletes three batches, leaving
            // estimates of 2,025,000, then 2,015,000, then 2,005,000, and stops once the estimate
            // is at most 2,010,000.
            if(eventLogSize > MAX_ROWS + 2*MAX_ROWS_BUFFER)
            {
                Logger.Internal.LogMessage(Severity.Info, "EventLogMessage table","Started to delete old EventLogMessage rows");
                SqlConnection connection = null;
                // The loop works on an estimate: it subtracts 10,000 per batch instead of
                // recounting the table.
                while(eventLogSize > MAX_ROWS + MAX_ROWS_BUFFER)
                {
                    try
                    {
                        // Each batch opens its own connection and gives its delete a 120 second
                        // command timeout.
                        using(connection = ConnectionBrokerFactory.Current.RobView.GetConnection(120))
                        {
                            // The batch path takes the same lock as the single-delete branch
                            // below, although the command it executes is m_delete10KCommand.
                            lock(m_deleteCommand)
                            {
                                connection.Open();
                                m_delete10KCommand.Connection = connection;
                                m_delete10KCommand.CommandTimeout = 120; 
                                m_delete10KCommand.ExecuteNonQuery();
                            }
                            Logger.Internal.LogMessage(Severity.Info, "EventLogMessage table","Deleted 10000 oldest EventLogMessage rows");
                            eventLogSize -= 10*1000;
                        }
                    }
                    catch(SqlException exc)
                    {
                        Logger.Internal.LogException(exc);
                        // A SQL error is logged and ends the batch loop, so the remaining batches
                        // of this run are not attempted.
                        break;
                    }
                    finally
                    {
                        if(connection != null)
                            connection.Close();
                    }
                }
            }
            else if(eventLogSize > MAX_ROWS+MAX_ROWS_BUFFER)//Do one time delete of enough old logs
            {
                Logger.Internal.LogMessage(Severity.Info, "EventLogMessage table","Started to delete old EventLogMessage rows");
                SqlConnection connection = null;
                try
                {
                    using(connection = ConnectionBrokerFactory.Current.RobView.GetConnection(120))
                    {
                        lock(m_deleteCommand)
                        {
                            connection.Open();
                            m_deleteCommand.CommandTimeout = 120; 
                            m_deleteCommand.Connection = connection;
                            // Removes every row outside the MAX_ROWS newest by timestamp in one
                            // statement.
                            m_deleteCommand.ExecuteNonQuery();
                        }
                        Logger.Internal.LogMessage(Severity.Info, "EventLogMessage table","Finished deleting EventLogMessage rows");  
                    }
                }
                catch(SqlException exc)
                {
                    // The error is logged and swallowed, and the flag below is still cleared, so a
                    // later save can queue another attempt.
                    Logger.Internal.LogException(exc);
                }
                finally
                {
                    if(connection != null)
                        connection.Close();
                }
            }
            // Cleared at the end so a later hundredth save can queue a new run.
            m_runningCleanUP = false;
        }

        /// <summary>
        /// Get the number of rows in the event log table in the databsae
        /// </summary>
        /// <returns>The number of rows, or -1 if it could not be read.</returns>
        private int GetEventLogSize()
        {
            try
            {
                using(SqlConnection connection = ConnectionBrokerFactory.Current.RobView.GetConnection(120))
                {
                    lock(m_getRowCount)
                    {
                        connection.Open();
                        m_getRowCount.CommandTimeout = 120;
                        m_getRowCount.Connection = connection;

                        object o = m_getRowCount.ExecuteScalar();
                        // A count(*) scalar arrives as a boxed int; any other result, such as
                        // null, is reported as -1.
                        return o is int ? (int)o : -1;
                    }
                }
            }
            catch (Exception err)
            {
                // Any failure, including a null connection failing at Open, is logged and mapped
                // to -1. DoEventLogCleanUp treats -1 as too small to delete anything.
                Logger.Internal.LogException(err);
                return -1;
            }
        }

        /// <summary>
        /// Get a list of all distinct sources in the database.
        /// </summary>
        /// <returns>A list with sources as strings.</returns>
        public IList<string> GetSources()
        {
            IList<string> result = new List<string>();
            SqlConnection connection   = null;
            SqlDataReader dataReader   = null;
            SqlTransaction m_transaction = null;
            try
            {
                using(connection = ConnectionBrokerFactory.Current.RobView.GetConnection("GetSources"))
                {
                    lock(m_getSourcesCommand)
                    {		         
                        connection.Open();
                        // ReadUncommitted lets the listing read rows without waiting on locks held
                        // by concurrent inserts or deletes.
                        m_transaction = connection.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);           
                        m_getSourcesCommand.Transaction = m_transaction;
                        m_getSourcesCommand.Connection  = connection;

                        dataReader = m_getSourcesCommand.ExecuteReader();
                        while(dataReader.Read())
                        {
                            // Column 0 of each row is one distinct Source; entries keep the order
                            // in which the database returns them.
                            result.Add(dataReader.GetString(0));
                        }
                        if (dataReader != null)
                            dataReader.Close();

                        // The reader is closed first because the connection cannot run the commit
                        // while a reader is open on it.
                        m_transaction.Commit();
                        
                        return result;
                    }
                }
            }
            finally
            {       
                if(connection != null)
                    connection.Close();
            }
        }

        /// <summary>
        /// Check if a message exists in the database
        /// </summary>
        /// <param name="source">The source of the message.</param>
        /// <param name="timestamp">The timestamp of the message.</param>
        /// <param name="number">The number of the message.</param>
        /// <returns>True or false.</returns>
        public bool Exist(string source, DateTime timestamp, int number)
        {
            SqlTransaction transaction = null;
            SqlConnection  connection  = null;
            try
            {
                // The lock is held from parameter assignment through execution, so parallel checks
                // cannot mix each other's values.
                lock(m_messageExistCommand)
                {
                    m_messageExistCommand.Parameters["@timeStamp"].Value = timestamp;
                    m_messageExistCommand.Parameters["@source"].Value    = source;                    
                    m_messageExistCommand.Parameters["@number"].Value    = number;

                    using(connection = ConnectionBrokerFactory.Current.RobView.GetConnection())
                    {		 
                        connection.Open();
                        transaction = connection.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
                        m_messageExistCommand.Transaction = transaction;
                        m_messageExistCommand.Connection = connection;

                        object o = m_messageExistCommand.ExecuteScalar();

                        transaction.Commit();

                        // The inner query keeps rows with exactly this timestamp, and the outer
                        // query filters them on source and number. A count above zero means a
                        // match; a null scalar counts as false.
                        return o != null?(int)o > 0: false;
                    }
                }
            }
            finally
            {
                if(connection != null)
                    connection.Close();
            }
        }

        /// <summary>
        /// The row count is inserted as text into the TOP clause. For example, topCount 50 gives
        /// "Select TOP 50 * ... order by Timestamp desc", so the newest messages come first.
        /// </summary>
        private readonly string  m_selecTopMessageCommandText = "Select TOP {0} * from EventLogMessage order by Timestamp desc";
        /// <summary>
        /// Get a list of x number of messages order by time stamp descending
        /// </summary>
        /// <param name="topCount">Number of messages to return.</param>
        /// <returns>A list with messages.</returns>
        public IList<IEventLogMessage> GetTopEventLogMessages(int  topCount)
        {
            SqlConnection connection         = null;
            SqlDataReader dataReader        = null;
            SqlTransaction m_transaction = null;
            IList<IEventLogMessage> result = new List<IEventLogMessage>(); 

            try 
            {
                lock(m_selectTopEventLogMessageCommand)
                {

                    // The command text is rewritten on every call, which is why it happens inside
                    // the lock.
                    m_selectTopEventLogMessageCommand.CommandText = string.Format(m_selecTopMessageCommandText,topCount);

                    using(connection = ConnectionBrokerFactory.Current.RobView.GetConnection(120))
                    {		 
                        m_selectTopEventLogMessageCommand.CommandTimeout = 120;
                        m_selectTopEventLogMessageCommand.Connection     = connection;
                        connection.Open();
                        m_transaction = connection.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
                        m_selectTopEventLogMessageCommand.Transaction = m_transaction;

                        dataReader = m_selectTopEventLogMessageCommand.ExecuteReader();

                        while(dataReader.Read())
                        {
                            // A row without exactly nine columns comes back as null and is
                            // skipped.
                            IEventLogMessage eventLogMessage = ReadAndCreateEventLogMessageObject(dataReader);
                            if(eventLogMessage != null)
                                result.Add(eventLogMessage);
                        }

                        if (dataReader != null)
                            dataReader.Close();

                        m_transaction.Commit();

                        return result;
                    }
                }
            }
            finally
            {                
                if(connection != null)
                    connection.Close();
            }
        }

        /// <summary>
        /// {0} receives the filter text verbatim after the time range, so a filter has to begin
        /// with its own connective, such as "AND ...", to form a valid query. Both time bounds are
        /// exclusive.
        /// </summary>
        private readonly string  m_getEventLogMessagesCommandText = "Select * from EventLogMessage where [TimeStamp] > @from and [TimeStamp] < @to {0}";
        /// <summary>
        /// Get a list of messages between the timestamps.
        /// </summary>
        /// <param name="from">The time when the messages are to early to be returned.</param>
        /// <param name="to">The time when the messages are to late to be returned.</param>
        /// <param name="filter">A string that implies filter the messages when retrieving them from the database. (optional)</param>
        /// <returns>A list with IEventLogMessage objects.</returns>
        public IList<IEventLogMessage> Get(DateTime from, DateTime to, string filter)
        {         

            SqlTransaction transaction   = null;
            SqlConnection connection   = null;
            SqlDataReader dataReader   = null;
            IList<IEventLogMessage> result = new List<IEventLogMessage>();
            try 
            {
                lock(m_getEventLogMessageCommand)
                {
                    // A null filter becomes an empty string, leaving only the time range.
                    m_getEventLogMessageCommand.CommandText = string.Format(m_getEventLogMessagesCommandText, filter == null?"": filter);
                    m_getEventLogMessageCommand.Parameters["@from"].Value = from;
                    m_getEventLogMessageCommand.Parameters["@to"].Value   = to;

                    using(connection = ConnectionBrokerFactory.Current.RobView.GetConnection(120))
                    {		 
                        m_getEventLogMessageCommand.Connection = connection;
                        connection.Open();
                        transaction = connection.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
                        m_getEventLogMessageCommand.Transaction = transaction;

                        dataReader = m_getEventLogMessageCommand.ExecuteReader();

                        while(dataReader.Read())
                        {
                            IEventLogMessage eventLogMessage = ReadAndCreateEventLogMessageObject(dataReader);
                            if(eventLogMessage != null)
                                result.Add(eventLogMessage);
                        }

                        if (dataReader != null)
                            dataReader.Close();

                        transaction.Commit();

                        return result;
                    }
                }
            }
            finally
            {                 
                if(connection != null)
                    connection.Close();
            }
        }

        /// <summary>
        /// Maps one row to an EventLogMessage by column position, in the order id, timestamp,
        /// source, title, number, category, severity, body, status. Any other column count yields
        /// null.
        /// </summary>
        private IEventLogMessage ReadAndCreateEventLogMessageObject(SqlDataReader reader)
        {
            if(reader.FieldCount != 9)
                return null;


            int id       = reader.GetInt32(0);
            DateTime timeStamp = reader.GetDateTime(1);
            string source = reader.GetString(2);
            // The title is trimmed here as Save trims it before storing, so titles compare the
            // same whether they come from the caller or from the table.
            string title = reader.GetString(3).Trim();
            int number = reader.GetInt32(4);
            int category = reader.GetInt32(5);
            int severity = reader.GetInt32(6);
            string  body = reader.GetString(7);
            int status   = reader.GetInt32(8);
            return new EventLogMessage(id, timeStamp, source, title, number, category, severity, body, status);
        }

        /// <summary>
        /// Only the two time parameters are created here; Get supplies the command text on every
        /// call.
        /// </summary>
        private void SetupGetEventLogMessageCommand()
        {
           m_getEventLogMessageCommand = new SqlCommand();
           m_getEventLogMessageCommand.Parameters.Add(new SqlParameter("@from",SqlDbType.DateTime));
           m_getEventLogMessageCommand.Parameters.Add(new SqlParameter("@to",SqlDbType.DateTime));  
        }

        /// <summary>
        /// Passes no filter, so every row strictly between the two times is deleted.
        /// </summary>
        internal int Delete(DateTime from, DateTime to)
        {
            return Delete(from, to, null);
        }

        /// <summary>
        /// Rebuilds the delete command with the filter appended, then repeats a TOP(5000) delete
        /// until a pass removes fewer than 5000 rows. Example: 12,000 matching rows give passes of
        /// 5000, 5000 and 2000 and a return of 12,000. Exactly 10,000 rows give 5000, 5000 and 0.
        /// </summary>
        internal int Delete(DateTime from, DateTime to, string filter)
        {
            SqlConnection connection = null;
            try
            {
                // A separate lock object guards this path because the command field itself is
                // replaced inside the lock.
                lock(m_deleteToFromLock)
                {
                    SetupDeleteToFromCommand(filter);
                    m_deleteToFromCommand.Parameters["@From"].Value = from;
                    m_deleteToFromCommand.Parameters["@to"].Value   = to;

                    using(connection = ConnectionBrokerFactory.Current.RobView.GetConnection(240))
                    {		 
                        m_deleteToFromCommand.Connection = connection;
                        connection.Open();
                        int numberDeleted = 0;
                        int n             = 0;
                        // The loop ends on the first pass that deletes fewer than 5000 rows, which
                        // includes a pass that deletes none.
                        while((n = m_deleteToFromCommand.ExecuteNonQuery()) == 5000)
                        {
                            numberDeleted += n;
                        }
                        numberDeleted += n;

                        return numberDeleted;
                    }
                }
            }
            finally
            {                
                if(connection != null)
                    connection.Close();
            }
        }

        /// <summary>
        /// Deletes every row older than the given time, using the same 5000-row batching as the
        /// ranged overload, and returns the total removed.
        /// </summary>
        internal int Delete(DateTime to)
        {
            SqlConnection connection = null;
            try
            {
                lock(m_deleteToCommand)
                {
                    m_deleteToCommand.Parameters["@to"].Value   = to;
                    // Logs the command text together with the cut-off date before the delete runs.
                    Logger.Internal.LogDebugMessage("EventLogMessageTable",m_deleteToCommand.CommandText + " to: {0}",to.ToShortDateString());
                    using(connection = ConnectionBrokerFactory.Current.RobView.GetConnection(240))
                    {		 
                        m_deleteToCommand.Connection = connection;
                        connection.Open();
                        int numberDeleted = 0;
                        int n             = 0;
                        while((n = m_deleteToCommand.ExecuteNonQuery()) == 5000)
                        {
                            numberDeleted += n;
                        }
                        numberDeleted += n;

                        return numberDeleted;
                    }
                }
            }
            finally
            {                
                if(connection != null)
                    connection.Close();
            }
        }

        /// <summary>
        /// Counts rows in the range across all sources by passing a null source list.
        /// </summary>
        internal int GetCount(DateTime from, DateTime to)
        {
            int count;
            {
                count = GetCount(from,to, null);
            }

            return count;
        }

        internal int GetCount(DateTime from, DateTime to, List<string> sources)
        {
            SqlConnection connection   = null;
            SqlDataReader dataReader   = null;
            SqlTransaction m_transaction = null;

            lock(m_getCountCommand)
            {
            // The original text is saved here so the appended source clause never builds up across
            // calls.
            string start = m_getCountCommand.CommandText;
            try
            {
                lock(m_getCountCommand)
                {
                    using(connection = ConnectionBrokerFactory.Current.RobView.GetConnection())
                    {		 
                        m_getCountCommand.Connection = connection;
                        connection.Open();
                        m_transaction = connection.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);           
                        m_getCountCommand.Transaction = m_transaction;
                        m_getCountCommand.Parameters["@From"].Value = from;
                        m_getCountCommand.Parameters["@to"].Value = to;

                        string sourceList = "";
                        if (sources != null && sources.Count > 0)
                        {
                            sourceList = " And Source in (";
                            int index = 0;
                            foreach (string source in sources)
                            {
                                if (index != 0)
                                    sourceList += ",";
                                string parameterName = "@source" + index++;
                                sourceList += parameterName;
                                // Each source is sent as NVarChar of size 50, and a null entry is
                                // sent as DBNull.
                                m_getCountCommand.Parameters.Add(new SqlParameter(parameterName, SqlDbType.NVarChar, 50)).Value = (object)source ?? DBNull.Value;
                            }
                            sourceList += ")";                            
                        }
                        m_getCountCommand.CommandText += sourceList;

                        dataReader = m_getCountCommand.ExecuteReader();
                        while(dataReader.Read())
                        {
                            // The first column of the first row is the count. The reader and
                            // transaction are finished before returning from inside the loop.
                            int count = dataReader.GetInt32(0);
                            if (dataReader != null)
                                dataReader.Close();

                            m_transaction.Commit();
                            return count;
                        }
                    }
                }
            }
            finally
            {
                m_getCountCommand.CommandText = start;
                // Indexes 0 and 1 hold @From and @To; every source parameter added above sits
                // after them.
                while (m_getCountCommand.Parameters.Count > 2)
                    m_getCountCommand.Parameters.RemoveAt(2);
                if(connection != null)
                    connection.Close();
            }
            }
            // Reached only when the reader returned no row.
            return -1;
        }

        /// <summary>
        /// Sets Status to newState on every row strictly between from and to. Returns the number of
        /// rows updated, as ExecuteNonQuery reports it.
        /// </summary>
        public int SetStatus(DateTime from, DateTime to, EventLogMessageState newState)
        {
            SqlConnection connection = null;
            try
            {
                lock(m_updateEventLogMessageStatus)
                {
                    // The enum value is assigned straight to the Int parameter.
                    m_updateEventLogMessageStatus.Parameters["@status"].Value = newState;
                    m_updateEventLogMessageStatus.Parameters["@from"].Value = from;
                    m_updateEventLogMessageStatus.Parameters["@to"].Value   = to;

                    using(connection = ConnectionBrokerFactory.Current.RobView.GetConnection())
                    {		 
                        connection.Open();
                        m_updateEventLogMessageStatus.Connection = connection;

                        return m_updateEventLogMessageStatus.ExecuteNonQuery();
                    }
                }
            }
            finally
            {                
                if(connection != null)
                    connection.Close();
            }
        }

        /// <summary>
        /// Reads the row count and size of the EventLogMessage table through sp_spaceused and wraps
        /// them in an EventLogStatus.
        /// </summary>
        public EventLogStatus GetEventLogStatus()
        {
            // Without a database the log holds no rows.
            if (DatabaseBrokerFactory.Current.RobView.GetBrokerStatus() == DatabaseBrokerStatus.Error)
            {
                return new EventLogStatus(0, 0);
            }
            SqlConnection connection = null;
            SqlDataReader dataReader = null;
            SqlTransaction m_transaction = null;
            try
            {
                using(connection = ConnectionBrokerFactory.Current.RobView.GetConnection("GetEventLogStatus"))
                {
                    lock(m_eventLogSizeCommand)
                    {		 
                        m_eventLogSizeCommand.Connection = connection;
                        connection.Open();
                        m_transaction = connection.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);        
                        m_eventLogSizeCommand.Transaction = m_transaction;
                        dataReader = m_eventLogSizeCommand.ExecuteReader();
                        while(dataReader.Read())
                        {
                            // sp_spaceused returns its figures as text. Column 1 is the row count
                            // and column 3 is the data size with a "KB" suffix; for example, "2048
                            // KB" parses to 2048.
                            int rowSize       = int.Parse(dataReader.GetString(1));
                            string sizeDataMB = dataReader.GetString(3);
                            decimal sizeMB    = decimal.Parse(sizeDataMB.Replace("KB", "").Trim());

                            if (dataReader != null)
                                dataReader.Close();

                            m_transaction.Commit();
                            // Only the first result row is used.
                            return new EventLogStatus(rowSize, sizeMB);
                        }
                    }
                }
            }
            finally
            {                
                if(connection != null)
                    connection.Close();
            }
            // Reached when sp_spaceused yields no row.
            return null;
        }

        private void SetupDeleteToFromCommand(string filter)
        {
            m_deleteToFromCommand = new SqlCommand();
            // The filter text is appended after AND, and both time bounds are exclusive.
            m_deleteToFromCommand.CommandText = "Delete TOP(5000) from EventLogMessage where Timestamp > @From AND Timestamp < @To" + (filter != null?" AND " + filter:"");
            m_deleteToFromCommand.Parameters.Add("@From", SqlDbType.DateTime);
            m_deleteToFromCommand.Parameters.Add("@To", SqlDbType.DateTime);
            m_deleteToFromCommand.CommandTimeout = 240;
        }

        private void SetupDeleteToCommand()
        {
            m_deleteToCommand = new SqlCommand();
            // The batch size of 5000 matches the loop condition in Delete(DateTime).
            m_deleteToCommand.CommandText = "Delete top(5000) from EventLogMessage where Timestamp < @To";
            m_deleteToCommand.Parameters.Add("@To", SqlDbType.DateTime);
            m_deleteToCommand.CommandTimeout = 240;
        }
        
        private void SetupEventLogSizeCommand()
        {
            // Built as a stored-procedure call with @objname fixed to the table name. The
            // connection given here is replaced on every GetEventLogStatus call.
            m_eventLogSizeCommand = new SqlCommand("sp_spaceused", ConnectionBrokerFactory.Current.RobView.GetConnection());
            m_eventLogSizeCommand.CommandType = CommandType.StoredProcedure;

            m_eventLogSizeCommand.Parameters.Add("@objname", SqlDbType.NVarChar);
            m_eventLogSizeCommand.Parameters["@objname"].Value = "EventLogMessage";         
        }

        private void SetupUpdateEventLogMessageStatus()
        {
            m_updateEventLogMessageStatus = new SqlCommand();
            m_updateEventLogMessageStatus.CommandText = "update EventLogMessage set Status = @status where TimeStamp > @from AND TimeStamp < @to";
            m_updateEventLogMessageStatus.Parameters.Add("@status", SqlDbType.Int);
            m_updateEventLogMessageStatus.Parameters.Add("@from", SqlDbType.DateTime);
            m_updateEventLogMessageStatus.Parameters.Add("@to", SqlDbType.DateTime);
        }

        private void SetupSelectTopEventLogMessageCommand()
        {
            m_selectTopEventLogMessageCommand = new SqlCommand();
        }

        private void SetupMessageExistCommand()
        {
            m_messageExistCommand  = new SqlCommand();
            // The timestamp must match exactly; source and number are compared only afterwards.
            m_messageExistCommand.CommandText = "Select count(*) from (Select Source, Number from EventLogMessage where [TimeStamp] = @timeStamp) temp where temp.Source = @source AND temp.Number = @number";
            m_messageExistCommand.Parameters.Add(new SqlParameter("@timeStamp", SqlDbType.DateTime));
            m_messageExistCommand.Parameters.Add(new SqlParameter("@source", SqlDbType.NVarChar,50));  
            m_messageExistCommand.Parameters.Add(new SqlParameter("@number", SqlDbType.Int)); 
        }

        private void SetupGetSourcesCommand()
        {
            m_getSourcesCommand                = new SqlCommand();
            m_getSourcesCommand.CommandText = "Select distinct(Source) from EventLogMessage";         
        }

        private void SetupInsertCommand()
        {
            m_insertCommand = new SqlCommand();
            // The id column is left out of the insert, so column 0 that
            // ReadAndCreateEventLogMessageObject reads back is filled in by the database.
            m_insertCommand.CommandText = "INSERT INTO [EventLogMessage] ([TimeStamp], [Source], [Title], [Number], [Category], [Severity], [Body], [Status]) VALUES (@TimeStamp, @Source, @Title, @Number, @Category, @Severity, @Body, @Status)";

            m_insertCommand.Parameters.Add(new SqlParameter("@TimeStamp", SqlDbType.DateTime));
            // Source is sized at 50 characters, the same size Exist and GetCount use for their
            // source parameters.
            m_insertCommand.Parameters.Add(new SqlParameter("@Source", SqlDbType.NVarChar,50));  
            m_insertCommand.Parameters.Add(new SqlParameter("@Title", SqlDbType.NVarChar,100));
            m_insertCommand.Parameters.Add(new SqlParameter("@Number", SqlDbType.Int));
            m_insertCommand.Parameters.Add(new SqlParameter("@Category", SqlDbType.Int));
            m_insertCommand.Parameters.Add(new SqlParameter("@Severity", SqlDbType.Int));
            // Body is sent as NText with the largest possible size.
            m_insertCommand.Parameters.Add(new SqlParameter("@Body", SqlDbType.NText, int.MaxValue));
            m_insertCommand.Parameters.Add(new SqlParameter("@Status", SqlDbType.Int));      
        }

        private void SetupGetCountCommand()
        {
            m_getCountCommand = new SqlCommand();
            // Both bounds are exclusive, as in Get, SetStatus and the ranged Delete; GetCount
            // appends its source clause to this text.
            m_getCountCommand.CommandText = "Select count(*) from EventLogMessage where Timestamp > @From AND Timestamp < @To";
            m_getCountCommand.Parameters.Add("@From", SqlDbType.DateTime);
            m_getCountCommand.Parameters.Add("@To", SqlDbType.DateTime);
        }

        private void SetupGetRowCount()
        {
            m_getRowCount = new SqlCommand();
            // Used only by GetEventLogSize to decide whether a clean-up deletes anything.
            m_getRowCount.CommandText = "Select count(*) from EventLogMessage";
        }

        /// <summary>
        /// Delete all the rows and only keep the MAX_ROWS youngest in the database.
        /// </summary>
        private void SetupDeleteCommand()
        {
            m_deleteCommand = new SqlCommand();
            // MAX_ROWS is formatted into the text once, so this delete keeps only the 2,000,000
            // newest rows.
            m_deleteCommand.CommandText = string.Format("delete from EventLogMessage WHERE EventLogMessageId NOT IN (select TOP {0} EventLogMessageId from EventLogMessage ORDER BY [Timestamp] DESC)", MAX_ROWS);
           
            m_delete10KCommand = new SqlCommand();
            // Each execution removes the 10,000 oldest rows, which matches the 10,000 subtracted
            // per clean-up batch.
            m_delete10KCommand.CommandText = "delete from EventLogMessage WHERE EventLogMessageId IN (select TOP 10000 EventLogMessageId from EventLogMessage ORDER BY [Timestamp] ASC)";


        }


        private static EventLogMessageTable m_current;

        /// <summary>
        /// Together with MAX_ROWS_BUFFER this sets the clean-up thresholds: no action at or below
        /// 2,010,000 rows, a single delete up to 2,020,000, and batched deletes above that.
        /// </summary>
        private readonly int MAX_ROWS       = 2000000;
        private readonly int MAX_ROWS_BUFFER = 10000;
        /// <summary>
        /// Read and then incremented in Save; the 100th call sees 100 and triggers a size check.
        /// </summary>
        private int m_insertCount = 1;
        private readonly int CHECK_ON_EVERY = 100;

        private SqlCommand m_insertCommand;
        private SqlCommand m_getSourcesCommand;
        private SqlCommand m_messageExistCommand;
        private SqlCommand m_selectTopEventLogMessageCommand;
        private SqlCommand m_updateEventLogMessageStatus;
        private SqlCommand m_eventLogSizeCommand;
        private SqlCommand m_deleteToFromCommand;
        /// <summary>
        /// The lock for the ranged delete, because m_deleteToFromCommand is recreated on every call
        /// and cannot serve as its own lock.
        /// </summary>
        private readonly object m_deleteToFromLock = new object();
        private SqlCommand m_deleteToCommand;
        private SqlCommand m_getEventLogMessageCommand;
        private SqlCommand m_getCountCommand;
        private SqlCommand m_getRowCount;
        private SqlCommand m_deleteCommand;
        private SqlCommand m_delete10KCommand;     
        /// <summary>
        /// Set by DoEventLogCleanUp while it runs and read by Save, so a new clean-up is not queued
        /// while one is marked as running.
        /// </summary>
        private bool       m_runningCleanUP;
    }
}
