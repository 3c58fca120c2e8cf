/*
 * Adds a non-nullable boolean column Deleted to dbo.LcmItemMetadatas, and Down drops it along with
 * any flags set after the upgrade.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class deleted : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.LcmItemMetadatas", "Deleted", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.LcmItemMetadatas", "Deleted");
        }
    }
}
