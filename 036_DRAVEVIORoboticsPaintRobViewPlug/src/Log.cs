/*
 * Holds one shared Log whose writer Configure picks from a LogWriterTypes value, and forwards
 * every Write overload to that ILogWriter. Where an overload lacks a location, message or
 * exception, it passes an empty string or null in its place. If Configure was never called,
 * Current reports this to the internal logger and falls back to a console writer.
 */
using DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using System;


namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLog
{
    public class Log
    {
        private static Log current;
        private ILogWriter logWriter;
        /// <summary>
        /// Private, so instances come only from Configure; a type value that matches none of the
        /// three cases leaves logWriter null.
        /// </summary>
        private Log(LogWriterTypes type)
        {
            switch (type)
            {
                case LogWriterTypes.TextFileLog:
                    logWriter = new TextFileLog();
                    break;
                case LogWriterTypes.Console:
                    logWriter = new ConsoleLog();
                    break;
                case LogWriterTypes.RobView:
                    logWriter = new RobViewLogger();
                    break;
                default: 
                    break;
            }
        }

        public static void Configure(LogWriterTypes type)
        {
            // Each call replaces the shared instance, so later writes made through Current go to
            // the new writer.
            current = new Log(type);
        }

        public static Log Current
        {
            get
            {
                if(current == null)
                {
                    Logger.Internal.LogMessage(Severity.Error, "EventLog", "the internal errorlog in eventlog was not configured");
                    Configure(LogWriterTypes.Console);   
                }
                return current;
            }
        }

        public void Write(Exception ex)
        {
            logWriter.Write(ex);
        }

        public void Write(Exception ex, Severity severity)
        {
            string location = "";
            string errorMsg = "";
            // The exception's Source becomes the message and its TargetSite text becomes the
            // location; a null property leaves that part empty.
            if (ex.Source != null)
                errorMsg = ex.Source;
            if (ex.TargetSite != null)
                location = ex.TargetSite.ToString();
            logWriter.Write(location, errorMsg, ex, severity);
        }

        public void Write(string location, Exception ex, Severity severity)
        {
            logWriter.Write(location, null, ex, severity);
        }

        public void Write(string location, string message, Severity severity)
        { logWriter.Write(location, message, null, severity); }

        public void Write(string location, string message, Exception ex, Severity severity)
        {
            logWriter.Write(location, message, ex, severity);
        }
    }
}
