namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class initial : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(initial));
        
        string IMigrationMetadata.Id
        {
            get { return "201809032004204_initial"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            CreateTable(
                "dbo.LcmItemHistories",
                c => new
                    {
                        LcmItemHistoryId = c.Int(nullable: false, identity: true),
                        LcmItemMetadataId = c.Int(nullable: false),
                        Date = c.DateTime(),
                        AverageDuration = c.Double(nullable: false),
                        TotalCount = c.Int(nullable: false),
                        Created = c.DateTime(nullable: false),
                        Updated = c.DateTime(nullable: false),
                        CreatedBy = c.String(),
                        UpdatedBy = c.String(),
                        Deleted = c.DateTime(),
                    })
                .PrimaryKey(t => t.LcmItemHistoryId)
                .ForeignKey("dbo.LcmItemMetadatas", t => t.LcmItemMetadataId, cascadeDelete: true)
                .Index(t => t.LcmItemMetadataId);
            
            CreateTable(
                "dbo.LcmItemMetadatas",
                c => new
                    {
                        LcmItemMetadataId = c.Int(nullable: false, identity: true),
                        Title = c.String(),
                        Description = c.String(),
                        TotalCount = c.Int(nullable: false),
                        RobotId = c.Int(nullable: false),
                        Counter1Type = c.String(),
                        Counter2Type = c.String(),
                        AverageDuration = c.Double(nullable: false),
                    })
                .PrimaryKey(t => t.LcmItemMetadataId)
                .ForeignKey("dbo.Robots", t => t.RobotId, cascadeDelete: true)
                .Index(t => t.RobotId);
            
            CreateTable(
                "dbo.Robots",
                c => new
                    {
                        RobotId = c.Int(nullable: false, identity: true),
                        Name = c.String(),
                    })
                .PrimaryKey(t => t.RobotId);
            
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.LcmItemMetadatas", "RobotId", "dbo.Robots");
            DropForeignKey("dbo.LcmItemHistories", "LcmItemMetadataId", "dbo.LcmItemMetadatas");
            DropIndex("dbo.LcmItemMetadatas", new[] { "RobotId" });
            DropIndex("dbo.LcmItemHistories", new[] { "LcmItemMetadataId" });
            DropTable("dbo.Robots");
            DropTable("dbo.LcmItemMetadatas");
            DropTable("dbo.LcmItemHistories");
        }
    }
}
