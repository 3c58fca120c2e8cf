/*
 * Concrete broker that, when built, makes sure its database exists on the configured SQL Server
 * through SMO. It attaches an existing .mdf file from the server's data folder or creates an empty
 * database, then proves connectivity with the size probe from DatabaseBroker. The outcome is kept
 * in BrokerStatus: Running, UnableToCreateTables when SMO could not connect but the probe worked,
 * or Error. That status then gates connections from its ConnectionBroker and the SMO table and
 * index checks, which look up the database afresh on each call.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Database;
using Logger = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Threading;

namespace DRAVEVIO.Robotics.Paint.RobView.Database
{
    public class RobviewDatabaseBroker : DatabaseBroker
    {
        private DatabaseSettings m_settings;
        /// <summary>
        /// Connection broker for this database; it holds a reference back to this broker and reads
        /// its status before handing out connections.
        /// </summary>
        private ConnectionBroker m_robView;

        internal RobviewDatabaseBroker(DatabaseSettings settings)
        {
            m_settings = settings;
            // Built before the try, so a null or empty connection string throws out of this
            // constructor instead of setting Error status.
            m_robView = new ConnectionBroker(m_settings, this);
            try
            {
                SetupDatabase();
            }
            catch (Exception ex)
            {
                // Any other setup failure leaves the object usable but in Error. GetConnection and
                // GetDatabaseStatus then return null, CheckForTable returns Error and
                // CheckForIndex returns false.
                BrokerStatus = DatabaseBrokerStatus.Error;
                Logger.Internal.LogException(ex);
            }
        }

        public override IConnectionBroker ConnectionBroker
        {
            get { return m_robView; }
        }

        private void SetupDatabase()
        {
            // Running must be set and ConnectionString filled before CheckConnectionToDb, because
            // GetDatabaseStatus returns null in Error state and opens its connection from
            // ConnectionString.
            BrokerStatus = DatabaseBrokerStatus.Running;
            ConnectionString = m_settings.ConnectionString;

            bool smoError = false;
            try
            {
                Logger.Internal.LogMessage(Severity.Debug, "Connection broker", "Constructing ConnectionBroker for database: {0}", m_settings.DatabaseName);
                Server server = GetSmoServer();
                server.Initialize();
                Logger.Internal.LogMessage(Severity.Debug, "Connection broker", "Create SMO server object for SQL server: {0}", m_settings.SqlServerName);

                // The lookup goes through a fresh Server object, so it reads the current database
                // list rather than the one initialized above.
                Microsoft.SqlServer.Management.Smo.Database database = GetSmoDatabase();
                Logger.Internal.LogMessage(Severity.Debug, "Connection broker", "Checking if database: {0} exist", m_settings.DatabaseName);

                if (database == null)
                {
                    Logger.Internal.LogMessage(Severity.Warning, "Connection broker", "database: {0} is missing", m_settings.DatabaseName);
                    Logger.Internal.LogMessage(Severity.Debug, "Connection broker", "Checking to see if file exist, and database needs to be attached", m_settings.DatabaseName);
                    // For example, with master's data folder D and DatabaseName "Rv", the files
                    // "D\Rv.mdf" and "D\Rv_log.ldf" are attached when the .mdf exists; otherwise a
                    // new empty database is created. If the path cannot be found, File.Exists gets
                    // null and returns false, so creation is chosen.
                    if (CheckIfFileExist(server))
                    {
                        Logger.Internal.LogMessage(Severity.Debug, "Connection broker", "Found robview database file, will try and attach to SqlServer");
                        StringCollection fileCollection = new StringCollection();
                        fileCollection.Add(GetRobViewDbFilePath(server));
                        fileCollection.Add(GetRobViewDbFilePath(server).Replace(".mdf", "_log.ldf"));
                        server.AttachDatabase(m_settings.DatabaseName, fileCollection);
                    }
                    else
                    {
                        database = new Microsoft.SqlServer.Management.Smo.Database(server, m_settings.DatabaseName);
                        database.Create();
                    }
                    // Pooled connections are discarded so later connections are opened anew now
                    // that the database exists.
                    System.Data.SqlClient.SqlConnection.ClearAllPools();
                    Logger.Internal.LogMessage(Severity.Debug, "Connection broker", "database: {0} created", m_settings.DatabaseName);
                }
            }
            catch (ConnectionFailureException cex)
            {
                // Only an SMO connection failure is tolerated here. It is remembered, and tables
                // become uncreatable if the probe below still succeeds. Other exceptions propagate
                // to the constructor, which sets Error.
                Logger.Internal.LogException(cex);
                smoError = true; 
            }

            Logger.Internal.LogDebugMessage("Database", "connection string: {0}", HidePassword(ConnectionString));

            CheckConnectionToDb(smoError);
            
        }

        /// <summary>
        /// Parses the string, replaces a non-empty password and rebuilds it: for example,
        /// "Server=s;User ID=u;Password=p" becomes "Data Source=s;User ID=u;Password=*****". An
        /// unparsable string gives an empty result.
        /// </summary>
        private static string HidePassword(string connectionString)
        {
            try
            {
                System.Data.SqlClient.SqlConnectionStringBuilder builder = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString);
                if (!string.IsNullOrEmpty(builder.Password))
                {
                    builder.Password = "*****";
                }
                return builder.ConnectionString;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private bool CheckIfFileExist(Server server)
        {
            return File.Exists(GetRobViewDbFilePath(server));
        }

        /// <summary>
        /// The path is master's primary file folder plus DatabaseName + ".mdf". It is null if
        /// master is absent or SMO throws, which is logged.
        /// </summary>
        private string GetRobViewDbFilePath(Server server)
        {
            try
            {
                Microsoft.SqlServer.Management.Smo.Database masterDb = server.Databases["Master"];
                if (masterDb != null)
                {
                    string dataPath = masterDb.PrimaryFilePath;
                    string databaseMdfFilePath = Path.Combine(dataPath, m_settings.DatabaseName + ".mdf");
                    return databaseMdfFilePath;
                }
            }
            catch (Exception exception)
            {
                Logger.Internal.LogException(exception);
            }
            return null;
        }

        /// <summary>
        /// Probes the database size at most twice, 5 seconds apart. If both tries fail, the broker
        /// goes to Error and the operator gets a message whose wording depends on the service
        /// status the factory last recorded. A success after an SMO failure downgrades to
        /// UnableToCreateTables; otherwise the Running status set earlier stays.
        /// </summary>
        private void CheckConnectionToDb(bool smoError)
        {
            IStatus databaseStatus = GetDatabaseStatus();
            if (databaseStatus == null)
            {
                Thread.Sleep(5000);
                databaseStatus = GetDatabaseStatus(); // try a second time after 5 secounds
            }

            if (databaseStatus == null)
            {
                BrokerStatus = DatabaseBrokerStatus.Error;
                if (DatabaseBrokerFactory.Status == DatabaseServiceStatus.Missing || DatabaseBrokerFactory.Status == DatabaseServiceStatus.Unknown)
                {
                    Logger.Operator.LogErrorMessage(true, "Database", "Connection to the database could not be established. Will not be able to log any data. Check the Database is " +
                                                                             "installed, you have the correct rights on the machine, and that RobView is configured correctly." +
                                                                             " See internal log for more details.");
                }
                else
                {
                    Logger.Operator.LogErrorMessage(true, "Database", "Connection to the database could not be established. Will not be able to log any data. Check the you have the correct " +
                                                                         "rights on the machine, and that RobView is configured correctly." +
                                                                         " See internal log for more details.");
                }
            }
            else if (smoError)
            {
                BrokerStatus = DatabaseBrokerStatus.UnableToCreateTables;
                Logger.Operator.LogInformationMessage("Database", "Could not connect using SMO, but was able to get status of database, will try and continue. Missing tables can not be created.");
            }
        }

        private Microsoft.SqlServer.Management.Smo.Database GetSmoDatabase()
        {
            Server server = GetSmoServer();

            // Names are compared after ToLower, so "RobView" matches "robview"; null means not
            // found.
            foreach (Microsoft.SqlServer.Management.Smo.Database database in server.Databases)
            {
                if (database.Name.ToLower() == m_settings.DatabaseName.ToLower())
                {
                    return database;
                }
            }
            return null;
        }

        private Server GetSmoServer()
        {
            // Builds a new Server object on each call, so callers share no SMO state.
            Server server = new Server(m_settings.SqlServerName);
            return server;
        }

        /// <summary>
        /// Runs the helper's BeforeCheck, then the name check, an index check only when the table
        /// exists, and finally AfterCheck. Failures in either hook are logged and do not change the
        /// result. For example, a table that is found but is missing one of its two indexes gives
        /// MissingIndexes.
        /// </summary>
        public override TableStatus CheckForTable(TableCheckerHelper table)
        {
            try
            {
                table.BeforeCheck(GetSmoDatabase());
            }
            catch(Exception exception)
            {
                Logger.Internal.LogException(exception);
            }
           
            TableStatus status = CheckForTable(table.TableName);
            if (status == TableStatus.Exist)
            {
                // Every index is still checked after one is missing, so each is logged.
                foreach (ITableIndexChecker index in table.TableIndexes)
                {
                    if (!CheckForIndex(index))
                    {
                        status = TableStatus.MissingIndexes;
                    }
                }
            }
            
            try
            {
                table.AfterCheck(GetSmoDatabase());
            }
            catch (Exception exception)
            {
                Logger.Internal.LogException(exception);
            }

            return status; 
        }

        /// <summary>
        /// Returns Error when the broker is in Error or SMO cannot connect, and the table name
        /// match ignores case. Other exceptions reach the caller, such as the one raised when a
        /// missing database makes GetSmoDatabase return null.
        /// </summary>
        public override TableStatus CheckForTable(string tableName)
        {
            if (BrokerStatus == DatabaseBrokerStatus.Error)
            {
                return TableStatus.Error;
            }

            try
            {
                Logger.Internal.LogMessage(Severity.Debug, "Connection broker", "Checking for table: {0}", tableName);
                Microsoft.SqlServer.Management.Smo.Database database = GetSmoDatabase();

                foreach (Table table in database.Tables)
                {
                    if (table.Name.ToLower() == tableName.ToLower())
                    {
                        Logger.Internal.LogMessage(Severity.Debug, "Connection broker", "found table: {0}", tableName);
                        return TableStatus.Exist;
                    }
                }

                Logger.Internal.LogMessage(Severity.Debug, "Connection broker", "table {0} is missing", tableName);
                return TableStatus.Missing;
            }
            catch (ConnectionFailureException cex)
            {
                Logger.Internal.LogException(cex);
                return TableStatus.Error;
            }
        }

        /// <summary>
        /// There is no status check: the script runs through SMO whatever BrokerStatus is, and
        /// failures go to the caller.
        /// </summary>
        public override void CreateTable(TableCheckerHelper table)
        {
            Logger.Internal.LogMessage(Severity.Debug, "Connection broker", "trying to create table: {0}", table.TableName);
            Microsoft.SqlServer.Management.Smo.Database database = GetSmoDatabase();
            database.ExecuteNonQuery(table.TableCreateScript);
        }


        /// <summary>
        /// Searches the indexes of every table in the database, not only the table being checked,
        /// so an index with that name on any table counts as found.
        /// </summary>
        public bool CheckForIndex(ITableIndexChecker indexCheck)
        {
            if (BrokerStatus == DatabaseBrokerStatus.Error)
            {
                return false;
            }

            try
            {
                Logger.Internal.LogMessage(Severity.Debug, "Connection broker", "Checking for Index: {0}", indexCheck.IndexName);
                Microsoft.SqlServer.Management.Smo.Database database = GetSmoDatabase();

                foreach (Table table in database.Tables)
                {
                    foreach (Microsoft.SqlServer.Management.Smo.Index index in table.Indexes)
                    {
                        if (index.Name.ToLower() == indexCheck.IndexName.ToLower())
                        {
                            Logger.Internal.LogMessage(Severity.Debug, "Connection broker", "found Index: {0}", indexCheck.IndexName);
                            return true;
                        }
                    }
                }

                Logger.Internal.LogMessage(Severity.Debug, "Connection broker", "Index {0} is missing", indexCheck.IndexName);
                return false;
            }
            catch (ConnectionFailureException cex)
            {
                Logger.Internal.LogException(cex);
                return false;
            }
        }

        /// <summary>
        /// Like CreateTable, this runs the index script with no status check and lets failures
        /// reach the caller.
        /// </summary>
        public void CreateIndex(ITableIndexChecker indexCheck)
        {
            Logger.Internal.LogMessage(Severity.Debug, "Connection broker", "trying to create Index: {0}", indexCheck.IndexName);
            Microsoft.SqlServer.Management.Smo.Database database = GetSmoDatabase();
            database.ExecuteNonQuery(indexCheck.IndexCreateScript);
        }
    }
}
