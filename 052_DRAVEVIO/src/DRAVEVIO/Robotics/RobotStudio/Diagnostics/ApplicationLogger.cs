using System;
using System.Diagnostics;
using API = RobotStudio.API.Internal;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.RobotStudio.Diagnostics
{
    /// <summary>
    /// An API to the application-wide diagnostics logger for RobotStudio. 
    /// </summary>
    public sealed class ApplicationLogger
    {
        /// <summary>
        /// Holds hashes of stack-trace text, not of exceptions. It is never cleared and is not
        /// synchronized, so it grows with each distinct trace and is not safe to use from several
        /// threads at once.
        /// </summary>
        static HashSet<int> _exceptionHashes = new HashSet<int>();

        /// <summary>
        /// Don't create instances of this class
        /// </summary>
        /// <exception cref="System.InvalidOperationException"/>
        public ApplicationLogger()
        {
            // The class has only static members; this public constructor exists only to fail at
            // run time.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Gets the current log file path
        /// </summary>
        public static string CurrentLogFile
        {
            get { return API.UsageLogger.CurLogFilePath; }
        }

        /// <summary>
        /// Log the start and end of a thread
        /// </summary>
        /// <param name="thread">The name of the thread</param>
        /// <param name="start">True if the thread has started, False if it has ended</param>
        public static void LogThread(string thread, bool start)
        {
            // Every entry is a string array whose first element tags the kind of record, for
            // example "ThreadStart" or "ApiInfo".
            API.UsageLogger.Log(new string[] { start ? "ThreadStart" : "ThreadEnd", thread });
        }

        /// <summary>
        /// Log information
        /// </summary>
        /// <param name="message">The information to log</param>
        public static void LogInfo(string message)
        {
            API.UsageLogger.Log(new string[] { "ApiInfo", message });
        }

        /// <summary>
        /// Log state
        /// </summary>
        /// <param name="state">The state to log</param>
        /// <param name="message">The state description</param>
        public static void LogState(string state, string message)
        {
            API.UsageLogger.Log(new string[] { "ApiState", state, message });
        }

        /// <summary>
        /// Log an error
        /// </summary>
        /// <param name="message">The error description</param>
        public static void LogError(string message)
        {
            API.UsageLogger.LogError(new string[] { message });
        }

        /// <summary>
        /// Log an exception
        /// </summary>
        /// <param name="ex">The exception</param>
        /// <examples>
        /// This is how to log and handle exceptions. 
        /// <code>
        /// <![CDATA[
        ///	try
        ///		{
        ///			... // some code that is likely to cause exceptions ...
        ///		}
        ///		catch (Exception ex)
        ///		{
        ///			ApplicationLogger.LogException(ex);  // log the exception
        ///			...  // also perform cleanups here
        ///		}
        /// ]]>
        ///   </code>
        /// </examples>
        public static void LogException(Exception ex)
        {
            LogException(ex, true);
        }

        /// <summary>
        /// Log an exception with an option specifying if it should be output to the UI
        /// </summary>
        /// <param name="ex">The exception</param>
        /// <param name="toOutput">Specifies if the exception should be output to the UI</param>
        public static void LogException(Exception ex, bool toOutput)
        {
            // ex.Message is read here, so a null exception throws before anything is logged.
            LogException("Exception: "+ex.Message, ex, toOutput);
        }

        /// <summary>
        /// Log an exception. A more descriptive message will be written to the output window.
        /// </summary>
        /// <param name="message">A detailed description of the exception</param>
        /// <param name="ex">The exceptino</param>
        public static void LogException(string message, Exception ex)
        {
            LogException(message, ex, true);
        }

        /// <summary>
        /// Log an exception with an option specifying if it should be output to the UI. 
        /// A more descriptive message will be written to the output window
        /// in case of <paramref name="toOutput"/> is set to true.
        /// </summary>
        /// <param name="message">A detailed description of the exception</param>
        /// <param name="ex">The exceptino</param>
        /// <param name="toOutput">Specifies if the exception should be output to the UI</param>
        public static void LogException(string message, Exception ex, bool toOutput)
        {
            // The usage log always receives the exception; toOutput only controls the output
            // window message.
            API.UsageLogger.LogException(ex, toOutput);
            if (toOutput)
            {
                // An empty or null message is replaced with "Exception: " followed by the
                // exception message.
                if (string.IsNullOrEmpty(message))
                {
                    message = "Exception: " + ex.Message;
                }
                var v = new ExceptionLogMessage(message, ex);
                Logger.AddMessage(v);
            }
        }

        /// <summary>
        /// Log an exception only if it has not been logged before. A more descriptive message 
        /// will be written to the output window
        /// in case of <paramref name="toOutput"/> is set to true.
        /// </summary>
        /// <param name="message">A detailed description of the exception</param>
        /// <param name="ex">The exceptino</param>
        /// <param name="toOutput">Specifies if the exception should be output to the UI</param>
        public static void LogExceptionOnce(string message, Exception ex, bool toOutput)
        {
            // Passing false builds the trace without file and line info, so the key depends only
            // on the frame method names.
            StackTrace st = new StackTrace(ex, false);
            var hash = st.ToString().GetHashCode();
            // Two different exceptions thrown from the same frames share a key, so only the first
            // one is logged even if the messages differ. Hash collisions can also suppress an
            // unrelated exception.
            if (_exceptionHashes.Contains(hash))
            {
                return;
            }
            // The hash is recorded before logging, so if logging throws, this exception is still
            // treated as already logged.
            _exceptionHashes.Add(hash);
            LogException(message, ex, toOutput);
        }

        /// <summary>
        /// Log an exception only if it has not been logged before. 
        /// </summary>
        /// <param name="ex">The exceptino</param>
        /// <param name="toOutput">Specifies if the exception should be output to the UI</param>
        public static void LogExceptionOnce(Exception ex, bool toOutput)
        {
            LogExceptionOnce("Exception: "+ex.Message, ex, toOutput);
        }    
    }
}
