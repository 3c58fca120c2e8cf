using System;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
    /// <summary>
    /// It works as a wrapper to the log system.
    /// </summary>
    /// <remarks>
    /// It contains methods to add debug messages and errormessages to
    /// the logsystem.
    /// </remarks>
    public class Log
    {
        /// <summary>
        /// Static state, so these settings apply to every caller in the process.
        /// </summary>
        private static bool _showDebugMessages = false;
        static bool m_test = false;
        
        /// <summary>
        /// Activates the debugmessages. Debugmessages are disabeled by default.
        /// </summary>
        public static bool ShowDebugMessages
        {
            get { return _showDebugMessages; }
            set { _showDebugMessages = value; }
        }

        public static bool Test
        {
            get { return m_test; }
            set { m_test = value; }
        }

        /// <summary>
        /// Prints messages to the logsystem.
        /// </summary>
        /// <param name="source">The Source of the message.</param>
        /// <param name="message">The message to the log.</param>
        public static void DebugMessage(string source, string message)
        {
            DebugMessage(source, message, null);
        }

        /// <summary>
        /// Prints debug messages to the logsystem.
        /// </summary>
        /// <param name="source">The Source of the message.</param>
        /// <param name="message">The message to the log.</param>
        /// <param name="args">Extra arguments will be attached to the message.</param>
        public static void DebugMessage(string source, string message, params Object[] args)
        {
            // In test mode messages go to the console even when debug output is off, and they
            // never reach the log system.
            if (m_test)
            {
                // With no arguments the message is printed as is, so braces in it need no
                // escaping.
                Console.WriteLine(args == null ? message : string.Format(message, args));
                return;
            }

           
            // Debug messages are dropped unless ShowDebugMessages has been set.
            if (_showDebugMessages)
            {
                DRAVEVIO.Robotics.Paint.Logging.Log.Msg(Paint.Logging.Log.Severity.Info, source, message, args);
            }
        }

        /// <summary>
        /// Forwards to the overload below, which discards the message.
        /// </summary>
        public static void InfoMessage(string source, string message)
        {
            InfoMessage(source, message, null);
        }

        /// <summary>
        /// Accepts info messages; they are not logged.
        /// </summary>
        /// <param name="source">The Source of the message.</param>
        /// <param name="message">The message to the log.</param>
        /// <param name="args">Extra arguments will be attached to the message.</param>
        public static void InfoMessage(string source, string message, params Object[] args)
        {
        }
        /// <summary>
        /// Error messages will be logged to the logsystem.
        /// </summary>
        /// <param name="source">Sets the prefix of the message.</param>
        /// <param name="message">The message itself.</param>
        internal static void ErrorMessage(string source, string message)
        {
            DRAVEVIO.Robotics.Paint.Logging.Log.Msg(Paint.Logging.Log.Severity.Error, source, message);
        }

        /// <summary>
        /// Error messages will be logged to the logsystem together with the exception.
        /// </summary>
        /// <param name="source">Sets the prefix of the message.</param>
        /// <param name="message">The message.</param>
        /// <param name="ex">The exception to log.</param>
        internal static void ErrorMessage(string source, string message, Exception ex)
        {
            // The exception is logged first, then the message, as two separate entries.
            DRAVEVIO.Robotics.Paint.Logging.Log.Exception(ex);
            ErrorMessage(source, message);
        }
    }
}
