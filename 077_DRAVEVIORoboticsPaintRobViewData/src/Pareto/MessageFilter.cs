/*
 * Immutable pair of a message source and number; ParetoDataCollection excludes rows that match a
 * filter's number and either its source or the source "*", which matches any source.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Pareto
{
    public class MessageFilter:IEventLogMessageFilter
    {
        #region Class Variables

        string m_source;
        int m_number;
        #endregion

        #region IEventLogMessageFilter Members

        public MessageFilter(string source,int number)
        {
            m_number = number;
            m_source = source;

        }
        public string Source
        {
            get
            {
                return m_source;
            }
        }

        public int Number
        {
            get
            {
                return m_number;
            }
        }
        #endregion
    }
}
