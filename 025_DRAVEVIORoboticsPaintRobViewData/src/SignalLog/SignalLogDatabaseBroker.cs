/*
 * Prepares a SQL Server database for signal logging through SMO and reports the outcome in
 * BrokerStatus. The constructor runs SetupDatabase, which looks the database up by name. When it
 * is missing, SetupDatabase attaches an existing .mdf file or creates the database, and then
 * CheckConnectionToDb decides between Running, UnableToCreateTables and Error. The table and index
 * checks read BrokerStatus later, and Error makes them answer without touching the server. Each
 * SMO lookup builds a fresh Server object from the settings, so no SMO object is kept in fields.
 */
using System;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.IO;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.Database;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Database;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using SmoDatabase = Microsoft.SqlServer.Management.Smo.Database;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog
{
    /// <summary>
    /// Failures inside setup become BrokerStatus Error instead of an exception, so a constructed
    /// broker can exist while the database is unreachable.
    /// </summary>
    internal class SignalLogDatabaseBroker : DatabaseBroker
    {
        /// <summary>
        /// Settings supply the connection string, server name and database name, and every SMO
        /// lookup reads them.
        /// </summary>
        private DatabaseSettings m_settings;
        /// <summary>
        /// Created once with both the settings and this broker, and handed out through the
        /// ConnectionBroker property.
        /// </summary>
        private ConnectionBroker _connectionBroker;

        internal SignalLogDatabaseBroker(DatabaseSettings settings)
        {
            m_settings = settings;
            _connectionBroker = new ConnectionBroker(m_settings, this);

            try
            {
                SetupDatabase();
            }
            catch (Exception ex)
            {
                // Any exception other than the ConnectionFailureException handled inside
                // SetupDatabase lands here, for example a failed attach or create, and marks the
                // broker unusable.
                BrokerStatus = DatabaseBrokerStatus.Error;
                Logger.Internal.LogException(ex);
            }
        }

        public override IConnectionBroker ConnectionBroker { get { return _connectionBroker; } }


        /// <summary>
        /// Order matters here. The status is set to Running first and only downgraded later. The
        /// connection string is assigned before it is logged. The online check runs even after an
        /// SMO failure, because the database may still answer through the connection string.
        /// </summary>
        private void SetupDatabase()
        {
            BrokerStatus = DatabaseBrokerStatus.Running;

            ConnectionString = m_settings.ConnectionString;

            // Set when SMO cannot reach the server; CheckConnectionToDb uses it to downgrade
            // Running to UnableToCreateTables.
            bool smoError = false;

            try
            {
                Logger.Internal.LogMessage(Severity.Debug, "Connection broker", "Constructing ConnectionBroker for database: {0}", m_settings.DatabaseName);

                Server server = GetSmoServer();
                // Initialize makes SMO fetch server properties now, so an unreachable server fails
                // here with ConnectionFailureException rather than at a later step.
                server.Initialize();

                Logger.Internal.LogMessage(Severity.Debug, "Connection broker", "Create SMO server object for SQL server: {0}", m_settings.SqlServerName);


                SmoDatabase db = GetSmoDatabase();

                Logger.Internal.LogMessage(Severity.Info, "Connection broker", "Checking if database: {0} exist", m_settings.DatabaseName);
                // Null means no database on the server matches the configured name, ignoring case.
                if (db == null)
                {
                    Logger.Internal.LogMessage(Severity.Warning, "Connection broker", "database: {0} is missing", m_settings.DatabaseName);
                    Logger.Internal.LogMessage(Severity.Debug, "Connection broker", "Checking to see if file exist, and database needs to be attached", m_settings.DatabaseName);

                    // A data file already in the master database's folder is attached rather than
                    // replaced by a new empty database.
                    if (CheckIfFileExist(server))
                    {
                        Logger.Internal.LogMessage(Severity.Debug, "Connection broker", "Found database file, will try and attach to SqlServer");
                        // We found the database file, and we should just attach it instead

                        StringCollection files = new StringCollection();
                        files.Add(GetRobViewDbFilePath(server));
                        // The log file is expected beside the data file, so N.mdf becomes
                        // N_log.ldf.
                        files.Add(GetRobViewDbFilePath(server).Replace(".mdf", "_log.ldf"));

                        server.AttachDatabase(m_settings.DatabaseName, files);
                    }
                    else
                    {
                        // no file found, create the database instead
                        db = new SmoDatabase(server, m_settings.DatabaseName);
                        // Only the name is set, so every other database option comes from the
                        // server's defaults.
                        db.Create();
                    }
                    // Drops pooled connections, so no connection opened before the attach or
                    // create is reused afterwards.
                    SqlConnection.ClearAllPools();

                    // Logged after the attach branch as well as after a create.
                    Logger.Internal.LogMessage(Severity.Info, "Connection broker", "database: {0} created", m_settings.DatabaseName);
                }
            }
            catch (ConnectionFailureException ex)
            {
                Logger.Internal.LogException(ex);
                smoError = true;
            }

            // Only the masked form of the connection string is written to the log.
            Logger.Internal.LogDebugMessage("Database", "connection string: {0}", GetLoggableConnectionString(ConnectionString));

            // now we just check to see if the db is online or not
            CheckConnectionToDb(smoError);
        }

        /// <summary>
        /// Parses the string, replaces any password with asterisks and rebuilds it. If the string
        /// cannot be parsed, it returns an empty string rather than the raw text.
        /// </summary>
        private static string GetLoggableConnectionString(string connectionString)
        {
            try
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
                if (!String.IsNullOrEmpty(builder.Password))
                {
                    builder.Password = "********";
                }
                return builder.ConnectionString;
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }

        private bool CheckIfFileExist(Server server)
        {
            return File.Exists(GetRobViewDbFilePath(server));
        }
        /// <summary>
        /// Joins the master database's primary file folder with DatabaseName plus ".mdf", so folder
        /// F and name N give F\N.mdf. It returns null if master is absent or the lookup throws, and
        /// File.Exists treats null as not found, which keeps CheckIfFileExist false.
        /// </summary>
        private string GetRobViewDbFilePath(Server server)
        {
            try
            {
                SmoDatabase masterDb = server.Databases["Master"];
                if (masterDb != null)
                {
                    string masterDbFilePath = masterDb.PrimaryFilePath;
                    string file = Path.Combine(masterDbFilePath, m_settings.DatabaseName + ".mdf");

                    return file;
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// GetDatabaseStatus is tried twice with a five second pause, giving a just-created or
        /// just-attached database time to come online. A null status after both tries means Error;
        /// otherwise smoError alone decides between keeping Running and UnableToCreateTables.
        /// </summary>
        private void CheckConnectionToDb(bool smoError)
        {
            IStatus status = GetDatabaseStatus();

            // check if we have a valid status
            if (status == null)
            {
                // we get here if we have called CreateDatabase, then we have to wait for the database to actually be created
                Thread.Sleep(5000);
                status = GetDatabaseStatus();
            }

            if (status == null)
            {
                BrokerStatus = DatabaseBrokerStatus.Error;
                // The installation hint is shown only when the factory reports the database
                // service as missing or unknown.
                if (DatabaseBrokerFactory.Status == DatabaseServiceStatus.Missing ||
                    DatabaseBrokerFactory.Status == DatabaseServiceStatus.Unknown)
                {
                    Logger.Operator.LogErrorMessage(true, "Database",
                                                    "Connection to the database could not be established. Will not be able to log any data. Check the Database is installed, you have the correct rights on the machine, and that RobView is configured correctly. See internal log for more details.");
                }
                else
                {
                    Logger.Operator.LogErrorMessage(true, "Database",
                                                    "Connection to the database could not be established. Will not be able to log any data. Check the you have the correct rights on the machine, and that RobView is configured correctly. See internal log for more details.");
                }
            }
            else if(smoError)
            {
                BrokerStatus = DatabaseBrokerStatus.UnableToCreateTables;
                Logger.Operator.LogInformationMessage("Database", "Could not connect using SMO, but was able to get status of database, will try and continue. Missing tables can not be created.");
            }
        }

        /// <summary>
        /// Enumerates every database on a new Server and compares names case-insensitively,
        /// returning null when none matches.
        /// </summary>
        private SmoDatabase GetSmoDatabase()
        {
            Server server = GetSmoServer();

            foreach (SmoDatabase database in server.Databases)
            {
                if (database.Name.ToLower() == m_settings.DatabaseName.ToLower())
                {
                    return database;
                }
            }

            // we return null if we could not find the database
            return null;
        }

        private Server GetSmoServer()
        {
            Server server = new Server(m_settings.SqlServerName);
            return server;
        }

        /// <summary>
        /// Wraps the name check in the helper's BeforeCheck and AfterCheck hooks. Their exceptions
        /// are logged and swallowed, so a failing hook never changes the returned status, and
        /// AfterCheck still runs after a failed BeforeCheck.
        /// </summary>
        public override TableStatus CheckForTable(TableCheckerHelper table)
        {
            // run the before check
            try
            {
                // The hook receives null when the configured database is not found.
                table.BeforeCheck(GetSmoDatabase());
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }

            // do the actual table check
            TableStatus status = CheckForTable(table.TableName);

            // run the after check
            try
            {
                table.AfterCheck(GetSmoDatabase());
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }

            // return the table status
            return status;
        }

        /// <summary>
        /// A broker in Error answers UnableToCheck without contacting the server. Only
        /// ConnectionFailureException is caught; any other exception reaches the caller.
        /// </summary>
        public override TableStatus CheckForTable(string tableName)
        {
            if (BrokerStatus == DatabaseBrokerStatus.Error)
            {
                return TableStatus.UnableToCheck;
            }

            try
            {
                Logger.Internal.LogMessage(Severity.Debug, "Connection broker", "Checking for table: {0}", tableName);

                SmoDatabase database = GetSmoDatabase();
                foreach (Table table in database.Tables)
                {
                    // Case-insensitive, so a table named Signals satisfies a check for SIGNALS.
                    if (table.Name.ToLower() == tableName.ToLower())
                    {
                        Logger.Internal.LogMessage(Severity.Debug, "Connection broker", "found table: {0}", tableName);
                        return TableStatus.Exist;
                    }
                }
                Logger.Internal.LogMessage(Severity.Debug, "Connection broker", "table {0} is missing", tableName);
                return TableStatus.Missing;
            }
            catch (ConnectionFailureException ex)
            {
                Logger.Internal.LogException(ex);
                return TableStatus.UnableToCheck;
            }
        }

        /// <summary>
        /// Runs the helper's create script unchanged against the database, with no BrokerStatus
        /// check, and lets any exception reach the caller.
        /// </summary>
        public override void CreateTable(TableCheckerHelper table)
        {
            Logger.Internal.LogMessage(Severity.Debug, "Connection broker", "trying to create table: {0}", table.TableName);

            SmoDatabase database = GetSmoDatabase();
            database.ExecuteNonQuery(table.TableCreateScript);
        }

        /// <summary>
        /// Searches the index name across all tables, so an index of that name on any table counts
        /// as found. A false result covers a missing index, a broker in Error and a lost connection
        /// alike.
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

                SmoDatabase database = GetSmoDatabase();
                foreach (Table table in database.Tables)
                {
                    foreach (Index index in table.Indexes)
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
            catch (ConnectionFailureException ex)
            {
                Logger.Internal.LogException(ex);
                return false;
            }
        }
        /// <summary>
        /// Follows the same pattern as CreateTable: the index script runs without a status check,
        /// and errors go to the caller.
        /// </summary>
        public void CreateIndex(ITableIndexChecker indexCheck)
        {
            Logger.Internal.LogMessage(Severity.Debug, "Connection broker", "trying to create Index: {0}", indexCheck.IndexName);
            SmoDatabase database = GetSmoDatabase();
            database.ExecuteNonQuery(indexCheck.IndexCreateScript);
        }
    }
}
