/*
 * Extends the Entity Framework Log entity, a logging session with a Start, an optional End and a
 * set of linked Signals, with work done against the sample tables. A null End marks an open log:
 * Close fills it from the latest sample after Start, and DeleteDataValues does nothing until End
 * is set. DeleteDataValues then removes each linked signal's analog and digital rows strictly
 * between Start and End in batches through raw SQL commands built on first use. CircularBuffer
 * records a size limit and a running flag, clears the cached first-sample time and hands the log
 * to the broker. GetTimeOfFirstSample reads that flag and limit, and caches its answer per
 * instance under a lock until UpdateBufferCount clears it.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog
{
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="SignalLog5Model", Name="Log")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
	public class Log : global::System.Data.Objects.DataClasses.EntityObject {
        /// <summary>
        /// This lock is per instance, as is _timeOfFirstSample, so each Log guards its own cache.
        /// </summary>
        private object lockObject = new object();
		
        #region Constuctors

        /// <summary>
        /// Does nothing. The SQL commands are created lazily, and Entity Framework materialization
        /// and CreateLog both rely on a parameterless constructor.
        /// </summary>
        public Log()
        {
            
        }

        #endregion

        #region Fields
        /// <summary>
        /// Set by CircularBuffer and cleared by StopCircularBuffer. GetTimeOfFirstSample reads it
        /// to choose between computing the earliest sample and returning Start.
        /// </summary>
        private bool _circularBufferRunning = false;

        /// <summary>
        /// Only meaningful after CircularBuffer has run; compared against the broker's sample count
        /// to decide whether the buffer is full.
        /// </summary>
        private int _maxBufferSize;

        /// <summary>
        /// Built together by SetupSqlCommands and reused on every call; only their Connection and
        /// parameter values change per run.
        /// </summary>
        private global::System.Data.SqlClient.SqlCommand deleteAnalogCommand;
        private global::System.Data.SqlClient.SqlCommand deleteDigitalCommand;

        #endregion

        #region properties

        internal bool CircularBufferRunning
        {
          get { return _circularBufferRunning; }
          private set { _circularBufferRunning = value; }
        }
       
        #endregion

        #region commands

        private void SetupSqlCommands()
        {
            // TOP(10000) caps each execution, so the caller repeats it until nothing is deleted.
            // Both bounds are exclusive: with Start 100 and End 200, rows stamped 101 to 199 go,
            // while rows at exactly 100 or 200 remain.
            deleteAnalogCommand = new SqlCommand("delete top(10000) from AnalogValue where SignalId = (@SignalId) And Timestamp > @startTime AND Timestamp < @endTime");
            deleteAnalogCommand.Parameters.Add(new SqlParameter("@SignalId", SqlDbType.Int));
            deleteAnalogCommand.Parameters.Add(new SqlParameter("@startTime", SqlDbType.BigInt));
            deleteAnalogCommand.Parameters.Add(new SqlParameter("@endTime", SqlDbType.BigInt));

            deleteDigitalCommand = new SqlCommand("delete top(10000) from DigitalValue where SignalId = @SignalId And Timestamp > @startTime AND Timestamp < @endTime ");
            deleteDigitalCommand.Parameters.Add(new SqlParameter("@SignalId", SqlDbType.Int));
            deleteDigitalCommand.Parameters.Add(new SqlParameter("@startTime", SqlDbType.BigInt));
            deleteDigitalCommand.Parameters.Add(new SqlParameter("@endTime", SqlDbType.BigInt));
        }

        /// <summary>
        /// The order matters: the limit and flag are stored and the cached first-sample time is
        /// cleared before the broker starts working on this log.
        /// </summary>
        public void CircularBuffer(int maxSize)
        {
            _maxBufferSize = maxSize;
            _circularBufferRunning = true;
            UpdateBufferCount();
            SignalLogBrokerFactory.Current.GetBroker().RunCircularBufferOn(this, maxSize);
        }

        internal List<int> GetSignalIds()
        {
            // With no linked signals the method returns null rather than an empty list, so callers
            // must check for null.
            if (Signal.Count == 0)
                return null;

            return this.Signal.Select(x => x.SignalId).ToList();
               
        }
                
        public void StopCircularBuffer()
        {
            // Only the flag changes; the broker is not called here.
            _circularBufferRunning = false;
        }
        
        public void DeleteDataValues()
        {
            // A log without End is still open, so there is no closed range to delete; Close is
            // what sets End.
            if (End == null)
                return;

            // Only the digital command is tested because SetupSqlCommands always creates both
            // commands together.
            if (deleteDigitalCommand == null)
                SetupSqlCommands();

            using (SqlConnection conn = SignalLogBrokerFactory.Current.GetBroker().GetConnection())
            {
                conn.Open();

                deleteAnalogCommand.Connection = conn;
                deleteDigitalCommand.Connection = conn;
                
                // For each signal the analog rows are deleted first, then the digital rows, over
                // the same connection.
                foreach (Signal signal in Signal)
                {
                    deleteAnalogCommand.Parameters["@SignalId"].Value = signal.SignalId;
                    deleteAnalogCommand.Parameters["@startTime"].Value = Start;
                    deleteAnalogCommand.Parameters["@endTime"].Value = End;

                    try
                    {
                        // Each pass deletes up to 10000 rows and the loop stops at a pass that
                        // affects none. With 25000 matching rows the passes remove 10000, 10000,
                        // 5000 and 0, with a 20 ms pause after each of the first three.
                        while (deleteAnalogCommand.ExecuteNonQuery() > 0)                            
                            Thread.Sleep(20);
                    }
                    catch (SqlException ex)
                    {
                        // An analog SqlException is logged and absorbed after a 50 ms pause. The
                        // digital delete for the same signal still runs, and any analog rows left
                        // in range stay.
                        Logger.Internal.LogException(ex);
                        Thread.Sleep(50);
                    }

                    deleteDigitalCommand.Parameters["@SignalId"].Value = signal.SignalId;
                    deleteDigitalCommand.Parameters["@startTime"].Value = Start;
                    deleteDigitalCommand.Parameters["@endTime"].Value = End;

                    try
                    {
                        while (deleteDigitalCommand.ExecuteNonQuery() > 0)
                            Thread.Sleep(20);
                    }
                    catch (SqlException ex)
                    {
                        // For a digital failure, error number -2 is logged with a 50 ms pause. The
                        // exception is then rethrown in every case, which ends the loop over the
                        // remaining signals, and the using block disposes the connection.
                        if (ex.Number == -2)
                        {
                            Logger.Internal.LogException(ex);
                            Thread.Sleep(50);
                        }
                        throw;
                    }
                }
                conn.Close();
            }
        }

        private int GetRowCount(SqlCommand countCommand, SqlConnection conn)
        {
            SqlTransaction tran = conn.BeginTransaction(IsolationLevel.ReadUncommitted);
            countCommand.Transaction = tran;
            object countObj = countCommand.ExecuteScalar();
            tran.Commit();

            return (int)countObj;
        }

        /// <summary>
        /// Cache of the earliest sample time, held per instance and cleared by
        /// UpdateBufferCount.
        /// </summary>
        private long? _timeOfFirstSample;

        /// <summary>
        /// Returns a cached value when one exists; otherwise it computes one, stores it and returns
        /// it, all under the instance lock.
        /// </summary>
        public long GetTimeOfFirstSample()
        {
            lock (lockObject)
            {
                if (_timeOfFirstSample == null)
                {
                    // The Log is re-read by LogId through a separate entities instance, and its
                    // Signal collection is loaded explicitly from the database.
                    SignalLog5Entities entities = SignalLogBrokerFactory.Current.GetEntities();
                    Log log = entities.Log.Where(x => x.LogId == this.LogId).FirstOrDefault();

                    SignalLogBroker logBroker = SignalLogBrokerFactory.Current.GetBroker();
                    int sampleCount = logBroker.GetSampleCount();
                    // The scan runs only while the buffer is running and the broker's sample count
                    // has reached the limit; in every other case the answer is Start.
                    if (_circularBufferRunning && sampleCount >= _maxBufferSize)
                    {
                        log.Signal.Load();
                        // Starts from the current clock ticks as the upper bound, so if no signal
                        // has a sample after Start, that moment is returned.
                        long minTimestamp = DateTime.Now.Ticks;


                        foreach (var sig in log.Signal)
                        {
                            long? _sampleMinTimestamp = null;

                            // Min over samples strictly after Start; the OrderBy does not change
                            // the minimum. With Start 100, an analog minimum of 150 and a digital
                            // minimum of 120, the result is 120.
                            _sampleMinTimestamp = sig.AnalogValue.CreateSourceQuery().Where(a => a.Timestamp > this.Start).OrderBy(a => a.Timestamp).Min(x => x.Timestamp);

                            if (_sampleMinTimestamp != null && _sampleMinTimestamp < minTimestamp)
                                minTimestamp = _sampleMinTimestamp.Value;
                            
                            _sampleMinTimestamp = null;

                            _sampleMinTimestamp = sig.DigitalValue.CreateSourceQuery().Where(a => a.Timestamp > this.Start).OrderBy(a => a.Timestamp).Min(x => x.Timestamp);

                            if (_sampleMinTimestamp != null && _sampleMinTimestamp < minTimestamp)
                                minTimestamp = _sampleMinTimestamp.Value;
                        }

                        _timeOfFirstSample = minTimestamp;
                    }
                    else
                        _timeOfFirstSample = log.Start;
                
                }
                return _timeOfFirstSample.Value;
            }
        }

        internal void UpdateBufferCount()
        {
            lock (lockObject)
            {
                // Clearing under the same lock keeps a reset from interleaving with a computation,
                // and the next GetTimeOfFirstSample call recomputes the value.
                _timeOfFirstSample = null;
            }
        }

        public void Close()
        {
            try
            {
                // Only an open log is closed, so calling Close again keeps the first End.
                if (End == null)
                {
                    // Both maxima start at 0, so when no sample lies after Start, End becomes 0
                    // rather than staying null.
                    long? max = 0;
                    long? maxDigital = 0;

                    // Each signal scan is skipped entirely when the broker reports no samples of
                    // that kind.
                    if (SignalLogBrokerFactory.Current.GetBroker().GetAnalogSampleCount() > 0)
                    {
                        foreach (Signal signal in Signal)
                        {
                            // Runs as a query against the store through CreateSourceQuery; max1 is
                            // null when the signal has no sample after Start.
                            var max1 = signal.AnalogValue.CreateSourceQuery().Where(s => s.Timestamp > Start)
                                .Select(s => s.Timestamp).Max();
                            if (max1 != null && max1 > max)
                                max = max1;
                        }
                    }

                    if (SignalLogBrokerFactory.Current.GetBroker().GetDigitalSampleCount() > 0)
                    {
                        foreach (Signal signal in Signal)
                        {
                            // Unlike the analog scan, this filters the DigitalValue collection
                            // itself rather than a source query.
                            var max1 = signal.DigitalValue.Where(s => s.Timestamp > Start).Select(s => s.Timestamp).Max();
                            if (max1 != null && max1 > maxDigital)
                                maxDigital = max1;
                        }
                    }
                    // The later of the two maxima wins: an analog maximum of 500 and a digital
                    // maximum of 480 give End 500.
                    End = max > maxDigital ? max : maxDigital;
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and absorbed, so End may remain null after Close returns.
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(ex);
            }
        }
        
        #endregion

        #region Factory Method
        /// <summary>
        /// Create a new Log object.
        /// </summary>
        /// <param name="logId">Initial value of the LogId property.</param>
        /// <param name="start">Initial value of the Start property.</param>
        public static Log CreateLog(global::System.Int32 logId, global::System.Int64 start)
        {
            // End is left unset, so the new log starts open.
            Log log = new Log();
            log.LogId = logId;
            log.Start = start;
            return log;
        }

        #endregion
        #region Primitive Properties
        
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 LogId
        {
            get
            {
                return _LogId;
            }
            set
            {
                // Assigning the current id raises no change notifications.
                if (_LogId != value)
                {
                    ReportPropertyChanging("LogId");
                    _LogId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("LogId");
                }
            }
        }
        private global::System.Int32 _LogId;
        
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                ReportPropertyChanging("Name");
                // Passing true lets Name accept null, matching IsNullable=true on the mapping.
                _Name = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;
        
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int64 Start
        {
            get
            {
                return _Start;
            }
            set
            {
                ReportPropertyChanging("Start");
                _Start = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Start");
            }
        }
        private global::System.Int64 _Start;
        
        /// <summary>
        /// Null means the log is still open; Close and DeleteDataValues both branch on this.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.Int64> End
        {
            get
            {
                return _End;
            }
            set
            {
                ReportPropertyChanging("End");
                _End = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("End");
            }
        }
        private global::System.Nullable<global::System.Int64> _End;
        #endregion
        #region Navigation Properties
        
        /// <summary>
        /// Many-to-many style collection over the LogSignal relationship; GetSignalIds,
        /// DeleteDataValues and Close enumerate it as it currently stands in the context.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("SignalLog5Model", "LogSignal", "Signal")]
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityCollection<Signal> Signal
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Signal>("SignalLog5Model.LogSignal", "Signal");
            }
            set
            {
                // A null assignment is ignored, so the existing collection is kept.
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Signal>("SignalLog5Model.LogSignal", "Signal", value);
                }
            }
        }
        #endregion
    }
}
