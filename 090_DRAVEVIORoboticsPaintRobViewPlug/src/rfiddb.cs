/*
 * Entity Framework context for the RFID readings, raw readings and last-seen records, connected
 * through a user data setting with a local SQL Express default.
 */
using System;
using System.Data.Entity;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid
{
    public class RfidContext : DbContext
    {
        public static RfidContext GetContext()
        {
            // Each call opens a new context; callers own it and dispose it, as every caller here
            // does with using.
            return new RfidContext(GetConnectionString());
        }

        private static string GetConnectionString()
        {
            string connString = API.Config.GetUserDataSetting("RfidConnectionString");
            // A missing, empty or whitespace setting falls back to the built-in default.
            if (string.IsNullOrWhiteSpace(connString))
            {
                connString = @"Server=.\SQLEXPRESS;Database=Rfid.RfidContext;Integrated Security=True;";
            }
            return connString;
        }
        private RfidContext(string connString)
            : base(connString)
        {

        }

        /// <summary>
        /// Constructs the context on the connection <see cref="GetContext"/> uses, for the
        /// migrator, which creates the context itself (through a public parameterless constructor).
        /// </summary>
        public RfidContext() : base(GetConnectionString()) { }
        /// <summary>
        /// Table of individual RFID readings, queried for tracking and usage.
        /// </summary>
        public DbSet<RfidEntry> RfId { get; set; }
        public DbSet<RawEntry> RawData { get; set; }
        public DbSet<RfidEntryLastSeen> LastRfIdEntry { get; set; }
    }
    public class RfidEntry
    {
        public int RfidEntryId { get; set; }
        public DateTime Timestamp { get; set; }
        public byte ModuleArticle { get; set; }
        public string RobotSerialNumber { get; set; }
        public string SystemName { get; set; }
        public string RfidTag { get; set; }
        public ModuleArticle GetModuleArticle()
        {
            // Enum.ToObject does not validate, so a byte without a named member gives an unnamed
            // value.
            return (ModuleArticle)Enum.ToObject(typeof(ModuleArticle), this.ModuleArticle);
        }
    }
}
