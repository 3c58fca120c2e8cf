/*
 * Adds a nullable string column SignalName to dbo.LcmItemMetadatas, which existing rows hold as
 * null, and Down drops the column with its values.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class SignalName : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.LcmItemMetadatas", "SignalName", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("dbo.LcmItemMetadatas", "SignalName");
        }
    }
}
