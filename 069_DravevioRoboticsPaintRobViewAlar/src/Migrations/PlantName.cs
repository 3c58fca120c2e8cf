/*
 * Adds a nullable PlantStructureName text column to AlarmDescriptions, and removes it again on
 * downgrade.
 */
namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class PlantName : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.AlarmDescriptions", "PlantStructureName", c => c.String());
        }
        
        public override void Down()
        {
            // Dropping the column discards any stored plant names.
            DropColumn("dbo.AlarmDescriptions", "PlantStructureName");
        }
    }
}
