/*
 * Adds SignalName and Value columns to AlarmDescriptions; Down removes them in reverse order.
 */
namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class SignalNameToDescription : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.AlarmDescriptions", "SignalName", c => c.String());
            // Non-nullable, unlike SignalName, so every row must hold a true or false value.
            AddColumn("dbo.AlarmDescriptions", "Value", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.AlarmDescriptions", "Value");
            DropColumn("dbo.AlarmDescriptions", "SignalName");
        }
    }
}
