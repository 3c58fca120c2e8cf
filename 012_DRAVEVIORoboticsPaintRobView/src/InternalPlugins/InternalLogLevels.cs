using DRAVEVIO.Robotics.Paint.Logging;

namespace DRAVEVIO.Robotics.Paint.RobView.InternalPlugins
{
    /// <summary>
    /// The internal log grid's severity column holds the Log.Severity value as an int; the grid
    /// view reads it as the kind of log item.
    /// </summary>
    internal enum ItemType
    {
        Event = Log.Severity.Info,
        Warning = Log.Severity.Warning,
        Error = Log.Severity.Error,
        Audit = Log.Severity.Debug
    }

    /// <summary>
    /// The same column read as a log level by the message column's cells.
    /// </summary>
    internal enum LogLevelEnum
    {
        Information = Log.Severity.Info,
        Warning = Log.Severity.Warning,
        Error = Log.Severity.Error,
        System = Log.Severity.Debug
    }
}
