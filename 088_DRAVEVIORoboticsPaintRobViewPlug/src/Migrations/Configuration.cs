/*
 * Entity Framework migrations setup for LcmDataContext: automatic migrations are off, and Seed
 * adds no data.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Migrations
{
    using System.Data.Entity.Migrations;

    internal sealed class Configuration : DbMigrationsConfiguration<Data.LcmDataContext>
    {
        public Configuration()
        {
            AutomaticMigrationsEnabled = false;
        }

        protected override void Seed(Data.LcmDataContext context)
        {
        }
    }
}
