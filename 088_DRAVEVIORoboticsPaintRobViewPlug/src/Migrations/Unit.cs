/*
 * Adds a nullable string column Unit to dbo.LcmItemMetadatas, so existing rows start with null,
 * and Down drops the column and its data.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Unit : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.LcmItemMetadatas", "Unit", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("dbo.LcmItemMetadatas", "Unit");
        }
    }
}
