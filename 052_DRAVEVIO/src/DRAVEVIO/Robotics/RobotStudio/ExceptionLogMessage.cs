using System;

namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// A log message about an exception: an error whose detailed text is the exception.
    /// </summary>
    public class ExceptionLogMessage : LogMessage
    {
        public ExceptionLogMessage(string text, Exception exception)
          : this(text, string.Empty, exception)
        {
        }

        public ExceptionLogMessage(string text, string category, Exception exception)
          : base(text, category, exception?.ToString() ?? string.Empty, LogMessageSeverity.Error)
        {
            Exception = exception;
        }

        /// <summary>
        /// Gets the exception the message tells of.
        /// </summary>
        public Exception Exception { get; private set; }
    }
}
