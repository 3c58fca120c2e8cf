/*
 * Forwards log entries to the application's internal logger under the source "EventLog", with the
 * location prefixed to the message.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;


namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLog
{
    class RobViewLogger:ILogWriter
    {
        /// <summary>
        /// Internal constructor, so only code in this assembly, such as Log, can create one.
        /// </summary>
        internal RobViewLogger() { }

        #region ILogWriter Members

        public void Write(string location, string message, Exception ex, Severity severity)
        {
            if(ex != null)
            {
                // The location and message become part of the format string, and the exception
                // fills its {0} placeholder.
                Logger.Internal.LogMessage(severity, "EventLog", location + ": " + message + ", Exception: {0}", ex);
            }
            else
            {
                Logger.Internal.LogMessage(severity, "EventLog", location + ": " + message);
            }
        }

        public void Write(string location, string message, Severity sev)
        {
            Logger.Internal.LogMessage(sev, "EventLog", location + ": " + message);
        }

        public void Write(Exception ex)
        {
            Logger.Internal.LogException(ex);
        }

        #endregion
    }
}
