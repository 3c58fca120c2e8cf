using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLog
{
    /// <summary>
    /// A destination for the event logger's own messages; Log.Configure picks one by LogWriterTypes.
    /// </summary>
    public interface ILogWriter
    {
        void Write(string location, string message, Exception ex, Severity severity);

        void Write(string location, string message, Severity sev);

        void Write(Exception ex);
    }

    /// <summary>
    /// The writers Log.Configure can choose.
    /// </summary>
    public enum LogWriterTypes
    {
        TextFileLog,
        Console,
        RobView
    }
}
