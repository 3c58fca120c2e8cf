/*
 * Adds a nullable string column NodeName to dbo.LcmItemMetadatas on upgrade, and removes it with
 * its stored values on downgrade.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class NodeNAme : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.LcmItemMetadatas", "NodeName", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("dbo.LcmItemMetadatas", "NodeName");
        }
    }
}
