/*
 * Writes log entries to the console as an ILogWriter. Each overload prints a location header, then
 * the message, and then severity or exception details depending on the overload.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;


namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLog
{
    class ConsoleLog:ILogWriter
    {
        #region ILogWriter Members

        public void Write(string location, string message, Exception ex, Severity severity)
        {
            Console.WriteLine("Error in: " + location);
            Console.WriteLine(message);
            if (ex != null)
                Console.WriteLine(ex.Message + " \nSTACK Trace:\n" + ex.StackTrace);
        }

        public void Write(string location,string message, Severity sev)
        {
            Console.WriteLine("Error in: " + location);
            Console.WriteLine("Severity: " + sev.ToString());
            Console.WriteLine(message);
        }

        public void Write(Exception ex)
        {
            // Only the exception message is printed here, with no location, severity or stack
            // trace.
            Console.WriteLine(ex.Message);
        }

        #endregion
    }
}
