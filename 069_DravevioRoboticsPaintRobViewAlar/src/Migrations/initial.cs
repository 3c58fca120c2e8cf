/*
 * Creates the two base tables, AlarmDescriptions and AlarmEvents, each keyed by an identity
 * integer; the later migrations add columns on top of these.
 */
namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class initial : DbMigration
    {
        public override void Up()
        {
            CreateTable(
                "dbo.AlarmDescriptions",
                c => new
                    {
                        AlarmDescriptionId = c.Int(nullable: false, identity: true),
                        InstanceId = c.Int(nullable: false),
                        SignalString = c.String(),
                        EventText = c.String(),
                        OriginText = c.String(),
                        Class = c.String(),
                        Type = c.String(),
                    })
                .PrimaryKey(t => t.AlarmDescriptionId);
            
            // AlarmDescriptionId here is a plain non-nullable int: no foreign key to
            // AlarmDescriptions is declared, so the database does not check that it refers to an
            // existing description.
            CreateTable(
                "dbo.AlarmEvents",
                c => new
                    {
                        AlarmEventId = c.Int(nullable: false, identity: true),
                        AlarmInstanceId = c.Int(nullable: false),
                        Date = c.DateTime(nullable: false),
                        AlarmDescriptionId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.AlarmEventId);
            
        }
        
        public override void Down()
        {
            // Down drops the tables in reverse order of creation, leaving the database without
            // either table.
            DropTable("dbo.AlarmEvents");
            DropTable("dbo.AlarmDescriptions");
        }
    }
}
