/*
 * Migration adding an integer LogId column to TriggerEvent; Down drops it along with its values.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog.Migrations
{
    using System.Data.Entity.Migrations;
    
    public sealed partial class LogIdToTrigger : DbMigration
    {
        public override void Up()
        {
            // Not nullable: every row must carry a LogId.
            AddColumn("dbo.TriggerEvent", "LogId", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.TriggerEvent", "LogId");
        }
    }
}
