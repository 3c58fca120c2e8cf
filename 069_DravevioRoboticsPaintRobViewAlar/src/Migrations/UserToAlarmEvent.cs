/*
 * Adds a nullable User text column to AlarmEvents and drops it on downgrade.
 */
namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class UserToAlarmEvent : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.AlarmEvents", "User", c => c.String());
        }
        
        public override void Down()
        {
            // Stored user names are lost when this runs.
            DropColumn("dbo.AlarmEvents", "User");
        }
    }
}
