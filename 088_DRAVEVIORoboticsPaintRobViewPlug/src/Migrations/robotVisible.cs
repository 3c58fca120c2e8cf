/*
 * Adds a non-nullable Visible flag to dbo.Robots, and Down drops it.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class robotVisible : DbMigration
    {
        public override void Up()
        {
            // The default of true is written into every row already in dbo.Robots when the column
            // is added.
            AddColumn("dbo.Robots", "Visible", c => c.Boolean(nullable: false, defaultValue: true));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Robots", "Visible");
        }
    }
}
