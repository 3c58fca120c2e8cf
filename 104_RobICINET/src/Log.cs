/*
 * Static fan-out of library log calls to every registered LogWriter. With none registered, logging
 * does nothing.
 */
using System;
using System.Collections.Generic;

namespace RobICI.NET
{
    public class Log
    {
        /// <summary>
        /// Writers cannot be unregistered; one registered twice is called twice.
        /// </summary>
        static List<LogWriter> _loggers = new List<LogWriter>();

        public static void RegisterLogger(LogWriter logger)
        {
            _loggers.Add(logger);
        }

        internal static void LogException(Exception ex)
        {
            foreach (var item in _loggers)
            {
                item.LogException(ex);
            }
        }

        internal static void LogMessage(String title , String message , params object [] args)
        {
            foreach (var item in _loggers)
            {
                item.LogMessage(title ,message,args);
            }
        }
    }

    /// <summary>
    /// Sink to implement and pass to RegisterLogger.
    /// </summary>
    public abstract class LogWriter
    {
        public abstract void LogException(Exception ex);
        public abstract void LogMessage(String title, String message, params object[] args);
    }
}
