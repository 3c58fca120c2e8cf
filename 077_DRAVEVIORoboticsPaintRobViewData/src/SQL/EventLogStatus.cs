/*
 * Holds the row count and size figure that GetEventLogStatus reads from sp_spaceused. Both values
 * are set once in the constructor and returned by RowCount and SizeKb, and (0, 0) stands for an
 * unavailable database.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.SQL
{
    internal class EventLogStatus : IEventLogStatus, ITableStatus
    {
        public EventLogStatus(int rowCount, decimal sizeMB)
        {
            m_rowCount = rowCount;
            m_sizeMB  = sizeMB;
        }

        #region Implementation of IEventLogStatus

        public int RowCount
        {
            get
            {
                return m_rowCount;
            }
        }

        public decimal SizeKb
        {
            get
            {
                return m_sizeMB;
            }
        }

        #endregion

        private int m_rowCount;
        private decimal m_sizeMB;
    }

}
