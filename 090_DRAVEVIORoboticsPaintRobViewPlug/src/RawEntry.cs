/*
 * Database row for one raw RFID reading; the copy constructor takes every field of an RfidEntry
 * except its key, leaving RawEntryId for the store to assign.
 */
using System;
using System.Data.Entity;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid
{
    public class RawEntry
    {
        public RawEntry() { }
        public RawEntry(RfidEntry entry)
        {
            ModuleArticle = entry.ModuleArticle;
            Timestamp = entry.Timestamp;
            RobotSerialNumber = entry.RobotSerialNumber;
            RfidTag = entry.RfidTag;
            SystemName = entry.SystemName;
        }
        public int RawEntryId { get; set; }
        public DateTime Timestamp { get; set; }
        public byte ModuleArticle { get; set; }
        public string RobotSerialNumber { get; set; }
        public string SystemName { get; set; }
        public string RfidTag { get; set; }
        public ModuleArticle GetModuleArticle()
        {
            // Enum.ToObject does not check the value, so a byte with no named member yields an
            // unnamed ModuleArticle.
            return (ModuleArticle)Enum.ToObject(typeof(ModuleArticle), this.ModuleArticle);
        }
    }
}
