using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.ChangeLog;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Internals
{
    /// <summary>
    /// For use by plugin base classes etc. to read to host process internal states
    /// </summary>
    internal interface IInternals
    {
        /// <summary>
        /// The host GUI interface
        /// </summary>
        IGUIInternal GUIInternal { get; }

        /// <summary>
        /// Log a list of changes made during this operation
        /// </summary>
        /// <param name="entries">List of change log entries</param>
        void LogUserChange(List<ChangeLogEntry> entries);
    }
}
