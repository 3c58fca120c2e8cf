/*
 * Adds debug-only and developer-build-only messages to the application log, and defines a log
 * message that runs a callback when it is activated in the log. One static handler on
 * Logger.MessageActivated serves all LogMessageWithAction instances. It is attached by the static
 * constructor before the first such message exists, recognizes its own messages by type, marks the
 * event handled and runs the stored action.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using DRAVEVIO.Robotics.RobotStudio.Diagnostics;

namespace DRAVEVIO.Robotics.RobotStudio
{
    public static class InternalLogger
    {
        /// <summary>
        /// Calls to this method are removed at compile time from callers built without DEBUG, so
        /// the text argument is not even evaluated there.
        /// </summary>
        [Conditional("DEBUG")]
        public static void AddDebugMessage(string text, LogMessageSeverity severity = LogMessageSeverity.Information)
        {
            var msg = new LogMessage(text, "Debug", severity);
            Logger.AddMessage(msg, false);
        }
        
        public static void AddDeveloperMessage(string text, LogMessageSeverity severity = LogMessageSeverity.Information)
        {
            // A null tag or any tag other than Developer returns here, so only Developer builds
            // log these messages.
            if (ApiConfiguration.BuildTag != "Developer")
                return;
            var msg = new LogMessage(text, "Debug", severity);
            Logger.AddMessage(msg, false);
        }
    }

    public class LogMessageWithAction : LogMessage
    {
        private Action _activationAction;
        static LogMessageWithAction()
        {
            Logger.MessageActivated += Logger_MessageActivated;
        }

        public LogMessageWithAction(string text, LogMessageSeverity severity, Action activationAction) : base(text, severity)
        {
            _activationAction = activationAction;
        }

        static void Logger_MessageActivated(object sender, LogMessageActivatedEventArgs e)
        {
            var msg = e.Message as LogMessageWithAction;
            // Messages of other types, or ones created with a null action, are left unhandled for
            // other subscribers.
            if (msg != null && msg._activationAction != null)
            {
                e.Handled = true;
                // An exception from the action is logged instead of propagating into the logger's
                // event raising.
                try
                {
                    msg._activationAction();
                }
                catch (Exception ex)
                {
                    ApplicationLogger.LogException(ex, false);
                }
            }
        }
    }
}
