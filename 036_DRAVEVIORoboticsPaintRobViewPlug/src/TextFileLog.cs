/*
 * Appends log entries to a text file at a fixed path, opening, writing and closing the file on
 * each call. Each entry has a location line, the message, and an optional third line.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;


namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLog
{
    class TextFileLog :ILogWriter
    {
        string logFile = @"c:\tmp\logfile.txt";
        #region ILogWriter Members

        public void Write(string location, string message, Exception ex, Severity severity)
        {
            string errorMsg = "";
            if (ex != null)
                errorMsg = ex.Message + " \nSTACK Trace:\n" + ex.StackTrace;
            // The exception's message and stack trace become the third line; without an exception
            // that text is empty and the line is omitted.
            WriteToFile(message, location, errorMsg);
        }

        public void Write(string location, string message, Severity sev)
        {
            // Here the severity name takes the place of the third line.
            WriteToFile(message, location, sev.ToString());
        }

        private void WriteToFile(string message, string location, string errorMsg)
        {
            StreamWriter sw = new StreamWriter(logFile, true);
            sw.WriteLine("Error in: " + location);
            sw.WriteLine(message);
            if (errorMsg != "")
                sw.WriteLine(errorMsg);
            sw.Flush();
            sw.Close();
        }

        public void Write(Exception ex)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }
}
