using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.ErrorLog
{
    /// <summary>
    /// Errorlog Messages
    /// </summary>
    public interface IErrorLogMessage
    {
        /// <summary>
        /// Unique number representing this error log message
        /// </summary>
        int ErrorLogMessageId { get; }
        /// <summary>
        /// Timestamp that represents when the message was sent (Client time)
        /// </summary>
        DateTime TimeStamp { get; }
        /// <summary>
        /// Where the error log messge came from (class or module name)
        /// </summary>
        string Source { get; }
        /// <summary>
        /// Error log message itself
        /// </summary>
        string Message { get; }
        /// <summary>
        /// Defines the severity of the error log message
        /// </summary>
        int Severity { get; }
    }
}
