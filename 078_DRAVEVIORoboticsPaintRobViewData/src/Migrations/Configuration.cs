/*
 * Sets up Entity Framework code-first migrations for the SignalLogContext database.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog.Migrations
{
    using System.Data.Entity;
    using System.Data.Entity.Migrations;

    internal sealed class Configuration : DbMigrationsConfiguration<SignalLogContext>
    {
        public Configuration()
        {
            // Model changes reach the database only through explicit migration classes such as
            // these.
            AutomaticMigrationsEnabled = false;
        }

        protected override void Seed(SignalLogContext context)
        {
        }
    }
}
