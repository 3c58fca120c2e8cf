/*
 * Records values of data-server tags into a signal log database, using two background threads that
 * share a double-buffered typed dataset. Update registers one server tag per named signal and
 * attaches a Signal entity to the current Log. Each interval, the collector thread sweeps every
 * tag and appends rows to _tds. The save thread waits until roughly one second of rows has built
 * up, swaps _tds into _tdsSave under _lockObject and writes it through the broker. _lockObject
 * guards _tags and the buffer swap, while _entities is locked around uses of the shared entity
 * context; nothing is collected until StartLog sets _running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System.Threading;
using System.Data.SqlClient;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger
{
    internal class Logger : IDisposable
    {
        /// <summary>
        /// Size handed to the Log's circular buffer in StartLog.
        /// </summary>
        internal readonly int MaxBufferSize = 100000000;
        /// <summary>
        /// Cleared only by Dispose; both thread loops exit once they see it false.
        /// </summary>
        private bool _notDisposed = true;
        /// <summary>
        /// Guards _tags, the LoggerObject change lists filled by tag callbacks, and the replacement
        /// of _tds by a fresh dataset.
        /// </summary>
        private Object _lockObject = new object();
        /// <summary>
        /// Start of the current window of at least one second used by CalculateLogsPerSecond.
        /// </summary>
        private DateTime _lastCalcTime = DateTime.Now;

        private ServerAndServerGroup _serverAndGroup = new ServerAndServerGroup();
        private Dictionary<string, LoggerObject> _tags = new Dictionary<string, LoggerObject>();
        private Thread _loggerThread;
        private Thread _dbSaveThread;
        private bool _running = false;
        /// <summary>
        /// Collector sleep in milliseconds between sweeps; it is also set as the server group
        /// update rate when tags are added.
        /// </summary>
        private int _interval = 10;
        /// <summary>
        /// Set by the collector when a signal's min or max changes; the save thread then calls
        /// SaveChanges and clears it.
        /// </summary>
        private bool _needMaxMinUpdate = false;
        /// <summary>
        /// Rows added during the last completed window; the save thread uses it as its batch
        /// threshold and for the time-left estimate.
        /// </summary>
        private int _logsPerSec = 0;
        private int _logCount = 0;

        /// <summary>
        /// Buffer the collector writes into; the save thread replaces it with a new dataset each
        /// time it takes it.
        /// </summary>
        private SignalLogTDS _tds;
        /// <summary>
        /// Buffer handed to the save thread; it is still searched for duplicate keys, so a value
        /// already handed off is not added again.
        /// </summary>
        private SignalLogTDS _tdsSave;
        private SignalLog5Entities _entities;
        private Log _log;

        public event EventHandler<LoggerEventArgs> LoggerUpdate;


        /// <summary>
        /// Broker logging is stopped first, so nothing is written until StartLog. Thread setup runs
        /// on the thread pool, so the constructor returns before the first status query and before
        /// either thread starts. A LoggerUpdate handler attached right after construction can
        /// therefore still receive that first status.
        /// </summary>
        public Logger()
        {
            SignalLogBrokerFactory.Current.StopLog();

            _entities = SignalLogBrokerFactory.Current.GetEntities();
            _entities.CommandTimeout = 30;

            ThreadPool.QueueUserWorkItem(obj =>
            {
                UpdateStatus();
                _dbSaveThread = new Thread(SaveDbThread);
                _dbSaveThread.Name = "SignalLoggerDb";
                _loggerThread = new Thread(LoggerThread);
                _loggerThread.Name = "SignalLoggerCollector";
                // Raised priority puts the sampling sweeps ahead of normal-priority threads such
                // as the save thread.
                _loggerThread.Priority = ThreadPriority.AboveNormal;

                _loggerThread.Start();
                _dbSaveThread.Start();
            });
        }

        private SignalLog5Entities GetEntities()
        {
            return SignalLogBrokerFactory.Current.GetEntities();
        }

        public bool Running
        {
            get { return _running; }
        }

        /// <summary>
        /// A Log is created only if Update has not already made one, so signals registered before
        /// starting stay attached to that Log.
        /// </summary>
        public void StartLog()
        {
            _running = true;
            SignalLogBrokerFactory.Current.StartLog();

            if (_log == null) CreateLog();
            _log.CircularBuffer(MaxBufferSize);
            UpdateStatus();
        }

        /// <summary>
        /// _running is cleared first so the sweeps stop. End is saved under the entity lock because
        /// the save thread may call SaveChanges on the same context. Nulling _log makes the next
        /// Update or StartLog open a new Log, and RemoveAllTags detaches every server tag so no
        /// more callbacks arrive.
        /// </summary>
        public void StopLog()
        {
            _running = false;
            lock (_entities)
            {
                _log.End = DateTime.Now.Ticks;
                _entities.SaveChanges();
            }

            _log.StopCircularBuffer();
            _log = null;
            SignalLogBrokerFactory.Current.StopLog();
            RemoveAllTags();
            UpdateStatus();
        }

        private void RemoveAllTags()
        {
            // Tags are detached while holding _lockObject so the collector cannot sweep a
            // half-removed set; the group container is cleared afterwards.
            lock (_lockObject)
            {
                foreach (KeyValuePair<string, LoggerObject> tag in _tags)
                {
                    RemoveServerTag(tag);
                }
                _tags.Clear();
            }
            _serverAndGroup.Clear();
        }

        internal void SetInterval(int interval)
        {
            // The collector sleep uses the new value from its next sweep, but a server group
            // receives it only when Update adds a tag to that group.
            _interval = interval;
            UpdateStatus();
        }

        /// <summary>
        /// Synchronises the registered tags with the list, keyed by signal name. New names get a
        /// server tag and a Signal in the current Log, known names only have a changed SignalType
        /// saved, and names missing from the list are unregistered. A null list changes nothing.
        /// When no Log exists, CreateLog clears _tags first, so every signal in the list is
        /// registered again.
        /// </summary>
        internal void Update(List<Signal> signals)
        {
            if (signals == null) return;
            if (_log == null) CreateLog();

            foreach (Signal signal in signals)
            {
                try
                {
                    if (!_tags.ContainsKey(signal.Name))
                    {
                        // Setting the rate on the server's group applies the current interval to
                        // every tag in that group.
                        IDataServerGroup group = _serverAndGroup.GetGroup(signal.GetServerName());
                        group.UpdateRate = (uint)_interval;
                        IDataServerTag tag = group.AddTag(signal.GetTagName());
                        tag.OnDataBulkChanged += serverTag_OnDataBulkChanged;

                        // An existing Signal row with the same name is reused, so one signal
                        // entity can belong to several logs and keeps its stored metadata.
                        Signal loggerSignal = GetSignal(signal.Name);
                        if (loggerSignal == null)
                        {
                            loggerSignal = new Signal();
                            loggerSignal.Name = signal.Name;
                            loggerSignal.SignalType = signal.SignalType;
                        }
                        if (tag != null)
                        {
                            if (loggerSignal.SignalMetaData == null)
                                loggerSignal.SignalMetaData = new SignalMetaData();
                            // The unit comes from the server tag, and a reused entity's SignalType
                            // is overwritten with the incoming one.
                            loggerSignal.SignalMetaData.Unit = tag.Unit;
                            loggerSignal.SignalType = signal.SignalType;
                        }

                        // The Log link is saved before the entry goes into _tags, so the collector
                        // only sees signals that have already been saved.
                        lock (_entities)
                        {
                            _log.Signal.Add(loggerSignal);
                            _entities.SaveChanges();
                        }
                        lock (_lockObject)
                        {
                            _tags.Add(loggerSignal.Name, new LoggerObject(loggerSignal, tag));
                        }
                    }
                    else
                    {
                        // Update SignalType if it is different from what we have already logger
                        LoggerObject loggerObject = _tags[signal.Name];
                        if (loggerObject.Signal.SignalType != signal.SignalType)
                        {
                            lock (_entities)
                            {
                                loggerObject.Signal.SignalType = signal.SignalType;
                                _entities.SaveChanges();
                            }
                        }
                    }
                }
                catch (NotSupportedException excp)
                {
                    DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(excp);
                    DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Operator.LogErrorMessage(true, "Signal Analyzer", "An issue with update signal log has occured." + excp.Message +
                        "\n\nSee internal log for more info");
                }
                catch (Exception excp)
                {
                    DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(excp);
                    DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Operator.LogErrorMessage(true, "Signal Analyzer",
                        "An issue with update signal log has occured. See internal log.");
                }
            }

            // Walking backwards by index lets entries be removed during the loop; a tag is kept
            // only if some incoming signal has the same name. Example: _tags holds A, B and C and
            // the list holds A and C, so B leaves _tags and its server tag is detached.
            for (int i = _tags.Count - 1; i >= 0; i--)
            {
                var item = _tags.ElementAt(i);
                if (!signals.Contains(item.Value.Signal, new LambdaComparer<Signal>((s1, s2) => s1.Name == s2.Name)))
                {
                    lock (_lockObject)
                    {
                        _tags.Remove(item.Key);
                    }
                    RemoveServerTag(item);
                }
            }
        }

        /// <summary>
        /// Linear search by tag reference; returns null when no registered object holds this tag.
        /// </summary>
        private Signal FindSignal(IDataServerTag tag)
        {
            Signal ret = null;
            foreach (KeyValuePair<string, LoggerObject> tagItem in _tags)
            {
                if (tagItem.Value.Tag == tag)
                {
                    ret = tagItem.Value.Signal;
                    break;
                }
            }
            return ret;
        }

        private LoggerObject FindLoggerObject(IDataServerTag tag)
        {
            foreach (KeyValuePair<string, LoggerObject> tagItem in _tags)
            {
                if (tagItem.Value.Tag == tag)
                {
                    return tagItem.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// The batch is handed to the LoggerObject under _lockObject so it cannot change while the
        /// collector reads it. Changes for a tag no longer in _tags are dropped.
        /// </summary>
        private void serverTag_OnDataBulkChanged(IDataServerTag tag, IList<DataChange> changes)
        {
            // An empty batch is ignored; otherwise the whole batch is passed on.
            DataChange lastChange = changes.FirstOrDefault();
            if (lastChange == null) return;
            lock (_lockObject)
            {
                LoggerObject signal = FindLoggerObject(tag);
                if (signal != null)
                    signal.SetChanges(changes);
            }
        }
        /// <summary>
        /// Unsubscribing before removal stops callbacks for a tag that is gone; the server's group
        /// is dropped once its last tag is removed.
        /// </summary>
        private void RemoveServerTag(KeyValuePair<string, LoggerObject> tagItem)
        {
            string serverName = tagItem.Value.Signal.GetServerName();
            IDataServerGroup group = _serverAndGroup.GetGroup(serverName);
            tagItem.Value.Tag.OnDataBulkChanged -= serverTag_OnDataBulkChanged;
            group.RemoveTag(tagItem.Value.Tag);
            if (group.TagList.Length == 0)
            {
                _serverAndGroup.Remove(serverName);
            }
        }

        /// <summary>
        /// Clearing _tags means every signal has to be registered again under the new Log. The name
        /// is the local start time as text, and Start is the same moment in ticks.
        /// </summary>
        private void CreateLog()
        {
            _tags.Clear();
            _log = new Log();

            _log.Name = DateTime.Now.ToString();
            _log.Start = DateTime.Now.Ticks;

            lock (_entities)
            {
                _entities.AddToLog(_log);
                _entities.SaveChanges();
            }

            // After creating a new log, clean up old data in case the database is full
            SignalLogBrokerFactory.Current.GetBroker().DeleteOldData();


        }

        /// <summary>
        /// Runs under the entity lock because the context is shared with the save thread; the
        /// metadata is loaded while still holding the lock, so it is present on the returned
        /// Signal.
        /// </summary>
        internal Signal GetSignal(string name)
        {
            Signal ret;
            lock (_entities)
            {
                Signal s = _entities.Signal.Where(x => x.Name == name).FirstOrDefault();
                if (s != null)
                {
                    if (s.SignalMetaDataReference != null)
                    {
                        // you need this line to load explicitly (lazy loading doesn't work with second null check)
                        s.SignalMetaDataReference.Load();
                    }
                }
                ret = s;
            }
            return ret;
        }

        /// <summary>
        /// The full status is built only while a Log with a start time exists and the rate is
        /// non-zero; otherwise only the database count and the running flag are set. Time left is
        /// the remaining capacity divided by the rate in whole seconds, times 10,000,000 ticks per
        /// second. Example: 3,600,000 remaining samples at 1,000 per second gives 3,600 s, which is
        /// one hour.
        /// </summary>
        private LogInfo GetLogInfo(int sampleCount, int logsPerSec, int dbSampleCount)
        {
            if (_log != null && _log.Start != 0 && logsPerSec != 0)
            {
                return new LogInfo()
                {
                    StarTime = new DateTime(_log.Start),
                    DatabaseTimeLeft = new TimeSpan((LogInfo.MaxSamples - dbSampleCount - sampleCount) / logsPerSec * 1000L * 10000L),
                    DatabaseSamples = dbSampleCount,
                    Samples = sampleCount,
                    LogTime = DateTime.Now - new DateTime(_log.Start),
                    FirstSample = new DateTime(_log.GetTimeOfFirstSample()),
                    Running = _running
                };
            }
            else
            {

                return new LogInfo()
                {
                    DatabaseSamples = dbSampleCount,
                    Running = _running
                };
            }

        }

        /// <summary>
        /// A rate of 0 selects the short form of LogInfo, so only the database sample count and the
        /// running flag are reported.
        /// </summary>
        private void UpdateStatus()
        {
            SignalLogBroker broker = SignalLogBrokerFactory.Current.GetBroker();
            int dbSampleCount = broker.GetSampleCount();

            LogInfo logInfo = GetLogInfo(0, 0, dbSampleCount);

            FireLoggerUpdate(logInfo);
        }

        /// <summary>
        /// Handlers run on whichever thread calls this: the caller of StartLog, StopLog or
        /// SetInterval, a pool thread, or the save thread.
        /// </summary>
        private void FireLoggerUpdate(LogInfo logInfo)
        {
            if (LoggerUpdate != null)
                LoggerUpdate(this, new LoggerEventArgs(logInfo));
        }

        /// <summary>
        /// Value rows are keyed by signal id and timestamp, so a second value for the same pair is
        /// skipped; both the live buffer and the one handed to the save thread are searched. Any
        /// type other than Analog is looked up in the digital table.
        /// </summary>
        private bool IsPrimaryKeyAlreadyLogged(SignalType signalType, int signalID, long ticks)
        {
            bool ret = false;
            if (signalType == SignalType.Analog)
            {
                SignalLogTDS.AnalogValueRow row = _tds.AnalogValue.FindBySignalIdTimestamp(signalID, ticks);
                row = row ?? ((_tdsSave != null) ? _tdsSave.AnalogValue.FindBySignalIdTimestamp(signalID, ticks) : null);
                ret = !(row == null);
            }
            else
            {
                SignalLogTDS.DigitalValueRow row = _tds.DigitalValue.FindBySignalIdTimestamp(signalID, ticks);
                row = row ?? ((_tdsSave != null) ? _tdsSave.DigitalValue.FindBySignalIdTimestamp(signalID, ticks) : null);
                ret = !(row == null);
            }

            return ret;

        }
        /// <summary>
        /// Runs only on the collector thread under _lockObject, so the save thread cannot swap the
        /// buffer during a write. Digital values are converted to bool and all others to double.
        /// </summary>
        private void LogValueChange(Signal signal, object newValue, long timestamp)
        {
            try
            {
                if (_tds == null) _tds = new SignalLogTDS();

                if (IsPrimaryKeyAlreadyLogged(signal.SignalType, signal.SignalId, timestamp))
                    return;

                if (signal.SignalType == SignalType.Digital)
                {
                    _tds.DigitalValue.AddDigitalValueRow(signal.SignalId, timestamp, Convert.ToBoolean(newValue));
                }
                else
                {
                    double analogValue = Convert.ToDouble(newValue);

                    _tds.AnalogValue.AddAnalogValueRow(signal.SignalId, timestamp, analogValue);
                    // Each value is checked against both the max and the min, so the first value
                    // sets both MaxValue and MinValue.
                    if (signal.SignalMetaData.MaxValue == null || signal.SignalMetaData.MaxValue < analogValue)
                    {
                        signal.SignalMetaData.MaxValue = analogValue;
                        _needMaxMinUpdate = true;
                    }
                    if (signal.SignalMetaData.MinValue == null || signal.SignalMetaData.MinValue > analogValue)
                    {

                        signal.SignalMetaData.MinValue = analogValue;
                        _needMaxMinUpdate = true;
                    }
                }

                // Counts only rows actually added; duplicates return, and failed conversions
                // throw, before this point.
                CalculateLogsPerSecond();
            }
            catch (FormatException excp) 
            {  
                Operator.LogWarningMessage(true, Translation.GetString("Signal Analyzer"), Translation.GetString("Not able to log signal {0} see internal log for more details"), signal.Name);
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(excp);
                // Each conversion failure increments the tag's Errors. Because the value before
                // the increment is compared, logging stops once Errors was already 4: starting
                // from 0, that is the fifth failure. The collector then skips the tag.
                if (_tags[signal.Name].Errors++ > 3) _tags[signal.Name].Logging = false;
            }
            catch (InvalidCastException excp) 
            { 
                Operator.LogWarningMessage(true, Translation.GetString("Signal Analyzer"), Translation.GetString("Not able to log signal {0} see internal log for more details"), signal.Name);
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(excp);
                if (_tags[signal.Name].Errors++ > 3) _tags[signal.Name].Logging = false;
            }
            catch (Exception excp) { DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(excp); }
        }

        /// <summary>
        /// Tags with Bad quality log nothing. In exact mode each buffered change is logged with its
        /// own timestamp; otherwise the current value is stamped with the sweep time, so all tags
        /// in one sweep share a timestamp.
        /// </summary>
        private void LogTagValue(LoggerObject loggerObject, long timestamp)
        {
            try
            {
                if (loggerObject.Tag.Quality == TagQuality.Bad) return;

                if (loggerObject.IsExact)
                {
                    List<DataChange> changes = loggerObject.GetValuesToLog();
                    foreach (DataChange change in changes)
                    {
                        LogValueChange(loggerObject.Signal, change.Value, change.Timestamp.Ticks);
                    }
                }
                else
                {
                    LogValueChange(loggerObject.Signal, loggerObject.GetValue(), timestamp);
                }
            }
            catch (Exception excp)
            {
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(excp);
            }
        }

        /// <summary>
        /// The rate is the number of rows added in a window of at least one second. Example: 1,200
        /// rows within 1.02 s gives 1,200. It is recalculated only when a row is added, so it keeps
        /// its last value while nothing is logged.
        /// </summary>
        private void CalculateLogsPerSecond()
        {
            _logCount++;
            if (DateTime.Now.Subtract(_lastCalcTime).TotalMilliseconds >= 1000)
            {
                _logsPerSec = _logCount;
                _logCount = 0;
                _lastCalcTime = DateTime.Now;
            }
        }

        /// <summary>
        /// While stopped, the outer loop polls every 300 ms; while running, the inner loop sweeps
        /// all tags and then sleeps _interval ms, so the real period is the sweep time plus
        /// _interval. Holding _lockObject for the whole sweep keeps Update and tag callbacks from
        /// changing _tags during enumeration.
        /// </summary>
        private void LoggerThread()
        {
            while (_notDisposed)
            {
                while (_running)
                {
                    lock (_lockObject)
                    {
                        DateTime dt = DateTime.Now;

                        foreach (KeyValuePair<string, LoggerObject> tagObject in _tags)
                        {
                            if (!tagObject.Value.Logging) continue;
                            LogTagValue(tagObject.Value, dt.Ticks);
                        }
                    }
                    System.Threading.Thread.Sleep(_interval);
                }//running
                System.Threading.Thread.Sleep(300);
            }//disposed

        }

        /// <summary>
        /// dbSampleCount starts from the database count; currentLogSamples counts rows handed off
        /// in the current run and is reset after each stop.
        /// </summary>
        private void SaveDbThread()
        {

            SignalLogBroker broker = SignalLogBrokerFactory.Current.GetBroker();
            int dbSampleCount = broker.GetSampleCount();
            int count = 0;
            int currentLogSamples = 0;

            while (_notDisposed)
            {
                currentLogSamples = 0;
                while (_running)
                {
                    // Waits until the buffer holds about one second of rows at the current rate,
                    // for example 500 rows when _logsPerSec is 500. While the rate is still 0, any
                    // existing buffer is taken at once, even an empty one.
                    if (_tds == null || _tds.AnalogValue.Count + _tds.DigitalValue.Count < _logsPerSec)
                    {
                        System.Threading.Thread.Sleep(200);
                    }
                    else
                    {
                        // The swap holds _lockObject, so it waits for a running sweep to finish.
                        // The collector then writes into the new dataset while _tdsSave is saved
                        // outside the lock.
                        lock (_lockObject)
                        {
                            currentLogSamples += _tds.AnalogValue.Count + _tds.DigitalValue.Count;
                            _tdsSave = _tds;
                            _tds = new SignalLogTDS();
                        }

                        count++;
                        // Every tenth save re-reads the database count and subtracts this run's
                        // samples, because GetLogInfo adds them back; this way they are not
                        // counted twice.
                        if (count % 10 == 0)
                            dbSampleCount = broker.GetSampleCount() - currentLogSamples;

                        FireLoggerUpdate(GetLogInfo(currentLogSamples, _logsPerSec, dbSampleCount));
                        try
                        { broker.SaveTDS(_tdsSave); }
                        catch (SqlException excp)
                        {
                            // A duplicate key is only logged as a warning, and logging continues.
                            // Any other SQL error sets _running false and tells the operator; a
                            // timeout (Number -2) first gets one more save attempt.
                            if (excp.Message.StartsWith("Violation of PRIMARY KEY constraint"))
                            {
                                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogWarningMessage("SignalAnalyzer/Logger", "Skipped logging of duplicate value at the same timestamp (duplicate PRIMARY KEY)");
                            }
                            else
                            {
                                if (excp.Number == -2) //Timeout Exception
                                {
                                    Internal.LogException(excp);
                                    // Try saving this again before breaking
                                    try { broker.SaveTDS(_tdsSave); }
                                    catch (Exception e) { _running = false; Internal.LogException(e); }
                                }
                                _running = false;
                                Operator.LogErrorMessage("Signal Analyzer", "Logger had to stop, the database might be full. See internal log for technical info.");
                                Internal.LogException(excp);
                            }
                        }
                    }

                    // Min and max live on tracked Signal metadata entities, so SaveChanges on the
                    // shared context writes them; the check runs on every pass, including the 200
                    // ms waits.
                    if (_needMaxMinUpdate)
                    {
                        lock (_entities)
                        {
                            _entities.SaveChanges();
                            _needMaxMinUpdate = false;
                        }
                    }


                }//running
                System.Threading.Thread.Sleep(300);
            }//disposed

            // After Dispose, whatever the collector left in _tds is saved once more.
            try
            { broker.SaveTDS(_tds); }
            catch (SqlException excp)
            { Internal.LogException(excp); }
        }

        /// <summary>
        /// Only clears the flags; each thread stops at its next check after at most one sleep, and
        /// the save thread then makes its final save.
        /// </summary>
        public void Dispose()
        {
            _notDisposed = false;
            _running = false;
        }

        internal LogInfo GetStatus()
        {
            SignalLogBroker broker = SignalLogBrokerFactory.Current.GetBroker();
            int dbSampleCount = broker.GetSampleCount();

            return GetLogInfo(0, 0, dbSampleCount);
        }
    }
}
