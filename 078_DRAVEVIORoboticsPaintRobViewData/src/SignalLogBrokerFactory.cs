/*
 * Provides one lazily created factory for signal-log database access. On first use it checks the
 * RobView broker's status; on error it only sets the Error flag, otherwise it checks seven
 * signal-log tables through the SignalLog broker and creates any reported missing. Callers then
 * get Entity Framework contexts from GetEntities or brokers from GetBroker, while StartLog and
 * StopLog only toggle the LogRunning flag.
 */
using System;
using System.Data.EntityClient;
using System.Data.SqlClient;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.Database;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog.TableCheckers;
using System.Data.Common;
using GenericTableChecker = DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog.TableCheckers.GenericTableChecker;


namespace DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog
{
	public class SignalLogBrokerFactory
	{
		private static SignalLogBrokerFactory _current;

		/// <summary>
		/// Set only when the RobView broker reports Error during construction; in that case no
		/// tables are checked or created.
		/// </summary>
		private bool m_error;
		private bool _logRunning;

		private SignalLogBrokerFactory()
		{
			var brokerFactory=DatabaseBrokerFactory.Current;
			var brokerDb = (DatabaseBroker) brokerFactory.RobView;
			var brokerStatus = brokerDb.GetBrokerStatus();
			if (brokerStatus == DatabaseBrokerStatus.Error)
			{
				this.m_error = true;
				return;
			}
			
			// Tables are checked in turn; an Error status is logged and the next table is still
			// checked, so one failure does not stop the rest.
			GenericTableChecker tableChecker = new GenericTableChecker("Log");

			if (CheckTable(tableChecker) == TableStatus.Error)
			{
				Logger.Internal.LogMessage(Severity.Error,"SignalLog","error");
			}
			
			tableChecker = new GenericTableChecker("Signal");

			if (CheckTable(tableChecker) == TableStatus.Error)
			{
				Logger.Internal.LogMessage(Severity.Error,"SignalLog","error");
			}

			tableChecker = new GenericTableChecker("LogSignal");

			if (CheckTable(tableChecker) == TableStatus.Error)
			{
				Logger.Internal.LogMessage(Severity.Error, "SignalLog", "error");
			}

			tableChecker = new GenericTableChecker("DigitalValue");

			if (CheckTable(tableChecker) == TableStatus.Error)
			{
				Logger.Internal.LogMessage(Severity.Error,"SignalLog","error");
			}

			tableChecker = new GenericTableChecker("AnalogValue");

			if (CheckTable(tableChecker) == TableStatus.Error)
			{
				Logger.Internal.LogMessage(Severity.Error,"SignalLog","error");
			}

			tableChecker = new GenericTableChecker("SignalMetaData");
			if (CheckTable(tableChecker) == TableStatus.Error)
			{
				Logger.Internal.LogMessage(Severity.Error, "SignalLog", "error");
			}

			tableChecker = new GenericTableChecker("TriggerEvent");
			if (CheckTable(tableChecker) == TableStatus.Error)
			{
				Logger.Internal.LogMessage(Severity.Error, "SignalLog", "error");
			}
		}

		/// <summary>
		/// The instance is built on the first read and reused afterwards, so the constructor and
		/// its table checks run only on that first read.
		/// </summary>
		public static SignalLogBrokerFactory Current
		{
			get
			{
				if (_current == null)
				{
					_current = new SignalLogBrokerFactory();
				}
				return _current;
			}
		}

		/// <summary>
		/// Lets callers test for the instance without triggering construction and its database
		/// checks.
		/// </summary>
		public static bool CurrentCreated => _current != null;

		public bool LogRunning
		{
			get
			{
				return _logRunning;
			}

			set
			{
				_logRunning = value;
			
			}
		}

		public bool Error
		{
			get
			{
				return m_error;
			}
		}

		public SignalLog5Entities GetEntities()
		{
			EntityConnectionStringBuilder entityString = new EntityConnectionStringBuilder();

			// Metadata names three embedded model resources; the SignalLogConnectionString setting
			// supplies the SQL Server part, with MultipleActiveResultSets appended so several
			// readers may stay open on one connection.
			entityString.Metadata = "res://*/SignalLog5.csdl|res://*/SignalLog5.ssdl|res://*/SignalLog5.msl";
			entityString.Provider = "System.Data.SqlClient";
			entityString.ProviderConnectionString = Settings.GlobalSettings.Current[typeof(DatabaseSettings)]["SignalLogConnectionString"] + ";MultipleActiveResultSets=True";
			
			return new SignalLog5Entities(entityString.ConnectionString);
		}

		/// <summary>
		/// Each call returns a new broker; nothing is cached here.
		/// </summary>
		public SignalLogBroker GetBroker()
		{
			return new SignalLogBroker();

		}

		static TableStatus CheckTable(GenericTableChecker tableChecker)
		{
			var brokerFactory = DatabaseBrokerFactory.Current;
			// Table checks go through the SignalLog broker, whereas the constructor's status check
			// used the RobView broker.
			var brokerSignallog = ((DatabaseBroker)brokerFactory.SignalLog);
			var tableStatus = brokerSignallog.CheckForTable(tableChecker);


			if(tableStatus == TableStatus.Missing)
			{
				CreateTable(tableChecker);
			}
		
			// This is the status from before any creation, so a table that was just created still
			// reports Missing.
			return tableStatus;

		}

		static void CreateTable(TableCheckerHelper tableChecker)
		{
			var brokerFactory = DatabaseBrokerFactory.Current;
			var brokerSignallog = ((DatabaseBroker)brokerFactory.SignalLog);

			// A creation failure is logged and swallowed, so the constructor moves on to the next
			// table.
			try
			{
				brokerSignallog.CreateTable(tableChecker);
			}
			catch(Exception exc)
			{
				Logger.Internal.LogException(exc);
				Logger.Internal.LogMessage(Severity.Error, "Database.EventLog",
					"EventLogMessage/CustomError table could not be created");
			}
		}

		public void StartLog()
		{
			// Only the flag changes here; this method starts no logging work itself.
			LogRunning = true;
		}

		public void StopLog()
		{
			LogRunning = false;
		}
	}
}
