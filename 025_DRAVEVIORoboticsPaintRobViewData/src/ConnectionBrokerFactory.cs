/*
 * Gives lazy singleton access to connection brokers. The RobView broker is taken from
 * DatabaseBrokerFactory's RobView database broker, so the first read triggers the service check
 * and database setup there.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Database
{
    public class ConnectionBrokerFactory
    {
        private static ConnectionBrokerFactory m_current = null;
        private static object lockObject = new object();

        public static ConnectionBrokerFactory Current
        { 
            get
            {
                if (m_current == null)
                {
                    m_current = new ConnectionBrokerFactory();
                }
                return m_current;
            }
        }

        public IConnectionBroker RobView
        {
            get
            {
                // Each read goes through DatabaseBrokerFactory's locked, lazily built broker.
                return DatabaseBrokerFactory.Current.RobView.ConnectionBroker;
            }
        }

        public IConnectionBroker RobViewFs
        {
            get
            {
                return null;
            }
        }
    }
}
