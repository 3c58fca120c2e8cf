namespace DRAVEVIO.Robotics.Paint.RobView.Database
{
    /// <summary>
    /// Status of the database service.
    /// </summary>
    internal enum DatabaseServiceStatus
    {
        /// <summary>
        /// Only Missing and Unknown change the operator message when the database cannot be
        /// reached.
        /// </summary>
        Running = 0,
        Stopped = 1,
        Missing = 2,
        Unknown = 3
    }
}
