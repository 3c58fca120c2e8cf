/*
 * Adds two non-nullable double columns, PrevTotalRunTime and TotalRunTime, to
 * dbo.LcmItemHistories.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class RunTime : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.LcmItemHistories", "PrevTotalRunTime", c => c.Double(nullable: false));
            AddColumn("dbo.LcmItemHistories", "TotalRunTime", c => c.Double(nullable: false));
        }
        
        /// <summary>
        /// Down drops the columns in the reverse order that Up added them, which returns the table
        /// to its shape before this step.
        /// </summary>
        public override void Down()
        {
            DropColumn("dbo.LcmItemHistories", "TotalRunTime");
            DropColumn("dbo.LcmItemHistories", "PrevTotalRunTime");
        }
    }
}
