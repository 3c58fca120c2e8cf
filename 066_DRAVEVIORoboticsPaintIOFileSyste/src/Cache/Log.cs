/*
 * Static logging front end for the cache code; it forwards to Logging.Log and adds switches for
 * debug output.
 */
using DRAVEVIO.Robotics.Paint.Logging;
using System;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
    public class Log
    {

        private static bool _showDebugMessages = true;
        static bool m_test = false;

        public static bool ShowDebugMessages
        {
            get
            {
                return _showDebugMessages;
            }
            set
            {
                _showDebugMessages = value;
            }
        }

        public static bool Test
        {
            get { return m_test; }
            set { m_test = value; }
        }

        public static void DebugMessage(string source, string message)
        {
            // Passing null as the params array leaves args null, so the message is printed
            // unformatted and braces in it are harmless in test mode.
            DebugMessage(source, message, null);
        }

        public static void DebugMessage(string source, string message, params object[] args)
        {
            // In test mode, debug messages go to the console and ShowDebugMessages is ignored.
            // Otherwise they reach the logger only while ShowDebugMessages is true, which is the
            // default.
            if (m_test)
            {
                Console.WriteLine(args == null ? message : string.Format(message, args));
            }
            else
            {
                if (_showDebugMessages)
                {
                    Logging.Log.Msg(Logging.Log.Severity.Debug, source, message, args);
                }
            }
        }
        public static void InfoMessage(string source, string message)
        {
            InfoMessage(source, message, null);
        }

        public static void InfoMessage(string source, string message, params object[] args)
        {
            // Info and error messages bypass both switches.
            Logging.Log.Msg(Logging.Log.Severity.Info, source, message, args);
        }

        internal static void ErrorMessage(string source, string message)
        {
            Logging.Log.Msg(Logging.Log.Severity.Error, source, message);
        }

        internal static void ErrorMessage(string source, string message, Exception ex)
        {
            // The exception is logged first, then the message as a separate error entry.
            Logging.Log.Exception(ex);
            ErrorMessage(source, message);
            
        }

    }
}
