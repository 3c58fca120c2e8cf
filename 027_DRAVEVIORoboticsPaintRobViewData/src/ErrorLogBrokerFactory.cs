/*
 * Lazily builds one shared factory that checks the RobView database, creates the ErrorLog table
 * when it is missing, and holds the single SqlErrorLogBroker that callers obtain through
 * GetErrorLogBroker. Error reports whether the database was unusable or an existing table's status
 * could not be read, and callers check it before taking the broker.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Database.ErrorLog
{
    /// <summary>
    /// Factory used to create the system factory
    /// This will make sure we db is setup correctly
    /// </summary>
    public class ErrorLogBrokerFactory
    {
        private static ErrorLogBrokerFactory m_current;
        private IErrorLogBroker m_errorLogBroker;
        
        private bool m_error;

        public static ErrorLogBrokerFactory Current
        {
            get
            {
                // If the constructor throws, m_current stays null and the next access to Current
                // tries again.
                if (m_current == null)
                {
                    m_current = new ErrorLogBrokerFactory();
                }

                return m_current;
            }
        }
        
        public bool Error
        {
            get { return m_error; }
        }

        public ErrorLogBrokerFactory()
        {
            // Check connection to database

            if (DatabaseBrokerFactory.Current.RobView.GetBrokerStatus() == DatabaseBrokerStatus.Error)
            {
                m_error = true;
                // Returning here leaves m_errorLogBroker null, so GetErrorLogBroker returns null.
                return;
            }

            TableStatus status = DatabaseBrokerFactory.Current.RobView.CheckForTable(new ErrorLogTableCheckerHelper());

            if (status == TableStatus.Missing)
            {
                DatabaseBrokerFactory.Current.RobView.CreateTable(new ErrorLogTableCheckerHelper());
            }

            // create the default
            m_errorLogBroker = new SqlErrorLogBroker();

            // The status check runs only for a table that already existed, so a table created just
            // above is not checked. GetStatus returns null when its query fails or yields no row.
            if (status == TableStatus.Exist)
            {
                if (m_errorLogBroker.GetStatus() == null)
                {
                    m_error = true;
                }
            }
        }

        public IErrorLogBroker GetErrorLogBroker()
        {
            return m_errorLogBroker;
        }
    }
}
