namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.ChangeLog
{
    /// <summary>
    /// Type of performed change
    /// </summary>
    public enum FileChangeType
    {
        /// <summary>
        /// The kind of file operation recorded in a file change log entry.
        /// </summary>
        Change,
        Delete,
        Rename
    }
}
