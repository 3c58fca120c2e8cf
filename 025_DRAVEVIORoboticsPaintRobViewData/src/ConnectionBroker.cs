/*
 * Hands out new, unopened SqlConnection objects built from the connection string of the given
 * settings, but only while the owning DatabaseBroker is not in Error state. Otherwise callers get
 * null and must check for it. The string is read once in the constructor, and a null or empty one
 * makes construction throw RobViewDatabaseException.
 */
using System.Data.SqlClient;

namespace DRAVEVIO.Robotics.Paint.RobView.Database
{
    internal class ConnectionBroker : IConnectionBroker
    {
        private DatabaseBroker m_databaseBroker;
        private DatabaseSettings m_settings;
        private string m_connectionString;

        public ConnectionBroker(DatabaseSettings settings, DatabaseBroker databaseBroker)
        {
            m_databaseBroker = databaseBroker;
            m_settings = settings;
            // The string is captured once here, so later changes to the underlying settings do not
            // reach connections handed out by this instance.
            m_connectionString = m_settings.ConnectionString;

            if (m_connectionString == null || m_connectionString == string.Empty)
            {
                throw new RobViewDatabaseException("Connection string is null or empty, not able to continue");
            }            
        }

        public SqlConnection GetConnection(string callerName)
        {
            // Delegates to the parameterless overload, so it returns null in the same Error case.
            return GetConnection(); 
        }

        public SqlConnection GetConnection()
        {
            if (m_databaseBroker.GetBrokerStatus() == DatabaseBrokerStatus.Error)
            {
                return null;
            }
            return new SqlConnection(m_connectionString);
        }

        public SqlConnection GetConnection(int timeoutInSecounds) 
        {
            if (m_databaseBroker.GetBrokerStatus() == DatabaseBrokerStatus.Error)
            {
                return null;
            }
            // Appends the timeout as an extra keyword: for example, 30 gives "<connection
            // string>;Connection Timeout=30".
            string extraParam = ";Connection Timeout=" + timeoutInSecounds;
            return new SqlConnection(m_connectionString + extraParam);
        }
    }
}
