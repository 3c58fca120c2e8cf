/*
 * Carries a database size in kilobytes, fixed when it is built. It answers whether the database is
 * running by asking the service controller again on every read.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Database
{
    public class DatabaseStatus : DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Database.IStatus
    {
        private decimal m_sizeKb;

        public DatabaseStatus(decimal sizeKb)
        {
            m_sizeKb = sizeKb;
        }

        public bool DatabaseRunning
        {
            get 
            {
                if (ConnectionBrokerFactory.Current == null)
                {
                    return false;
                }

                // Only a Running service counts; Missing, Stopped and Unknown all give false.
                if (DatabaseService.GetStatus() != DatabaseServiceStatus.Running)
                {
                    return false;
                }
                return true;
            }
        }

        public decimal SizeKb
        {
            get { return m_sizeKb; }
        }
    }
}
