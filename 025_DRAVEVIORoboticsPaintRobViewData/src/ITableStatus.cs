namespace DRAVEVIO.Robotics.Paint.RobView.Database
{
    /// <summary>
    /// Size information of a table.
    /// </summary>
    public interface ITableStatus
    {
        /// <summary>
        /// Number of rows in the table.
        /// </summary>
        int RowCount { get; }

        /// <summary>
        /// Size of the table in kilobytes.
        /// </summary>
        decimal SizeKb { get; }
    }
}
