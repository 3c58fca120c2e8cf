/*
 * Entity Framework context over the CustomError and EventLogMessage tables, opened with either a
 * supplied connection string or the EventLogContext connection string from application
 * configuration.
 */
using System.Data.Entity;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Entities
{
    public class EventLogContext : DbContext
    {
        public EventLogContext(string connectionString)
            : base(connectionString)
        {
        }

        public EventLogContext()
            : base("name=EventLogContext")
        {
        }

        public virtual DbSet<CustomError> CustomError { get; set; }
        public virtual DbSet<EventLogMessage> EventLogMessage { get; set; }

        /// <summary>
        /// Left empty, so default conventions alone map both entity sets.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
        }
    }
}
