/*
 * Holds, for one robot, system and module article, the tag stored most recently. Timestamp is when
 * that tag was first recorded, and LastSeen is the latest reading of the same tag.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid
{
    public class RfidEntryLastSeen
    {
        public RfidEntryLastSeen()    {  }

        public RfidEntryLastSeen(RfidEntry entry)
        {
            ModuleArticle = entry.ModuleArticle;
            RfidTag = entry.RfidTag;
            RobotSerialNumber = entry.RobotSerialNumber;
            Timestamp = entry.Timestamp;
            SystemName = entry.SystemName;
        }

        public DateTime Timestamp { get; set; }
        public byte ModuleArticle { get; set; }
        public string RobotSerialNumber { get; set; }
        public string SystemName { get; set; }
        public string RfidTag { get; set; }
        public int RfidEntryLastSeenId { get; set; }
        /// <summary>
        /// Stays null until UpdateLastEntry sees the same tag again. After that it only moves
        /// forward in time.
        /// </summary>
        public DateTime? LastSeen { get; set; }
    }
}
