/*
 * Replaces the dbo.LcmItemHistories columns PowerOnTime, CountSincePowerOn and TotalCount with
 * StartupTime, ValueSinceStartupTime and Value, keeping each column's type.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class RenameOfHistory : DbMigration
    {
        public override void Up()
        {
            // The new columns are added and filled from the old ones before the old ones are
            // dropped, so old history values are kept on upgrade.
            AddColumn("dbo.LcmItemHistories", "StartupTime", c => c.DateTime());
            AddColumn("dbo.LcmItemHistories", "ValueSinceStartupTime", c => c.Double(nullable: false));
            AddColumn("dbo.LcmItemHistories", "Value", c => c.Double(nullable: false));
            // This statement must come after all three AddColumn calls and before any DropColumn,
            // because it reads the old columns and writes the new ones. It has no WHERE clause, so
            // it runs over every row. Values are matched by position, so the nullable PowerOnTime
            // goes to the nullable StartupTime.
            Sql("UPDATE dbo.LcmItemHistories SET [StartupTime] = [PowerOnTime], [ValueSinceStartupTime] = [CountSincePowerOn], [Value] = [TotalCount]");
            DropColumn("dbo.LcmItemHistories", "PowerOnTime");
            DropColumn("dbo.LcmItemHistories", "CountSincePowerOn");
            DropColumn("dbo.LcmItemHistories", "TotalCount");
        }
        
        /// <summary>
        /// Down adds the old columns back before it drops the new ones, which reverses the order
        /// used in Up.
        /// </summary>
        public override void Down()
        {
            AddColumn("dbo.LcmItemHistories", "TotalCount", c => c.Double(nullable: false));
            AddColumn("dbo.LcmItemHistories", "CountSincePowerOn", c => c.Double(nullable: false));
            AddColumn("dbo.LcmItemHistories", "PowerOnTime", c => c.DateTime());
            DropColumn("dbo.LcmItemHistories", "Value");
            DropColumn("dbo.LcmItemHistories", "ValueSinceStartupTime");
            DropColumn("dbo.LcmItemHistories", "StartupTime");
        }
    }
}
