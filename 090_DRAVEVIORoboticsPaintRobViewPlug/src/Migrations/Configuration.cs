/*
 * Configures Entity Framework migrations for the RfidContext; the Seed method adds no data after
 * an update.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid.Migrations
{
    using System.Data.Entity;
    using System.Data.Entity.Migrations;

    internal sealed class Configuration : DbMigrationsConfiguration<DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid.RfidContext>
    {
        public Configuration()
        {
        }

        protected override void Seed(DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid.RfidContext context)
        {
        }
    }
}
