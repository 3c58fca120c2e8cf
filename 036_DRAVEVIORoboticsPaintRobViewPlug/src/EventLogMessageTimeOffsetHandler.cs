using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.SQL;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLog
{
    /// <summary>
    /// Checks the time stamp of a live message against this computer's clock. A live message is
    /// stamped by the controller's or IPS's own clock when it is raised, so a difference of more
    /// than MaxOffset means that clock is off: the operator is told once per source (the Event
    /// view can synchronize the clocks), and again after the clocks have agreed in between. The
    /// time stamp itself is kept, since it identifies the message when the log is read back.
    /// </summary>
    internal class EventLogMessageTimeOffsetHandler
    {
        internal static readonly TimeSpan MaxOffset = TimeSpan.FromMinutes(2);

        private readonly HashSet<string> m_sourcesOffTime = new HashSet<string>();

        /// <summary>
        /// Returns true when the message's time stamp is within MaxOffset of now.
        /// </summary>
        public bool Check(EventLogMessage msg)
        {
            TimeSpan offset = msg.TimeStamp - DateTime.Now;
            bool inTime = offset.Duration() <= MaxOffset;
            lock (m_sourcesOffTime)
            {
                if (inTime)
                {
                    m_sourcesOffTime.Remove(msg.Source ?? "");
                }
                else if (m_sourcesOffTime.Add(msg.Source ?? ""))
                {
                    Logger.Operator.LogWarningMessage("Event logger", "The clock of {0} differs from this computer's clock by {1:0} seconds; its event time stamps are off by as much",
                        msg.Source, offset.TotalSeconds);
                }
            }
            return inTime;
        }
    }
}
