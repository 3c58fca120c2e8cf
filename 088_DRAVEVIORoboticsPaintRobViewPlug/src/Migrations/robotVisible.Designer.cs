namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class robotVisible : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(robotVisible));
        
        string IMigrationMetadata.Id
        {
            get { return "202009301346456_robotVisible"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
