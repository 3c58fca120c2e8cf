using System;

using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.Logging.Log4Net;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger
{
    /// <summary>
    /// Use the Internal class when just logging something internally it will not be visible in the GUI
    /// this is used as an helper for RobView developers to log when something goes wrong internally.
    /// <para>Use this to log internal messages</para>
    /// </summary>
    public static class Internal
    {
        /// <summary>
        /// The first use of the internal log starts the internal log file.
        /// </summary>
        static Internal()
        {
            Log4NetLog.Start();
        }

        /// <summary>
        /// Logs a message with given <paramref name="severity"/> to the
        /// internal log, thus describing something internallgy that is happening in RobView
        /// </summary>
        /// <param name="severity">The severity (importance) of the log message</param>
        /// <param name="source">Source of the log message</param>
        /// <param name="message">The message to log</param>
        /// <param name="args">Formatted using following <see cref="string.Format(System.String,System.Object[])"/></param>
        public static void LogMessage(Severity severity, string source, string message, params object[] args)
        {
            // The format arguments are passed through unchanged, so formatting follows Log.Msg.
            Log.Msg((Log.Severity)severity, source, message, args);
        }

        /// <summary>
        /// Method for logging an <see cref="Exception"/>
        /// </summary>
        /// <param name="ex">The <see cref="Exception"/> to log</param>
        public static void LogException(System.Exception ex)
        {
            Log.Exception(ex);
        }

        /// <summary>
        /// Method for logging an <see cref="Exception"/> with given <see cref="Severity"/>
        /// </summary>
        /// <param name="ex">Te <see cref="Exception"/> to log</param>
        /// <param name="severity">The <see cref="Severity"/> of the exception</param>
        public static void LogException(System.Exception ex, Severity severity)
        {
            Log.Exception(ex, (Log.Severity)severity);
        }

        /// <summary>
        /// Logs an information message to the internal log file 
        /// this is not visible in the GUI 
        /// </summary>
        /// <param name="source">Message caller id</param>
        /// <param name="message">Message</param>
        public static void LogInformationMessage(string source, string message)
        {
            // Passing null as args supplies a null params array, not an array holding one null.
            LogInformationMessage(source, message, null);
        }
        /// <summary>
        /// Logs an information message to the internal log file 
        /// this is not visible in the GUI 
        /// </summary>
        /// <param name="source">Message caller id</param>
        /// <param name="message">Message</param>
        /// <param name="args">Values that will be put into the message, format: {0} {1} {2} ...</param>
        public static void LogInformationMessage(string source, string message, params object[] args)
        {
            LogMessage(Severity.Info, source, message, args);
        }

        /// <summary>
        /// Logs a warning message to the internal log file 
        /// this is not visible in the GUI 
        /// </summary>
        /// <param name="source">Message caller id</param>
        /// <param name="message">Message</param>
        public static void LogWarningMessage(string source, string message)
        {
            // The null args reach Log.Msg as a null array, not as a single null argument.
            LogWarningMessage(source, message, null);
        }
        /// <summary>
        /// Logs a warning message to the internal log file 
        /// this is not visible in the GUI 
        /// </summary>
        /// <param name="source">Message caller id</param>
        /// <param name="message">Message</param>
        /// <param name="args">Values that will be put into the message, format: {0} {1} {2} ...</param>
        public static void LogWarningMessage(string source, string message, params object[] args)
        {
            LogMessage(Severity.Warning, source, message, args);
        }

        /// <summary>
        /// Logs a debug message to the internal log file 
        /// this is not visible in the GUI 
        /// </summary>
        /// <param name="source">Message caller id</param>
        /// <param name="message">Message</param>
        public static void LogDebugMessage(string source, string message)
        {
            // The null args reach Log.Msg as a null array, not as a single null argument.
            LogDebugMessage(source, message, null);
        }
        /// <summary>
        /// Logs a debug message to the internal log file 
        /// this is not visible in the GUI 
        /// </summary>
        /// <param name="source">Message caller id</param>
        /// <param name="message">Message</param>
        /// <param name="args">Values that will be put into the message, format: {0} {1} {2} ...</param>
        public static void LogDebugMessage(string source, string message, params object[] args)
        {
            LogMessage(Severity.Debug, source, message, args);
        }

        /// <summary>
        /// Logs an exception to the internal log file 
        /// this is not visible in the GUI 
        /// </summary>
        /// <param name="ex">The error to be logged set severity to Debug so this is only logged to the log file </param>
        public static void LogExceptionAsDebug(System.Exception ex)
        {
            // Debug severity keeps the exception to the log file only.
            LogException(ex, Severity.Debug);
        }
    }
}
