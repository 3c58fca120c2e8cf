/*
 * Fans log messages out to a process-wide list of LoggerListener objects and passes the severity
 * to them as an int. With no listeners registered, messages are simply dropped.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{

	public class Logger
	{


		/// <summary>
		/// Shared by all callers. Adding the same listener twice delivers each message twice, and
		/// RemoveLogger removes only one occurrence.
		/// </summary>
		static List<LoggerListener> _loggers = new List<LoggerListener>();

		public static void AddLogger(LoggerListener logger)
		{
			_loggers.Add(logger);
		}

		public static void RemoveLogger(LoggerListener logger)
		{
			_loggers.Remove(logger);
		}




		internal static void LogDebugMessage(string source, string message, Severity severity = Severity.Debug)
		{
			Logger.LogMessage(severity, source, message, null);
		}

		internal static void LogDebugLevel2Message(string source, string message, Severity severity = Severity.DebugLevel2)
		{
			Logger.LogMessage(severity, source, message, null);
		}

		internal static void LogException(Exception ex)
		{
			Logger.LogMessage(Severity.Warning, "Exception", ex.Message + " " + ex.StackTrace, null);
		}

		internal static void LogMessage(Severity severity, string source, string message, params object[] args)
		{

			string str = message;
			// The helpers pass null, so text containing braces is sent unformatted. A call with no
			// trailing arguments gets an empty array instead, so its message still goes through
			// String.Format.
			if (args != null)
			{
				str = String.Format(message, args);
			}
			_loggers.ForEach(ll => ll.LogMessage((int)severity, source, str));


		}

		internal static void LogExceptionAsDebug(Exception ex)
		{
			Logger.LogMessage(Severity.Debug,
				"Exception",
				ex.Message + " " + ex.StackTrace, null);
		}


	}
}
