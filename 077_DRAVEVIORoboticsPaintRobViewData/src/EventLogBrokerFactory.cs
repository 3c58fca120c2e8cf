using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Entities;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Histogram;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Pareto;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.SQL;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using System.Data.EntityClient;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog
{
    public class EventLogBrokerFactory
    {
        // Events
        /// <summary>
        /// Raised when a new event/error is generated.
        /// </summary>
        public event NewEventLogMessage NewEventLogMessageEvent;
        

        // Private Variables
        private static EventLogBrokerFactory m_current;
        private bool m_error;


        #region Properties
        // Properties
        /// <summary>
        /// Static Instance of EventLogBrokerFactory
        /// </summary>
        public static EventLogBrokerFactory Current
        {
            get
            {
                // Lazy creation with no lock: two threads reaching this at once could each build a
                // factory and run the table checks twice.
                if (m_current == null)
                {
                    m_current = new EventLogBrokerFactory();
                }

                return m_current;
            }
        }

        /// <summary>
        /// True if this singleton could not be properly intialised
        /// </summary>
        public bool Error
        {
            get
            {
                return m_error;
            }
        }
        #endregion

        #region Constructors
        // Constructors
        private EventLogBrokerFactory()
        {
            // When the database is offline the factory stops here with Error set, so no table
            // check or creation is attempted.
            DatabaseBrokerStatus dbStatus = DatabaseBrokerFactory.Current.RobView.GetBrokerStatus();
            if (dbStatus == DatabaseBrokerStatus.Error)
            {
                m_error = true;
                return;
            }

            // Check if Database and Tables Exist
            TableStatus msgStatus = DatabaseBrokerFactory.Current.RobView.CheckForTable(new EventLogMessageTableChecker());
            TableStatus customErrosStatus = DatabaseBrokerFactory.Current.RobView.CheckForTable(new CustomErrorTableChecker());

            // Only missing indexes are created; an index that already exists is left untouched.
            if (msgStatus == TableStatus.MissingIndexes)
            {
                foreach (ITableIndexChecker index in new EventLogMessageTableChecker().TableIndexes)
                {
                    if (!DatabaseBrokerFactory.Current.RobView.CheckForIndex(index))
                    {
                        DatabaseBrokerFactory.Current.RobView.CreateIndex(index);
                    }
                }
            }
            
            // The statuses are tested one by one, so a table that is missing gets created but is
            // not then checked for indexes or status here.
            if (msgStatus == TableStatus.Missing)
            {
                CreateTable(new EventLogMessageTableChecker());
            }

            // A null status is taken as the database being in a bad state; the factory still
            // finishes but reports Error.
            if (msgStatus == TableStatus.Exist)
            {
                // Check if Database is in bad state
                IEventLogStatus eventLogStatus = GetEventLogStatus();
                if (eventLogStatus == null)
                {
                    m_error = true;
                }
            }

            // A failed create is only logged by CreateTable and does not set Error.
            if (customErrosStatus == TableStatus.Missing)
            {
                CreateTable(new CustomErrorTableChecker());
            }

            // Test Database connectivity
            if (customErrosStatus == TableStatus.Exist)
            {
                try
                {
                    // A lookup on error number 99999 is used as a connectivity probe; its result
                    // is discarded and only an exception matters.
                    GetEventLogMessageBroker().GetCustomErrorByErrorNumber(99999);
                }
                catch (System.Exception exception)
                {
                    Logger.Internal.LogException(exception);
                    m_error = true;
                }
            }
        }

        /// <summary>
        /// Failures are logged and swallowed so construction of the singleton always completes.
        /// </summary>
        private static void CreateTable(TableCheckerHelper tableChecker)
        {
            try
            {
                DatabaseBrokerFactory.Current.RobView.CreateTable(tableChecker);
            }
            catch (System.Exception exception)
            {
                Logger.Internal.LogException(exception);
                Logger.Internal.LogMessage(PluginAPI.Severity.Error,
                    "Database.EventLog", "EventLogMessage/CustomError table could not be created");
            }
        }

        #endregion

        #region Method for Getting at Tables functionality
        // Method for Getting at Tables functionality

        /// <summary>
        /// Gets a new IEventLogMessageAdmin implementation.
        /// </summary>
        /// <remarks>This is the only access to Admin functionality.</remarks>
        public IEventLogMessageAdmin GetEventLogMessageAdmin()
        {
            return new EventLogMessageAdmin();
        }

        /// <summary>
        /// Gets an interface that lets you get to the Status of the EventLogMessage database.
        /// </summary>
        public IEventLogStatus GetEventLogStatus()
        {
            return EventLogMessageTable.Current.GetEventLogStatus();
        }

        public IEventLogMessageBroker GetEventLogMessageBroker()
        {
            return new SqlEventLogMessageBroker();
        }

        /// <summary>
        /// The connection string is built here from the database settings' rvConnectionString, not
        /// read from the application configuration file named by the parameterless context constructor.
        /// </summary>
        public DRAVEVIO_Robotics_Paint_RobView_DBEntities1 GetEntities()
        {
            EntityConnectionStringBuilder connectionStringBuilder = new EntityConnectionStringBuilder(
                "metadata=res://*/Entities.Model1.csdl|res://*/Entities.Model1.ssdl|res://*/Entities.Model1.msl;" +
                "provider=System.Data.SqlClient");
            connectionStringBuilder.ProviderConnectionString = Settings.GlobalSettings.Current[typeof(DatabaseSettings)]["rvConnectionString"] + ";MultipleActiveResultSets=True";
            return new DRAVEVIO_Robotics_Paint_RobView_DBEntities1(connectionStringBuilder.ConnectionString);
        }

        public IParetoDataBroker GetParetoDataBroker()
        {
            return new ParetoDataBroker();
        }

        /// <summary>
        /// Go off and get a EventLog CustomErrors histrogram
        /// </summary>
        public IHistogramDataBroker GetEventLogHistogramDataBroker()
        {
            return new HistogramDataBroker();
        }

        internal void FireNewEventLogMessage(object sender, IEventLogMessage message)
        {
            // The event is read once here, and the queued work item invokes that copy, so a
            // handler removed in between cannot leave it null when it runs.
            NewEventLogMessage handler = NewEventLogMessageEvent;
            if (handler != null)
            {
                // Handlers run on a thread pool thread, so the caller is never blocked and
                // listeners must marshal to the UI thread themselves.
                ThreadPool.QueueUserWorkItem(obj => handler(sender, message));
            }
        }

        #endregion
    }
}
