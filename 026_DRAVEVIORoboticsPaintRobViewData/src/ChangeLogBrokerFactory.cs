/*
 * Sets up the change log table in the RobView database once per process and hands out brokers that
 * read and write it. The static constructor runs SetupDatabase before the first use of the class
 * and records any fatal problem in a shared flag. GetBroker checks that flag and returns null
 * instead of a broker once setup has failed. ChangeLogTableChecker reads the table name, its
 * create script and two index definitions from plugin settings. After the table check it adds the
 * oldValue, newValue and reason columns when an existing table lacks them.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.Database.ChangeLog.SQL;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.ChangeLog
{
	/// <summary>
	/// Broker Factory for a Change Log. It gives a broker that handles operation on a change log in a database.
	/// </summary>
	public class ChangeLogBrokerFactory
	{
		/// <summary>
		/// Set only by SetupDatabase and never cleared, so after one failed setup every GetBroker
		/// call returns null for the life of the process.
		/// </summary>
		private static bool m_error;

		/// <summary>
		/// Runs SetupDatabase once, before the first access to the class. Exceptions are logged
		/// rather than rethrown, so a throw does not leave the type unusable; only explicit
		/// failures set m_error.
		/// </summary>
		static ChangeLogBrokerFactory()
		{
			try
			{
				SetupDatabase();
			}
			catch (Exception ex)
			{
				Internal.LogException(ex);
			}
		}

		/// <summary>
		/// Gets if a critical error occured in setup
		/// </summary>
		public static bool Error
		{
			get { return m_error; }
		}

		/// <summary>
		/// Gets the change log broker.
		/// </summary>
		/// <returns>A new change log broker, or null when setup failed (Error)</returns>
		public static IChangeLogBroker GetBroker()
		{
			// Setup already failed, so no broker is built and the caller must handle null.
			if (m_error)
			{
				return null;
			}
			try
			{
				return new ChangeLogBroker();
			}
			catch (Exception e)
			{
				// Building a broker builds a ChangeLogTable, which requests a database connection,
				// so this can throw. The failure is logged at debug level and reported as null.
				Internal.LogExceptionAsDebug(e);
				return null;
			}
		}

		/// <summary>
		/// Checks that there is a setup of the change log
		/// </summary>
		public static void SetupDatabase()
		{
			// If the database broker itself reports an error, the table is neither checked nor
			// created.
			if(DatabaseBrokerFactory.Current.RobView.GetBrokerStatus() == DatabaseBrokerStatus.Error)
			{
				m_error = true;
				return;
			}
			TableStatus status = TableStatus.Missing;
			try
			{
				// Asks the database broker to check the table through ChangeLogTableChecker.
				// Judging by its overrides, the checker supplies the name, the create script and
				// the indexes, and AfterCheck runs after the check.
				status = DatabaseBrokerFactory.Current.RobView.CheckForTable(new ChangeLogTableChecker());
				if (status == TableStatus.Missing)
				{
					try
					{
						// A fresh checker instance is used for creation. A failed create is a
						// fatal setup error.
						DatabaseBrokerFactory.Current.RobView.CreateTable(new ChangeLogTableChecker());		
					}
					catch (Exception ex)
					{
						Internal.LogException(ex);
						m_error = true;
					}
				}
			}
			catch (Exception ex)
			{
				Internal.LogException(ex);
				// A failing check is not fatal on its own; the test below decides.
				status = TableStatus.Error;
			}

			// An Error status becomes fatal only when a new broker also cannot read table
			// statistics, because GetStatus returns null when sp_spaceused fails or returns no
			// row.
			if (status == TableStatus.Error && new ChangeLogBroker().GetStatus()==null)
			{
				m_error = true;
			}
		}
	}

	/// <summary>
	/// Describes the change log table to the database broker's table check, taking every name and
	/// script from plugin settings stored under this type.
	/// </summary>
	internal class ChangeLogTableChecker : TableCheckerHelper
	{
		private readonly Settings.PluginSettings m_pluginSetting;
		private readonly System.Collections.Generic.IList<ITableIndexChecker>  m_indexes = new System.Collections.Generic.List<ITableIndexChecker>();

		internal ChangeLogTableChecker()
		{
			m_pluginSetting = Settings.GlobalSettings.Current[typeof(ChangeLogTableChecker)];
			// The six expected keys are the four used by the index checkers below plus TableName
			// and CreateScriptChangeLog. A shorter file is only logged, and a missing key fails
			// later when it is looked up.
			if (m_pluginSetting.Count != 6)
				Internal.LogMessage(Severity.Error, "Database.ChangeLog", "Could not load settings from file, check file exist");
			m_indexes.Add(new TableIndexChecker(m_pluginSetting["TimeStampIndexName"],m_pluginSetting["TimeStampIndexCreateScript"]));
			m_indexes.Add(new TableIndexChecker(m_pluginSetting["PrimaryName"],m_pluginSetting["PrimaryCreateScript"]));
		}

		public override string TableName
		{
			get { return m_pluginSetting["TableName"]; }
		}

		public override string TableCreateScript
		{
			get { return m_pluginSetting["CreateScriptChangeLog"]; }
		}

		public override System.Collections.Generic.IList<ITableIndexChecker> TableIndexes
		{
			get { return m_indexes; }
		}

		/// <summary>
		/// Upgrades an existing table in place with SMO. Each missing column is added as a nullable
		/// NText column. Alter is sent once, and only if at least one column was added.
		/// </summary>
		public override void AfterCheck(Microsoft.SqlServer.Management.Smo.Database database)
		{
			try
			{
				string name = m_pluginSetting["TableName"];
				Microsoft.SqlServer.Management.Smo.Table table = database.Tables[name];
				if (table == null)
				{
					Internal.LogMessage(Severity.Error, "Changelog table", "Could not find the Changelog table to update with new columns");
					return;
				}
				Internal.LogDebugMessage("Changelog table", "Found ChangeLog table, will try and updated with new columns");

				// Tracks whether any column was staged, so that Alter is skipped when the table is
				// already up to date.
				bool alter = false;
				if (!table.Columns.Contains("oldValue"))
				{
					CreateColumn(table, "oldValue");
					alter = true;
				}
				if (!table.Columns.Contains("newValue"))
				{
					CreateColumn(table, "newValue");
					alter = true;
				}
				if (!table.Columns.Contains("reason"))
				{
					CreateColumn(table, "reason");
					alter = true;
				}
				if (alter)
				{
					table.Alter();
				}
			}
			catch(Exception ex)
			{
				// Errors here are reported to the operator as a warning and logged in full; setup
				// is not marked as failed.
				Operator.LogWarningMessage(true, "Change log database", "Some problem occured while trying to update change log database table, see internal log for more details");
				Internal.LogException(ex);
			}
		}


		/// <summary>
		/// Nullable is required because existing rows have no value for the new column.
		/// </summary>
		private static void CreateColumn(Microsoft.SqlServer.Management.Smo.Table table, string columnName)
		{
			var changeLog = new Microsoft.SqlServer.Management.Smo.Column(table, columnName);
			changeLog.DataType = Microsoft.SqlServer.Management.Smo.DataType.NText;
			changeLog.Nullable = true;
			table.Columns.Add(changeLog);
		}
	}
}
