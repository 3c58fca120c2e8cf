/*
 * Migration that creates the TriggerEvent table of timestamped text events, and drops it on
 * rollback.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class TriggerEvent : DbMigration
    {
        public override void Up()
        {
            // TriggerEventId is a database-generated identity key; MillisecondsSinceStart is a
            // 64-bit long, and the text column allows null.
            CreateTable(
                "dbo.TriggerEvent",
                c => new
                    {
                        TriggerEventId = c.Int(nullable: false, identity: true),
                        MillisecondsSinceStart = c.Long(nullable: false),
                        TriggerEventText = c.String(),
                    })
                .PrimaryKey(t => t.TriggerEventId);
            
        }
        
        public override void Down()
        {
            DropTable("dbo.TriggerEvent");
        }
    }
}
