namespace DRAVEVIO.Robotics.Paint.RobView.Database.ErrorLog
{
    /// <summary>
    /// Status for the error log.
    /// </summary>
    public class ErrroLogStatus : IErrorLogStatus, ITableStatus
    {
        /// <summary>
        /// Immutable once built; values come from the sp_spaceused result.
        /// </summary>
        private int m_rowCount;
        /// <summary>
        /// Kilobytes as a number, with the "KB" suffix from sp_spaceused already removed.
        /// </summary>
        private decimal m_sizeKb;

        /// <summary>
        /// Creates the status.
        /// </summary>
        /// <param name="rowCount">Number of rows in table.</param>
        /// <param name="sizeKb">Data size in kb.</param>
        public ErrroLogStatus(int rowCount, decimal sizeKb)
        {
            m_rowCount = rowCount;
            m_sizeKb = sizeKb;
        }

        /// <summary>
        /// Number of rows in table.
        /// </summary>
        public int RowCount
        {
            get { return m_rowCount; }
        }

        /// <summary>
        /// Data size in kb.
        /// </summary>
        public decimal SizeKb
        {
            get { return m_sizeKb; }
        }
    }
}
