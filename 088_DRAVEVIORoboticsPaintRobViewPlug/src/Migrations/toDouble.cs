namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class toDouble : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(toDouble));
        
        string IMigrationMetadata.Id
        {
            get { return "201809032054223_toDouble"; }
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
            AlterColumn("dbo.LcmItemHistories", "TotalCount", c => c.Double(nullable: false));
        }
        
        public override void Down()
        {
            AlterColumn("dbo.LcmItemHistories", "TotalCount", c => c.Int(nullable: false));
        }
    }
}
