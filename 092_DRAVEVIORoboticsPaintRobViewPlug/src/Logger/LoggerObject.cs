using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger
{
    /// <summary>
    /// One logged signal: its database row and the server tag it is read from. A tag that delivers
    /// its changes in bulk (with their own time stamps) is logged exactly, change by change;
    /// otherwise the collector samples the tag's current value.
    /// </summary>
    internal class LoggerObject
    {
        private readonly object _lock = new object();
        private List<DataChange> _changes = new List<DataChange>();
        private bool _exact;

        internal LoggerObject(Signal signal, IDataServerTag tag)
        {
            Signal = signal;
            Tag = tag;
            Logging = true;
        }

        internal Signal Signal { get; private set; }

        internal IDataServerTag Tag { get; private set; }

        /// <summary>Failed conversions of this signal's values.</summary>
        internal int Errors { get; set; }

        /// <summary>False once the signal has failed too often; the collector skips it.</summary>
        internal bool Logging { get; set; }

        /// <summary>True once the tag has delivered changes with their own time stamps.</summary>
        internal bool IsExact
        {
            get { return _exact; }
        }

        internal void SetChanges(IList<DataChange> changes)
        {
            lock (_lock)
            {
                _exact = true;
                _changes.AddRange(changes);
            }
        }

        /// <summary>
        /// The changes received since the last call, oldest first.
        /// </summary>
        internal List<DataChange> GetValuesToLog()
        {
            lock (_lock)
            {
                List<DataChange> changes = _changes;
                _changes = new List<DataChange>();
                return changes;
            }
        }

        internal object GetValue()
        {
            return Tag.Value;
        }
    }

    /// <summary>
    /// State of the signal log as the info views show it.
    /// </summary>
    public class LogInfo
    {
        /// <summary>The most samples the log keeps (its circular buffer).</summary>
        internal const int MaxSamples = 100000000;

        public DateTime StarTime { get; set; }
        public TimeSpan DatabaseTimeLeft { get; set; }
        public int DatabaseSamples { get; set; }
        public int Samples { get; set; }
        public TimeSpan LogTime { get; set; }
        public DateTime FirstSample { get; set; }
        public bool Running { get; set; }
    }

    public class LoggerEventArgs : EventArgs
    {
        public LoggerEventArgs(LogInfo logInfo)
        {
            LogInfo = logInfo;
        }

        public LogInfo LogInfo { get; private set; }
    }
}
