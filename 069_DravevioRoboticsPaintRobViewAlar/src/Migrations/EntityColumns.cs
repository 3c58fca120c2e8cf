namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class EntityColumns : DbMigration
    {
        /// <summary>
        /// Gives the tables the columns of the entities: a description's severity, title, source,
        /// description and name, an event's time stamp and state, in place of the older columns.
        /// </summary>
        public override void Up()
        {
            AddColumn("dbo.AlarmDescriptions", "Severity", c => c.Int(nullable: false));
            AddColumn("dbo.AlarmDescriptions", "Title", c => c.String());
            AddColumn("dbo.AlarmDescriptions", "Source", c => c.String());
            AddColumn("dbo.AlarmDescriptions", "Description", c => c.String());
            AddColumn("dbo.AlarmDescriptions", "Name", c => c.String());
            AddColumn("dbo.AlarmEvents", "TimeStamp", c => c.DateTime(nullable: false));
            AddColumn("dbo.AlarmEvents", "AlarmStateId", c => c.Int(nullable: false));
            DropColumn("dbo.AlarmDescriptions", "InstanceId");
            DropColumn("dbo.AlarmDescriptions", "SignalString");
            DropColumn("dbo.AlarmDescriptions", "EventText");
            DropColumn("dbo.AlarmDescriptions", "OriginText");
            DropColumn("dbo.AlarmDescriptions", "Class");
            DropColumn("dbo.AlarmDescriptions", "Type");
            DropColumn("dbo.AlarmEvents", "AlarmInstanceId");
            DropColumn("dbo.AlarmEvents", "Date");
        }
        
        public override void Down()
        {
            AddColumn("dbo.AlarmEvents", "Date", c => c.DateTime(nullable: false));
            AddColumn("dbo.AlarmEvents", "AlarmInstanceId", c => c.Int(nullable: false));
            AddColumn("dbo.AlarmDescriptions", "Type", c => c.String());
            AddColumn("dbo.AlarmDescriptions", "Class", c => c.String());
            AddColumn("dbo.AlarmDescriptions", "OriginText", c => c.String());
            AddColumn("dbo.AlarmDescriptions", "EventText", c => c.String());
            AddColumn("dbo.AlarmDescriptions", "SignalString", c => c.String());
            AddColumn("dbo.AlarmDescriptions", "InstanceId", c => c.Int(nullable: false));
            DropColumn("dbo.AlarmEvents", "AlarmStateId");
            DropColumn("dbo.AlarmEvents", "TimeStamp");
            DropColumn("dbo.AlarmDescriptions", "Name");
            DropColumn("dbo.AlarmDescriptions", "Description");
            DropColumn("dbo.AlarmDescriptions", "Source");
            DropColumn("dbo.AlarmDescriptions", "Title");
            DropColumn("dbo.AlarmDescriptions", "Severity");
        }
    }
}
