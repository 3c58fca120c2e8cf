using System;
using System.Data.Entity;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid
{
    public class RfidContext : DbContext
    {
        /// <summary>
        /// The user setting takes precedence; a blank value falls back to the local SQL Express
        /// instance.
        /// </summary>
        public static RfidContext GetContext()
        {
            string connString = API.Config.GetUserDataSetting("RfidConnectionString");
            if (string.IsNullOrWhiteSpace(connString))
            {
                connString = @"Server=.\SQLEXPRESS;Database=Rfid.RfidContext;Integrated Security=True;";
            }
            return new RfidContext(connString);
        }
        private RfidContext(string connString)
            : base(connString)
        {

        }

        /// <summary>
        /// Parameterless constructor naming the connection by name, for tools that create the
        /// context themselves.
        /// </summary>
        private RfidContext() : base("Rfid.RfidContext") { }
        public DbSet<RfidEntry> RfId { get; set; }
        public DbSet<RawEntry> RawData { get; set; }
        public DbSet<RfidEntryLastSeen> LastRfIdEntry { get; set; }
    }
    /// <summary>
    /// One stored RFID reading; ModuleArticle holds the raw byte code.
    /// </summary>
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
            return (ModuleArticle)Enum.ToObject(typeof(ModuleArticle), this.ModuleArticle);
        }
    }
}
