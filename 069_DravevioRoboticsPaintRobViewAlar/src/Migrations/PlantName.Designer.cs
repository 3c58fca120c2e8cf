namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class PlantName : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(PlantName));

        string IMigrationMetadata.Id
        {
            get { return "201611121525554_PlantName"; }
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
