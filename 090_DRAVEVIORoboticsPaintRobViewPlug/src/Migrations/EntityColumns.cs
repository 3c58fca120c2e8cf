namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class EntityColumns : DbMigration
    {
        /// <summary>
        /// Gives the three tables the columns of the entities: module article, robot serial number
        /// and tag, and the last-seen time, in place of the older columns.
        /// </summary>
        public override void Up()
        {
            AddColumn("dbo.RfidEntryLastSeens", "ModuleArticle", c => c.Byte(nullable: false));
            AddColumn("dbo.RfidEntryLastSeens", "RobotSerialNumber", c => c.String());
            AddColumn("dbo.RfidEntryLastSeens", "RfidTag", c => c.String());
            AddColumn("dbo.RfidEntryLastSeens", "LastSeen", c => c.DateTime());
            AddColumn("dbo.RfidEntries", "ModuleArticle", c => c.Byte(nullable: false));
            AddColumn("dbo.RfidEntries", "RobotSerialNumber", c => c.String());
            AddColumn("dbo.RfidEntries", "RfidTag", c => c.String());
            AddColumn("dbo.RawEntries", "ModuleArticle", c => c.Byte(nullable: false));
            AddColumn("dbo.RawEntries", "RobotSerialNumber", c => c.String());
            AddColumn("dbo.RawEntries", "RfidTag", c => c.String());
            DropColumn("dbo.RfidEntryLastSeens", "RobotOperatingMode");
            DropColumn("dbo.RfidEntryLastSeens", "UID");
            DropColumn("dbo.RfidEntryLastSeens", "RfidMemValue");
            DropColumn("dbo.RfidEntryLastSeens", "BatchStarted");
            DropColumn("dbo.RfidEntries", "RobotOperatingMode");
            DropColumn("dbo.RfidEntries", "UID");
            DropColumn("dbo.RfidEntries", "RfidMemValue");
            DropColumn("dbo.RawEntries", "PortDir");
            DropColumn("dbo.RawEntries", "Type");
            DropColumn("dbo.RawEntries", "Data");
        }
        
        public override void Down()
        {
            AddColumn("dbo.RawEntries", "Data", c => c.String());
            AddColumn("dbo.RawEntries", "Type", c => c.String());
            AddColumn("dbo.RawEntries", "PortDir", c => c.Byte(nullable: false));
            AddColumn("dbo.RfidEntries", "RfidMemValue", c => c.String());
            AddColumn("dbo.RfidEntries", "UID", c => c.String());
            AddColumn("dbo.RfidEntries", "RobotOperatingMode", c => c.Byte(nullable: false));
            AddColumn("dbo.RfidEntryLastSeens", "BatchStarted", c => c.DateTime(nullable: false));
            AddColumn("dbo.RfidEntryLastSeens", "RfidMemValue", c => c.String());
            AddColumn("dbo.RfidEntryLastSeens", "UID", c => c.String());
            AddColumn("dbo.RfidEntryLastSeens", "RobotOperatingMode", c => c.Byte(nullable: false));
            DropColumn("dbo.RawEntries", "RfidTag");
            DropColumn("dbo.RawEntries", "RobotSerialNumber");
            DropColumn("dbo.RawEntries", "ModuleArticle");
            DropColumn("dbo.RfidEntries", "RfidTag");
            DropColumn("dbo.RfidEntries", "RobotSerialNumber");
            DropColumn("dbo.RfidEntries", "ModuleArticle");
            DropColumn("dbo.RfidEntryLastSeens", "LastSeen");
            DropColumn("dbo.RfidEntryLastSeens", "RfidTag");
            DropColumn("dbo.RfidEntryLastSeens", "RobotSerialNumber");
            DropColumn("dbo.RfidEntryLastSeens", "ModuleArticle");
        }
    }
}
