namespace DRAVEVIO.Robotics.Paint.RobView.Database
{
    /// <summary>
    /// Result of checking for a table.
    /// </summary>
    public enum TableStatus
    {
        /// <summary>
        /// The table exists.
        /// </summary>
        Exist = 0,

        /// <summary>
        /// The table is missing.
        /// </summary>
        Missing = 1,

        /// <summary>
        /// The table could not be checked.
        /// </summary>
        Error = 2,

        /// <summary>
        /// The table exists, but one of its indexes is missing.
        /// </summary>
        MissingIndexes = 3
    }
}
