/*
 * Holds one controller event log entry. Equals and GetHashCode use SeqNo alone, so two entries
 * with the same sequence number count as equal, for example in a HashSet, whatever their other
 * fields.
 */
using System;

namespace RobotStudio.Services.RobApi
{
    public class RobEventLogMessage
    {
        public uint SeqNo { get; internal set; }
        public int Domain { get; set; }
        public int Number { get; set; }
        public DateTime TimeStamp { get; internal set; }
        public string[] Arguments { get; internal set; }
        public RobEventLogMessageType Type { get; internal set; }

        /// <summary>
        /// Identity is the sequence number alone; null or a non-message gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is RobEventLogMessage m && m.SeqNo == SeqNo;
        }

        public override int GetHashCode()
        {
            return SeqNo.GetHashCode();
        }
    }
}
