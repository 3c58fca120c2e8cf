/*
 * Creates and caches the RobView and SignalLog database brokers behind a lazily created singleton.
 * It checks the database's service, and starts it if it is stopped, before a broker is built.
 * Broker creation and service handling run under one static lock. The latest service status and
 * the settings used to find the service are static, shared with DatabaseService and
 * RobviewDatabaseBroker. GetBroker lets callers pick a broker by name and swaps the shared
 * settings first.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Database;
using Logger = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Database
{
    public class DatabaseBrokerFactory
    {
        private static object lockObject = new object();
        private static DatabaseBrokerFactory m_current = null;
        /// <summary>
        /// Last service status read by StartDbService; RobviewDatabaseBroker reads it through
        /// Status to choose its error message to the operator.
        /// </summary>
        private static DatabaseServiceStatus m_status;
        private RobviewDatabaseBroker m_robView = null;
        private RobviewDatabaseBroker _signalLog = null;

        /// <summary>
        /// Uses an empty prefix, so lookups use unprefixed keys. DatabaseService reads the service
        /// name from here, and GetBroker replaces it.
        /// </summary>
        private static DatabaseSettings m_settings = new InternalDatabaseSettigns("");

        internal static DatabaseSettings Settings
        {
            get
            {
                return m_settings;
            }
        }

        public static DatabaseBrokerFactory Current
        {
            get
            {
                if (m_current == null)
                {
                    m_current = new DatabaseBrokerFactory();
                }
                return m_current;
            }
        }

        public RobviewDatabaseBroker RobView
        {
            get
            {
                bool lockTaken = false;
                try
                {
                    // Broker creation is serialized here. StartDbService enters the same lock
                    // again, which works because a Monitor lock is re-entrant for the thread that
                    // holds it.
                    System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                    {
                        if (m_robView == null)
                        {
                            try
                            {
                                StartDbService();
                            }
                            catch (RobViewDatabaseException rex)
                            {
                                Logger.Internal.LogException(rex);
                                if (!CheckIfWeCanTalkToDb())
                                {
                                    throw;
                                }
                            }
                            // The broker's constructor catches its own setup failures and marks
                            // itself Error, so m_robView is set even when the database is
                            // unreachable, and this property does not rebuild it afterwards.
                            m_robView = new RobviewDatabaseBroker(new InternalDatabaseSettigns("rv"));
                        }
                    }
                }
                finally
                {
                    if (lockTaken) System.Threading.Monitor.Exit(lockObject);
                }
                return m_robView;
            }
        }

        private bool CheckIfWeCanTalkToDb()
        {
            // Building a broker runs its full database setup, including the 5 second retry in its
            // connection check, so this probe can take several seconds.
            RobviewDatabaseBroker broker = new RobviewDatabaseBroker(new InternalDatabaseSettigns("rv"));

            if (broker.GetBrokerStatus() == DatabaseBrokerStatus.Running)
            {
                return true;
            }
            return false;
        }

        public RobviewDatabaseBroker SignalLog
        {
            get
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                    {
                        if (_signalLog == null)
                        {
                            StartDbService();
                            // Same pattern as RobView, but with the "SignalLog" key prefix and no
                            // fallback probe.
                            _signalLog = new RobviewDatabaseBroker(new InternalDatabaseSettigns("SignalLog"));
                        }
                    }
                }
                finally
                {
                    if (lockTaken) System.Threading.Monitor.Exit(lockObject);
                }
                return _signalLog;
            }
        }
                
        internal static DatabaseServiceStatus Status
        {
            get
            {
                return m_status;
            }
        }

        private void StartDbService()
        {            
            try
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(lockObject, ref lockTaken);
                    {
                        // DatabaseService finds the service by the name in the static Settings, so
                        // this reflects whatever GetBroker last stored there.
                        m_status = DatabaseService.GetStatus();
                        if (m_status == DatabaseServiceStatus.Missing)
                        {                            
                            // A missing service is only reported; the caller still builds a
                            // broker, which sets its own status from its connection test.
                            Logger.Operator.LogInformationMessage("Database", "Could not find the database service, check if it is installed and running and that RobView is configured correctly." +
                                                                            " \nWill try and continue, but for best result this should be fixed. " +
                                                                            " \nSee internal log for more details");
                        }
                        else if (m_status == DatabaseServiceStatus.Unknown)
                        {
                            throw new RobViewDatabaseException("Database Service status is unkown");
                        }
                        else if (m_status == DatabaseServiceStatus.Stopped)
                        {
                            // Start waits until the service reports Running or Stopped, then
                            // pauses a further 2 seconds, all while the lock is held.
                            DatabaseService.Start();
                        }
                    }
                }
                finally
                {
                    if (lockTaken) System.Threading.Monitor.Exit(lockObject);
                }
            }
            catch (Exception exception)
            {
                // Failures here, including the Unknown case thrown above, are logged and not
                // passed on to the caller.
                Logger.Internal.LogException(exception);
            }
        }

        public static string GetServerVersion()
        {
            string version = "Unknown";
            System.Data.SqlClient.SqlConnection connection = null;

            try
            {
                // GetConnection returns an unopened connection, or null if the broker is in Error.
                // A null leads to an exception on the next line, which the catch logs, leaving
                // "Unknown".
                connection = Current.RobView.ConnectionBroker.GetConnection();
                if (connection.State != System.Data.ConnectionState.Open)
                {
                    connection.Open();
                }

                version = connection.ServerVersion;
            }
            catch (System.Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
            return version; 
        }

        public DatabaseBroker GetBroker(string brokerName)
        {
            // The broker name doubles as the settings key prefix: for example, "SignalLog" reads
            // "SignalLogConnectionString" before "ConnectionString".
            return GetBroker(brokerName, new InternalDatabaseSettigns(brokerName));
        }

        public DatabaseBroker GetBroker(string brokerName, DatabaseSettings databaseSettigns)
        {   
            // Stored before StartDbService so the service is looked up with these settings. It
            // stays in place for later DatabaseService calls.
            m_settings = databaseSettigns;
            StartDbService();
            // Matches ignoring case and returns the cached broker built with "rv" settings; the
            // settings passed in only affect the service lookup.
            if (brokerName.ToLower() == "robview")
            {
                return RobView;
            }

            if (brokerName.ToLower() == "test")
            {
                // Replaces the cached RobView broker, so later reads of RobView and
                // ConnectionBrokerFactory.RobView use this one.
                m_robView = new RobviewDatabaseBroker(databaseSettigns);
                return m_robView;
            }
            
            if (brokerName.Equals("SignalLog", StringComparison.InvariantCultureIgnoreCase))
            {
                // Builds a fresh broker on each call, separate from the cached one behind the
                // SignalLog property.
                return new RobviewDatabaseBroker(databaseSettigns);  
            }

            return null;
        }
    }
}
