using System;

namespace DRAVEVIO.Robotics.RobApi2
{
    /// <summary>
    /// Log sink of this library. The host derives from it; creating an instance registers it, and
    /// every message of the library goes to the instance created last. Before one exists,
    /// messages are dropped.
    /// </summary>
    public abstract class Logger
    {
        private static Logger _current;

        protected Logger()
        {
            _current = this;
        }

        protected abstract void intLogDebugMessage(string source, string message);

        protected abstract void intLogException(Exception ex);

        protected abstract void intLogMessage(int severity, string source, string message, params object[] args);

        /// <summary>
        /// Every debug level goes to the debug sink.
        /// </summary>
        internal static void LogDebugMessage(string source, string message, Severity severity = Severity.Debug)
        {
            _current?.intLogDebugMessage(source, message);
        }

        internal static void LogException(Exception ex)
        {
            _current?.intLogException(ex);
        }

        internal static void LogMessage(Severity severity, string source, string message, params object[] args)
        {
            _current?.intLogMessage((int)severity, source, message, args);
        }
    }
}
