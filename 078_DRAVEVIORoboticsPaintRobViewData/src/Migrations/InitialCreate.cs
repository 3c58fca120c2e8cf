/*
 * Defines the first schema of a signal log database as an Entity Framework code-first migration.
 * Up builds a Signal table, analog and digital sample tables keyed by signal and timestamp, a
 * per-signal metadata table, and Log records linked to signals through a join table. Down undoes
 * all of it, removing constraints and indexes before the tables they belong to.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class InitialCreate : DbMigration
    {
        public override void Up()
        {
            // The composite key SignalId plus Timestamp allows one analog sample per signal per
            // timestamp, so a second row with the same pair is rejected.
            CreateTable(
                "dbo.AnalogValue",
                c => new
                    {
                        SignalId = c.Int(nullable: false),
                        Timestamp = c.Long(nullable: false),
                        Value = c.Double(nullable: false),
                    })
                .PrimaryKey(t => new { t.SignalId, t.Timestamp })
                .ForeignKey("dbo.Signal", t => t.SignalId)
                .Index(t => t.SignalId);
            
            // SignalId is generated by the database, so inserts supply only the name and Type.
            CreateTable(
                "dbo.Signal",
                c => new
                    {
                        SignalId = c.Int(nullable: false, identity: true),
                        SignalName = c.String(nullable: false, maxLength: 200),
                        Type = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.SignalId);
            
            // Digital samples mirror the analog table but store a boolean, with the same
            // one-row-per-signal-and-timestamp rule.
            CreateTable(
                "dbo.DigitalValue",
                c => new
                    {
                        SignalId = c.Int(nullable: false),
                        Timestamp = c.Long(nullable: false),
                        Value = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => new { t.SignalId, t.Timestamp })
                .ForeignKey("dbo.Signal", t => t.SignalId)
                .Index(t => t.SignalId);
            
            // EndTimestamp is nullable, so a log row can exist with only a start time.
            CreateTable(
                "dbo.Log",
                c => new
                    {
                        LogId = c.Int(nullable: false, identity: true),
                        LogName = c.String(maxLength: 150),
                        StartTimestamp = c.Long(nullable: false),
                        EndTimestamp = c.Long(),
                    })
                .PrimaryKey(t => t.LogId);
            
            // SignalId is both the primary key and the foreign key, so each signal has at most one
            // metadata row.
            CreateTable(
                "dbo.SignalMetaData",
                c => new
                    {
                        SignalId = c.Int(nullable: false),
                        Minimum = c.Double(),
                        Maximum = c.Double(),
                        Unit = c.String(maxLength: 50),
                        Address = c.String(maxLength: 150),
                    })
                .PrimaryKey(t => t.SignalId)
                .ForeignKey("dbo.Signal", t => t.SignalId)
                .Index(t => t.SignalId);
            
            // Join table for the many-to-many link between logs and signals; cascade delete
            // removes link rows when either side is deleted, unlike the sample and metadata
            // foreign keys.
            CreateTable(
                "dbo.LogSignal",
                c => new
                    {
                        LogId = c.Int(nullable: false),
                        Signalid = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.LogId, t.Signalid })
                .ForeignKey("dbo.Log", t => t.LogId, cascadeDelete: true)
                .ForeignKey("dbo.Signal", t => t.Signalid, cascadeDelete: true)
                .Index(t => t.LogId)
                .Index(t => t.Signalid);
        }
        
        public override void Down()
        {
            // Foreign keys are dropped first because a table still referenced by a constraint
            // cannot be dropped.
            DropForeignKey("dbo.SignalMetaData", "SignalId", "dbo.Signal");
            DropForeignKey("dbo.LogSignal", "Signalid", "dbo.Signal");
            DropForeignKey("dbo.LogSignal", "LogId", "dbo.Log");
            DropForeignKey("dbo.DigitalValue", "SignalId", "dbo.Signal");
            DropForeignKey("dbo.AnalogValue", "SignalId", "dbo.Signal");
            DropIndex("dbo.LogSignal", new[] { "Signalid" });
            DropIndex("dbo.LogSignal", new[] { "LogId" });
            DropIndex("dbo.SignalMetaData", new[] { "SignalId" });
            DropIndex("dbo.DigitalValue", new[] { "SignalId" });
            DropIndex("dbo.AnalogValue", new[] { "SignalId" });
            DropTable("dbo.LogSignal");
            DropTable("dbo.SignalMetaData");
            DropTable("dbo.Log");
            DropTable("dbo.DigitalValue");
            DropTable("dbo.Signal");
            DropTable("dbo.AnalogValue");
        }
    }
}
