/*
 * Maps the signal log tables to Entity Framework entity sets. The connection comes either from a
 * given string or from the global DatabaseSettings entry "SignalLogConnectionString".
 * OnModelCreating sets names, keys and relations. Logs and signals are linked many-to-many through
 * LogSignal. Analog and digital values each must belong to a signal. A signal has at most one
 * metadata row, keyed by its id.
 */
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog
{
    /// <summary>
    /// Database context.
    /// </summary>
    public class SignalLogContext : DbContext
    {
        /// <summary>
        /// Constructor for the database context.
        /// </summary>
        /// <param name="connectionString">Defines the connection to the database to use.</param>
        public SignalLogContext(string connectionString) : base(connectionString)
        {
        }

        /// <summary>
        /// Constructor using the connection the database settings' SignalLogConnectionString names.
        /// </summary>
        public SignalLogContext()
            : base(Settings.GlobalSettings.Current[typeof(DatabaseSettings)]["SignalLogConnectionString"])
        {
           
        }

        public virtual DbSet<AnalogValue> AnalogValue { get; set; }
        public virtual DbSet<DigitalValue> DigitalValue { get; set; }
        public virtual DbSet<Log> Log { get; set; }
        public virtual DbSet<Signal> Signal { get; set; }
        public virtual DbSet<SignalMetaData> SignalMetaData { get; set; }
        public virtual DbSet<TriggerEvent> TriggerEvent { get; set; }
        /// <summary>
        /// With pluralizing removed, each table takes its entity type's name, for example Signal
        /// rather than Signals.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Table, key and column names as the tables' create scripts give them; the entity
            // base's key and the enum view of Signal.Type are no columns.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            modelBuilder.Ignore<System.Data.EntityKey>();
            modelBuilder.Entity<Signal>().Ignore(e => e.SignalType);
            // The composite key allows one sample per signal per timestamp, so a second value with
            // the same pair conflicts.
            modelBuilder.Entity<AnalogValue>().HasKey(e => new { e.SignalId, e.Timestamp });
            modelBuilder.Entity<DigitalValue>().HasKey(e => new { e.SignalId, e.Timestamp });
            // This key is also the foreign key of the one-to-one mapping at the end, so metadata
            // shares its signal's id.
            modelBuilder.Entity<SignalMetaData>().HasKey(e => e.SignalId);
            modelBuilder.Entity<Log>().Property(e => e.Name).HasColumnName("LogName").HasMaxLength(150);
            modelBuilder.Entity<Log>().Property(e => e.Start).HasColumnName("StartTimestamp");
            modelBuilder.Entity<Log>().Property(e => e.End).HasColumnName("EndTimestamp");
            modelBuilder.Entity<Signal>().Property(e => e.Name).HasColumnName("SignalName").HasMaxLength(200).IsRequired();
            modelBuilder.Entity<SignalMetaData>().Property(e => e.MinValue).HasColumnName("Minimum");
            modelBuilder.Entity<SignalMetaData>().Property(e => e.MaxValue).HasColumnName("Maximum");
            modelBuilder.Entity<SignalMetaData>().Property(e => e.Unit).HasMaxLength(50);
            modelBuilder.Entity<SignalMetaData>().Property(e => e.DisplayName).HasColumnName("Address").HasMaxLength(150);

            // The left key column points to the log and the right key column to the signal.
            modelBuilder.Entity<Log>()
                .HasMany(e => e.Signal)
                .WithMany(e => e.Log)
                .Map(m => m.ToTable("LogSignal").MapLeftKey("LogId").MapRightKey("Signalid"));

            // Without cascade, a signal's analog and digital values must be deleted before the
            // signal can be.
            modelBuilder.Entity<Signal>()
                .HasMany(e => e.AnalogValue)
                .WithRequired(e => e.Signal)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Signal>()
                .HasMany(e => e.DigitalValue)
                .WithRequired(e => e.Signal)
                .WillCascadeOnDelete(false);

            // The signal is the principal here, and its metadata is the dependent row.
            modelBuilder.Entity<Signal>()
                .HasOptional(e => e.SignalMetaData)
                .WithRequired(e => e.Signal);
        }
    }
}
