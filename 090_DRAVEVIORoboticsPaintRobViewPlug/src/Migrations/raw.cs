/*
 * Adds a RawEntries table for raw port data and a SystemName column to both RFID tables; Down
 * undoes these changes in reverse order.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class raw : DbMigration
    {
        public override void Up()
        {
            CreateTable(
                "dbo.RawEntries",
                c => new
                    {
                        RawEntryId = c.Int(nullable: false, identity: true),
                        Timestamp = c.DateTime(nullable: false),
                        PortDir = c.Byte(nullable: false),
                        SystemName = c.String(),
                        Type = c.String(),
                        Data = c.String(),
                    })
                .PrimaryKey(t => t.RawEntryId);
            
            // The new column is a nullable string, so rows that already exist get null instead of
            // needing a default.
            AddColumn("dbo.RfidEntryLastSeens", "SystemName", c => c.String());
            AddColumn("dbo.RfidEntries", "SystemName", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("dbo.RfidEntries", "SystemName");
            DropColumn("dbo.RfidEntryLastSeens", "SystemName");
            DropTable("dbo.RawEntries");
        }
    }
}
