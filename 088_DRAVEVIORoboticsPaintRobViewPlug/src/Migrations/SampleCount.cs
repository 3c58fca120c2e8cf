/*
 * Adds an integer SampleCounter and a rowversion column RowVersion to dbo.Robots, and Down drops
 * both.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class SampleCount : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Robots", "SampleCounter", c => c.Int(nullable: false));
            // The server sets this value and changes it on each row update, and timestamp: true
            // lets it act as a concurrency token.
            AddColumn("dbo.Robots", "RowVersion", c => c.Binary(nullable: false, fixedLength: true, timestamp: true, storeType: "rowversion"));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Robots", "RowVersion");
            DropColumn("dbo.Robots", "SampleCounter");
        }
    }
}
