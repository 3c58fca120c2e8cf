/*
 * Sets up Entity Framework migrations for AlarmContext, with no seed data.
 */
namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Migrations
{
    using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Data;

    using System.Data.Entity;
    using System.Data.Entity.Migrations;

    internal sealed class Configuration : DbMigrationsConfiguration<Data.AlarmContext>
    {
        public Configuration()
        {
            // Schema changes reach the database only through the explicit migration classes.
            AutomaticMigrationsEnabled = false;
        }

        protected override void Seed(AlarmContext context)
        {
        }
    }
}
