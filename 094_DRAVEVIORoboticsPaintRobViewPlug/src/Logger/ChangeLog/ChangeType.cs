namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.ChangeLog
{
    /// <summary>
    /// Enumeration of change type
    /// </summary>
    public enum ChangeType
    {
        /// <summary>
        /// The kind of change recorded in a change log entry.
        /// </summary>
        File, 
        Data
    }
}
