namespace DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class LogIdToTrigger : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(LogIdToTrigger));
        
        string IMigrationMetadata.Id
        {
            get { return "201510131240123_LogIdToTrigger"; }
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
