/*
 * Adds a non-nullable integer UpdateCounter to dbo.LcmItemHistories, and Down drops that column
 * along with any counts stored in it.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class updateCount : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.LcmItemHistories", "UpdateCounter", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.LcmItemHistories", "UpdateCounter");
        }
    }
}
