namespace DRAVEVIO.Robotics.Paint.RobView.Database
{
    /// <summary>
    /// Database broker status.
    /// </summary>
    public enum DatabaseBrokerStatus
    {
        /// <summary>
        /// Database is running, sqlserver is up and database is online.
        /// Possible Tables can't be created. Use double check for this.
        /// </summary>
        Running,

        /// <summary>
        /// Database is available, but missing tables can not be created.
        /// </summary>
        UnableToCreateTables,

        /// <summary>
        /// Database is down completly. Not tables can be created.
        /// </summary>
        Error
    }
}
