namespace DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class TriggerEvent : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(TriggerEvent));
        
        string IMigrationMetadata.Id
        {
            get { return "201510011140569_TriggerEvent"; }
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
