/*
 * Adds a nullable string column IpsName to dbo.Robots, which existing rows hold as null, and Down
 * removes it with its values.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class robotName : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Robots", "IpsName", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("dbo.Robots", "IpsName");
        }
    }
}
