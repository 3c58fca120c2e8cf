/*
 * Creates the two RFID reading tables, both keyed by an identity integer, and Down drops them
 * again.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class initial : DbMigration
    {
        public override void Up()
        {
            // RfidEntryLastSeens holds the same columns as RfidEntries plus a non-null
            // BatchStarted time.
            CreateTable(
                "dbo.RfidEntryLastSeens",
                c => new
                    {
                        RfidEntryLastSeenId = c.Int(nullable: false, identity: true),
                        Timestamp = c.DateTime(nullable: false),
                        RobotOperatingMode = c.Byte(nullable: false),
                        UID = c.String(),
                        RfidMemValue = c.String(),
                        BatchStarted = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.RfidEntryLastSeenId);
            
            CreateTable(
                "dbo.RfidEntries",
                c => new
                    {
                        RfidEntryId = c.Int(nullable: false, identity: true),
                        Timestamp = c.DateTime(nullable: false),
                        RobotOperatingMode = c.Byte(nullable: false),
                        UID = c.String(),
                        RfidMemValue = c.String(),
                    })
                .PrimaryKey(t => t.RfidEntryId);
            
        }
        
        /// <summary>
        /// The tables are dropped in the reverse of their creation order, which undoes Up step by
        /// step.
        /// </summary>
        public override void Down()
        {
            DropTable("dbo.RfidEntries");
            DropTable("dbo.RfidEntryLastSeens");
        }
    }
}
