/*
 * Stores and trims robot signal samples in a SQL Server database with AnalogValue, DigitalValue,
 * Signal and Log tables. Trend data sets are bulk-inserted, and sample counts come from
 * sp_spaceused rather than from scanning the tables. Old data is removed in two ways: a background
 * pass deletes every Log except the newest and then the samples older than that log's start, and a
 * circular-buffer worker deletes the oldest samples per signal while the total exceeds a limit.
 * Cleanup, the circular buffer and closing the last log all hold one static lock, so they run one
 * at a time across every broker instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Objects.SqlClient;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog
{
    /// <summary>
    /// This class is used to communicate with the signallog database
    /// </summary>
    public class SignalLogBroker
    {
        /// <summary>
        /// Both count commands are built once in the constructor and reused, and each count call
        /// binds them to a new connection before running them.
        /// </summary>
        private SqlCommand _countAnalog;
        private SqlCommand _countdigital;
        /// <summary>
        /// The lock is static, so it serializes work across all SignalLogBroker instances, not only
        /// this one.
        /// </summary>
        private static object lockObject = new object();

        internal SignalLogBroker()
        {
            // The count methods use the prepared commands without a null check, so they must exist
            // before any count is requested.
            SetupSqlCommands();
        }

        /// <summary>
        /// Saves a trendData set to the database using a SqlBulkCopy.
        /// </summary>
        /// <param name="tds"></param>
        public void SaveTDS(SignalLogTDS tds)
        {
            // A null set is ignored and nothing is written.
            if (tds == null)
            {
                return;
            }

            // One bulk copy object writes both tables by switching DestinationTableName between
            // writes, with analog rows first; if the analog write throws, the digital rows are not
            // written.
            using (SqlBulkCopy sqlBulk = new SqlBulkCopy("Data Source=localhost\\SQLEXPRESS;Initial Catalog=SignalLog;Integrated Security=True"))
            {    
                // The DataTable names serve as the destination table names, so they must match the
                // database tables.
                sqlBulk.DestinationTableName = tds.AnalogValue.TableName;
                sqlBulk.WriteToServer(tds.AnalogValue);
                sqlBulk.DestinationTableName = tds.DigitalValue.TableName;
                sqlBulk.WriteToServer(tds.DigitalValue);
            }
        }

        /// <summary>
        /// Returns a SqlConnection to the database
        /// </summary>
        /// <returns>A connection</returns>
        internal SqlConnection GetConnection()
        {
            // Each call returns a new connection that has not been opened; the caller opens and
            // disposes it.
            return new SqlConnection("Data Source=localhost\\SQLEXPRESS;Initial Catalog=SignalLog;Integrated Security=True");
        }

        private void SetupSqlCommands()
        {
            // sp_spaceused with @objname returns one row for the named table, and column 1 of that
            // row is its row count. Reading this value avoids a COUNT over a large table.
            _countAnalog = new SqlCommand("Sp_spaceused");
            _countAnalog.CommandType = System.Data.CommandType.StoredProcedure;
            _countAnalog.Parameters.Add("@objname", SqlDbType.NVarChar);
            _countAnalog.Parameters["@objname"].Value = "AnalogValue";

            _countdigital = new SqlCommand("Sp_spaceused");
            _countdigital.CommandType = System.Data.CommandType.StoredProcedure;
            _countdigital.Parameters.Add("@objname", SqlDbType.NVarChar);
            _countdigital.Parameters["@objname"].Value = "DigitalValue";
        }

        /// <summary>
        /// Gets the number of analog samples
        /// </summary>
        /// <returns></returns>
        public int GetAnalogSampleCount()
        {
            // If the procedure returns no row, the count stays 0; if it returns several rows, the
            // last one wins.
            using (var conn = GetConnection())
            {
                _countAnalog.Connection = conn;
                conn.Open();
                var reader = _countAnalog.ExecuteReader();
                var rowCount = 0;
                while (reader.Read())
                {
                    // The rows column comes back as text, so it is parsed, and a non-numeric value
                    // would throw a FormatException.
                    rowCount = Int32.Parse(reader.GetString(1));
                }
                if (reader != null)
                {
                    reader.Close();
                }

                return rowCount;
            }
        }

        /// <summary>
        /// Gets the number of digital samples
        /// </summary>
        /// <returns></returns>
        public int GetDigitalSampleCount()
        {
            using (var conn = GetConnection())
            {
                // Same procedure as the analog count, with the DigitalValue table name bound
                // instead.
                conn.Open();
                _countdigital.Connection = conn;
                var reader = _countdigital.ExecuteReader();
                var rowCount = 0;
                while (reader.Read())
                {
                    rowCount = Int32.Parse(reader.GetString(1));
                }
                if (reader != null)
                {
                    reader.Close();
                }
                conn.Close();

                return rowCount;
            }
        }

        /// <summary>
        /// Get the total number of samples in the database
        /// </summary>
        /// <returns>The count</returns>
        public int GetSampleCount()
        {
            // Without a database the log holds no samples.
            if (SignalLogBrokerFactory.Current.Error)
            {
                return 0;
            }
            // Each count opens its own connection, so the two figures are taken at slightly
            // different moments.
            return GetDigitalSampleCount() + GetAnalogSampleCount();
        }

        /// <summary>
        /// Deletes the samples of every known signal whose Timestamp is below the given time's
        /// Ticks, 1000 rows per statement.
        /// </summary>
        private void DeleteDataOlderThan(DateTime time)
        {
            // Null means the Signal table is empty, and then there is nothing to delete.
            var signalIds = GetSignalIds();

            if (signalIds != null)
            {
                // The caller DoDeleteOldData already holds this lock on the same thread, and
                // Monitor locks are reentrant, so this does not block.
                lock (lockObject)
                {
                    var batchSize = 1000;
                    // Timestamps are stored as DateTime ticks, so the cutoff is written into the
                    // SQL as a number. The signal id stays a parameter so one command can serve
                    // every signal, and the top() subquery limits each delete to a batch.
                    var sqlAnalog = new SqlCommand(String.Format("delete AnalogValue from (select top ({0}) * from AnalogValue where SignalId = @signalId And Timestamp < {1}) AnalogValue", batchSize, time.Ticks));
                    sqlAnalog.Parameters.Add("@signalId", SqlDbType.Int);

                    var sqlDigital = new SqlCommand(String.Format("delete DigitalValue from (select top ({0}) * from DigitalValue where SignalId = @signalId And Timestamp < {1}) DigitalValue", batchSize, time.Ticks));
                    sqlDigital.Parameters.Add("@signalId", SqlDbType.Int);

                    using (var conn = GetConnection())
                    {
                        conn.Open();
                        sqlAnalog.Connection = conn;
                        foreach (int signalId in
                            signalIds)
                        {
                            try
                            {
                                sqlAnalog.Parameters["@signalId"].Value = signalId;

                                // A result of exactly batchSize means more rows may remain. For
                                // example, 2500 old rows delete as 1000, 1000 and 500, and the
                                // loop stops after the third statement.
                                while (sqlAnalog.ExecuteNonQuery() == batchSize)
                                {
                                    Thread.Sleep(100);
                                }
                            }
                            catch (SqlException ex)
                            {
                                // An SQL error ends the work on this signal only, and the loop
                                // goes on with the next one.
                                Logger.Internal.LogExceptionAsDebug(ex);
                            }
                        }

                        // The digital pass starts only after the analog rows of every signal have
                        // been handled.
                        sqlDigital.Connection = conn;
                        foreach (int signalId in
                            signalIds)
                        {
                            try
                            {
                                sqlDigital.Parameters["@signalId"].Value = signalId;
                                while (sqlDigital.ExecuteNonQuery() == batchSize)
                                {
                                    Thread.Sleep(100);
                                }
                            }
                            catch (SqlException ex)
                            {
                                Logger.Internal.LogExceptionAsDebug(ex);
                            }
                        }
                    }
                }
            }
        }

        private int GetRowCount(SqlCommand countCommand, SqlConnection conn)
        {
            // A read-uncommitted transaction lets the count proceed without waiting on locks held
            // by writers. The scalar must be an int, or the cast throws.
            var transaction = conn.BeginTransaction(IsolationLevel.ReadUncommitted);
            countCommand.Transaction = transaction;
            countCommand.Connection = conn;
            var result = countCommand.ExecuteScalar();
            transaction.Commit();
            return (int)result;
        }

        private List<int> GetSignalIds()
        {
            // The ids come from the whole Signal table, not from a single log.
            var signalIds = SignalLogBrokerFactory.Current.GetEntities().Signal.Select(s => s.SignalId);
            // Returns null instead of an empty list, and callers test for null.
            if (signalIds.Count() == 0)
            {
                return null;
            }
            return signalIds.ToList();
        }

        /// <summary>
        /// Deletes for old data in a thread
        /// </summary>
        public void DeleteOldData()
        {
            // Returns at once, and the deletion runs on a thread-pool thread.
            ThreadPool.QueueUserWorkItem(DoDeleteOldData);
        }

        private void DoDeleteOldData(object obj)
        {
            lock (lockObject)
            {
                //We need to hold this lock so nothing new is saved while cleaning old data
                var entities = SignalLogBrokerFactory.Current.GetEntities();
                // The newest log by LogId is treated as current and kept.
                var currentLog = entities.Log.OrderByDescending(x => x.LogId).FirstOrDefault();

                if (currentLog == null)
                {
                    // With no logs at all there is nothing to clean.
                    return;
                }

                //Delete all old logs, with their values and signal objects
                var oldLogs = entities.Log.Where(l => l.LogId != currentLog.LogId).ToList();
                foreach (Log oldLog in oldLogs)
                {
                    // Each old log has its own try block, so a concurrency conflict on one log
                    // does not stop the others.
                    try
                    {
                        // The log's signals are loaded so they can be unlinked below.
                        oldLog.Signal.Load();
                        oldLog.DeleteDataValues();

                        //Our delete data is too slow for huge datasets so we do this
                        var signals = oldLog.Signal.ToList();
                        foreach (var signal in signals)
                        {
                            // The loop runs over a copied list because removing items from a
                            // collection while enumerating it would throw.
                            oldLog.Signal.Remove(signal);
                        }
                        entities.DeleteObject(oldLog);
                        // Saving after each log commits the deletions one log at a time.
                        entities.SaveChanges();
                    }
                    catch (System.Data.OptimisticConcurrencyException ex)
                    {
                        Logger.Internal.LogWarningMessage("Signal Logger", "Got exception(see below) on logid {0}", oldLog.LogId);
                        Logger.Internal.LogException(ex);
                    }
                }

                //If there is a current log, delete all data points that are older than that log
                if (currentLog != null)
                {
                    // Log.Start holds ticks, which are turned into a DateTime here and back into
                    // ticks by DeleteDataOlderThan.
                    DeleteDataOlderThan(new DateTime(currentLog.Start));
                }
            }
        }

        /// <summary>
        /// Closes the last log if open.
        /// </summary>
        public void CloseLastLogIfOpen()
        {
            lock (lockObject)
            {
                var entities = SignalLogBrokerFactory.Current.GetEntities();
                // Only the newest log by LogId is checked.
                var log = entities.Log.OrderByDescending(l => l.LogId).FirstOrDefault();

                if (log != null)           
                {
                    // A log that already has an End value is left unchanged.
                    if (!log.End.HasValue)
                    {
                        // Both maxima start at 0. If neither table has a sample after Start, End
                        // is set to 0.
                        long maxTicks = 0;
                        long maxTicksDigital = 0;
                        log.Signal.Load();

                        // The count check skips the per-signal queries when the table is empty.
                        if (SignalLogBrokerFactory.Current.GetBroker().GetAnalogSampleCount() > 0)
                        {
                            foreach (Signal signal in log.Signal)
                            {
                                // Only samples after the log's start are considered, and each
                                // signal contributes its latest timestamp.
                                var timestamps = entities.AnalogValue.Where(s => s.SignalId == signal.SignalId &&
                                   s.Timestamp > log.Start).Select(s => s.Timestamp);
                                if (timestamps.Count() > 0)
                                {
                                    var t1 = timestamps.Max();
                                    if (t1 > maxTicks)
                                    {
                                        maxTicks = t1.Value;
                                    }
                                }
                            }
                        }

                        if (SignalLogBrokerFactory.Current.GetBroker().GetDigitalSampleCount() > 0)
                        {
                            foreach (Signal signal in log.Signal)
                            {
                                var timestamps = entities.DigitalValue.Where(s => s.SignalId == signal.SignalId &&
                                   s.Timestamp > log.Start).Select(s => s.Timestamp);
                                if (timestamps.Count() > 0)
                                {
                                    var t1 = timestamps.Max();
                                    if (t1 > maxTicksDigital)
                                    {
                                        maxTicksDigital = t1.Value;
                                    }
                                }
                            }
                        }
                        // End is the later of the two maxima; for example, analog 500 and digital
                        // 700 give 700.
                        log.End = maxTicks > maxTicksDigital ? maxTicks : maxTicksDigital;

                        entities.SaveChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Run the circular buffer algorithm on this log.
        /// </summary>
        /// <param name="log"></param>
        /// <param name="maxSize"></param>
        internal void RunCircularBufferOn(Log log, int maxSize)
        {
            // The worker holds lockObject for as long as CircularBufferRunning stays true, so
            // DoDeleteOldData and CloseLastLogIfOpen wait until the buffer stops.
            ThreadPool.QueueUserWorkItem(obj =>
            {
                // A thread's name can be set only once, so the name is assigned only when the pool
                // thread has none.
                if (Thread.CurrentThread.Name == null)
                {
                    Thread.CurrentThread.Name = "Circular Buffer Thread";
                }
                lock (lockObject)
                {
                    //We need to hold this lock so nothing new is saved while cleaning old data
                    while (log.CircularBufferRunning && log.GetSignalIds() == null)
                    {
                        // Polls every 100 ms until the log has signals or the buffer is switched
                        // off.
                        Thread.Sleep(100);
                    }

                    var signalIds = log.GetSignalIds();
                    if (signalIds == null)
                    {
                        // Reached when the buffer stopped before any signal appeared.
                        return;
                    }

                    while (log.CircularBufferRunning)
                    {
                        // Both counts are read again on each loop, and each read opens its own
                        // connection.
                        var analogHardCount = GetAnalogSampleCount();
                        var digitalHardCount = GetDigitalSampleCount();
                        var hardCount = analogHardCount + digitalHardCount;
                        if (hardCount > maxSize)
                        {
                            using (var conn = GetConnection())
                            {
                                conn.Open();
                                SqlCommand sqlCommandDigital = null;
                                SqlCommand sqlCommandAnalog = null;

                                // The ids are read again because signals may have been added since
                                // the wait. Trimming then runs until the count drops to one
                                // percent below the limit; for example, a maxSize of 100000 trims
                                // down to 99000.
                                signalIds = log.GetSignalIds();
                                //Delete more than necessary so we don't run the method too frequently
                                while (hardCount > maxSize - maxSize / 100)
                                {
                                    var hardCountBefore = hardCount;
                                    foreach (int id in signalIds)
                                    {
                                        if (analogHardCount != 0)
                                        {
                                            // Each pass removes up to 10000 rows in all, split
                                            // across the signals, e.g. 4 signals give top(2500)
                                            // per signal. With more than 10000 signals the integer
                                            // division gives top(0), so no rows are deleted and
                                            // the pass ends without a trim.
                                            sqlCommandAnalog = new SqlCommand(String.Format("delete AnalogValue from (select top({0}) * from AnalogValue where SignalId = {1} order by Timestamp asc) AnalogValue", 10000 / signalIds.Count, id));
                                            sqlCommandAnalog.Connection = conn;
                                        }
                                        if (digitalHardCount != 0)
                                        {
                                            // Digital rows are split across signals in the same
                                            // way as the analog rows.
                                            sqlCommandDigital = new SqlCommand(String.Format("delete DigitalValue from (select top({0}) * from DigitalValue where SignalId = {1} order by Timestamp asc) DigitalValue", 10000 / signalIds.Count, id));
                                            sqlCommandDigital.Connection = conn;
                                        }
                                        if (sqlCommandAnalog != null)
                                        {
                                            try
                                            {
                                                var numberOfRows = sqlCommandAnalog.ExecuteNonQuery();
                                                // hardCount is kept up to date by subtracting the
                                                // deleted rows rather than by counting again.
                                                hardCount -= numberOfRows;
                                            }
                                            catch (SqlException)
                                            {
                                            }
                                        }

                                        if (sqlCommandDigital != null)
                                        {
                                            try
                                            {
                                                var numberOfRows = sqlCommandDigital.ExecuteNonQuery();
                                                hardCount -= numberOfRows;
                                            }
                                            catch (SqlException)
                                            {
                                            }
                                        }
                                    }
                                    // If a full pass over all signals removed nothing, trimming
                                    // stops and the worker waits 1.5 s before it counts again,
                                    // instead of spinning.
                                    if (hardCount == hardCountBefore)
                                    {
                                        Thread.Sleep(1500);
                                        break;
                                    }
                                }

                                conn.Close();

                                log.UpdateBufferCount();
                            }
                        }
                        else
                        {
                            // While under the limit, the counts are checked every 1.5 s.
                            Thread.Sleep(1500);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Starts the log
        /// </summary>
        public void StartLog()
        {
            // Only sets the flag on the factory's current instance; nothing is written to the
            // database here.
            SignalLogBrokerFactory.Current.LogRunning = true;
        }

        /// <summary>
        /// Stops the log
        /// </summary>
        public void StopLog()
        {
            // Clears the same flag that StartLog sets.
            SignalLogBrokerFactory.Current.LogRunning = false;
        }
    }
}
