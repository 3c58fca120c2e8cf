using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;

namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Data
{   
	/// <summary>
	/// Holds the connection to the database
	/// </summary>
	public class AlarmContext : DbContext
	{
        /// <summary>
        /// Get the context
        /// </summary>
        public static AlarmContext GetContext()
        {
            // A new context is returned on every call, so the caller owns it and must dispose it.
            return new AlarmContext(GetConnectionString());
        }

        private static string GetConnectionString()
        {
            // A user setting lets each installation point at its own database.
            string connectionString = API.Config.GetUserDataSetting("AlarmConnectionString");
            // Whitespace counts as unset, not only null or empty.
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                // Fallback is a local SQL Server Express instance with Windows authentication,
                // creating or opening the AlarmHistory database.
                connectionString = @"Server=.\SQLEXPRESS;Database=AlarmHistory;Integrated Security=True;";
            }
            return connectionString;
        }

        /// <summary>
        /// Constructs the context on the connection <see cref="GetContext"/> uses, for the
        /// migrator, which creates the context itself (through a public parameterless constructor).
        /// </summary>
        public AlarmContext() : base(GetConnectionString()) { }

        /// <summary>
        /// Constructs a new <see cref="AlarmContext"/> object.
        /// </summary>
        public AlarmContext(string connString) : base(connString) { }

		/// <summary>
		/// Gets or sets the AlarmDescriptions object.
		/// </summary>
		public DbSet<AlarmDescription> AlarmDescription { get; set; }

		/// <summary>
		/// Gets or sets the AlarmEvents object.
		/// </summary>
		public DbSet<AlarmEvent> AlarmEvents { get; set; }
    }

	/// <summary>
	/// NotMapped class alarm description.
	/// </summary>
	[NotMapped]
	internal class AlarmDescriptionConfigurationError : AlarmDescription
	{

	}
}
