using System;
using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.Logging.Log4Net;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;


namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger
{
    /// <summary>
    /// Use the Operator operator when trying to log a message to the Operator log in RobView.
    /// All messages will be shown in the MessageViewer GUI in RobView.
    /// </summary>
    public static class Operator
    {
        /// <summary>
        /// Logs a message with given <paramref name="severity"/> and <paramref name="source"/>.
        /// </summary>
        /// <param name="severity">The severity (importance) of the log message</param>
        /// <param name="source">Source of the log message</param>
        /// <param name="message">The message to log</param>
        /// <param name="args">Formatted using following <see cref="string.Format(System.String,System.Object[])"/></param>
        public static void LogMessage(Severity severity, string source, string message, params object[] args)
        {
            // Messages are silently dropped until the host internals and the GUI part exist.
            if (RobView.Internals != null && RobView.Internals.GUIInternal != null)
            {
                RobView.Internals.GUIInternal.LogOperatorMessage(severity, source, message, args);
            }
        }
        /// <summary>
        /// Logs a message with given <paramref name="severity"/> and <paramref name="source"/>.
        /// </summary>
        /// <param name="forceShow">Force the OperatorMessage log to make itself visible reqardless of operator settings</param>
        /// <param name="severity">The severity (importance) of the log message</param>
        /// <param name="source">Source of the log message</param>
        /// <param name="message">The message to log</param>
        /// <param name="args">Formatted using following <see cref="string.Format(System.String,System.Object[])"/></param>
        public static void LogMessage(bool forceShow, Severity severity, string source, string message, params object[] args)
        {
            // Same as the other overload: messages are silently dropped when the GUI is not
            // available.
            if (RobView.Internals != null && RobView.Internals.GUIInternal != null)
            {
                RobView.Internals.GUIInternal.LogOperatorMessage(forceShow, severity, source, message, args);
            }
        }

        /// <summary>
        /// Logs an information message to the Operator log 
        /// this is visible in the GUI and the text value will be compared with the translation file 
        /// so you can have two languages in the message viewer
        /// <seealso cref="DRAVEVIO.Robotics.Paint.RobView.API.GlobalSettings.MessageViewerLogLevel">MessageViewerLogLevel for controlling the visibility of this message in the Operator log</seealso>
        /// </summary>
        /// <param name="source">Message caller id</param>
        /// <param name="message">Message that will be shown in the message window</param>
        public static void LogInformationMessage(string source, string message)
        {
            // Operator messages default to not forcing the message log to be shown.
            LogInformationMessage(false, source, message, null);
        }
        /// <summary>
        /// Logs an information message to the Operator log 
        /// this is visible in the GUI and the text value will be compared with the translation file 
        /// so you can have two languages in the message viewer
        /// <seealso cref="DRAVEVIO.Robotics.Paint.RobView.API.GlobalSettings.MessageViewerLogLevel">MessageViewerLogLevel for controlling the visibility of this message in the Operator log</seealso>
        /// </summary>
        /// <param name="source"></param>
        /// <param name="message"></param>
        /// <param name="args"></param>
        public static void LogInformationMessage(string source, string message, params object[] args)
        {
            // Operator messages default to not forcing the message log to be shown.
            LogMessage(false, Severity.Info, source, message, args);
        }

        /// <summary>
        /// Logs a warning message to the Operator log 
        /// this is visible in the GUI and the text value will be compared with the translation file 
        /// so you can have two languages in the message viewer
        /// <seealso cref="DRAVEVIO.Robotics.Paint.RobView.API.GlobalSettings.MessageViewerLogLevel">MessageViewerLogLevel for controlling the visibility of this message in the Operator log</seealso>
        /// </summary>
        /// <param name="source"></param>
        /// <param name="message"></param>
        public static void LogWarningMessage(string source, string message)
        {
            // Defaults forceShow to false and passes null args.
            LogWarningMessage(false, source, message, null);
        }

        /// <summary>
        /// Logs a warning message to the Operator log 
        /// this is visible in the GUI and the text value will be compared with the translation file 
        /// so you can have two languages in the message viewer
        /// <seealso cref="DRAVEVIO.Robotics.Paint.RobView.API.GlobalSettings.MessageViewerLogLevel">MessageViewerLogLevel for controlling the visibility of this message in the Operator log</seealso>
        /// </summary>
        /// <param name="source">Message caller id</param>
        /// <param name="message">Message that will be shown in the message window</param>
        /// <param name="args">Values that will be put into the message, format: {0} {1} {2} ...</param>
        public static void LogWarningMessage(string source, string message, params object[] args)
        {
            // Defaults forceShow to false.
            LogMessage(false, Severity.Warning, source, message, args);
        }

        /// <summary>
        /// Logs an error message to the Operator log 
        /// this is visible in the GUI and the text value will be compared with the translation file 
        /// so you can have two languages in the message viewer
        /// <seealso cref="DRAVEVIO.Robotics.Paint.RobView.API.GlobalSettings.MessageViewerLogLevel">MessageViewerLogLevel for controlling the visibility of this message in the Operator log</seealso>
        /// </summary>
        /// <param name="source"></param>
        /// <param name="message"></param>
        public static void LogErrorMessage(string source, string message)
        {
            // Defaults forceShow to false and passes null args.
            LogErrorMessage(false, source, message, null);
        }

        /// <summary>
        /// Logs an error message to the Operator log 
        /// this is visible in the GUI and the text value will be compared with the translation file 
        /// so you can have two languages in the message viewer
        /// <seealso cref="DRAVEVIO.Robotics.Paint.RobView.API.GlobalSettings.MessageViewerLogLevel">MessageViewerLogLevel for controlling the visibility of this message in the Operator log</seealso>
        /// </summary>
        /// <param name="source">Message caller id</param>
        /// <param name="message">Message that will be shown in the message window</param>
        /// <param name="args">Values that will be put into the message, format: {0} {1} {2} ...</param>
        public static void LogErrorMessage(string source, string message, params object[] args)
        {
            // Defaults forceShow to false, so even errors do not force the log open.
            LogMessage(false, Severity.Error, source, message, args);
        }


        /// <summary>
        /// Logs an information message to the Operator log 
        /// this is visible in the GUI and the text value will be compared with the translation file 
        /// so you can have two languages in the message viewer
        /// </summary>
        /// <param name="forceShow">Force the OperatorMessage log to make itself visible</param>
        /// <param name="source">Message caller id</param>
        /// <param name="message">Message that will be shown in the message window</param>
        public static void LogInformationMessage(bool forceShow, string source, string message)
        {
            // Passes null args, which arrive as a null params array.
            LogInformationMessage(forceShow, source,message, null);
        }

        /// <summary>
        /// Logs an information message to the Operator log 
        /// this is visible in the GUI and the text value will be compared with the translation file 
        /// so you can have two languages in the message viewer
        /// </summary>
        /// <param name="forceShow">Force the OperatorMessage log to make itself visible</param>
        /// <param name="source">Message caller id</param>
        /// <param name="message">Message that will be shown in the message window</param>
        /// <param name="args">Values that will be put into the message, format: {0} {1} {2} ...</param>
        public static void LogInformationMessage(bool forceShow, string source, string message, params object[] args)
        {
            LogMessage(forceShow, Severity.Info, source, message, args);
        }

        /// <summary>
        /// Logs a warning message to the Operator log 
        /// this is visible in the GUI and the text value will be compared with the translation file 
        /// so you can have two languages in the message viewer
        /// </summary>
        /// <param name="forceShow">Force the OperatorMessage log to make itself visible</param>
        /// <param name="source">Message caller id</param>
        /// <param name="message">Message that will be shown in the message window</param>
        public static void LogWarningMessage(bool forceShow, string source, string message)
        {
            // Passes null args, which arrive as a null params array.
            LogWarningMessage(forceShow, source, message, null);
        }

        /// <summary>
        /// Logs a warning message to the Operator log 
        /// this is visible in the GUI and the text value will be compared with the translation file 
        /// so you can have two languages in the message viewer
        /// </summary>
        /// <param name="forceShow">Force the OperatorMessage log to make itself visible</param>
        /// <param name="source">Message caller id</param>
        /// <param name="message">Message that will be shown in the message window</param>
        /// <param name="args">Values that will be put into the message, format: {0} {1} {2} ...</param>
        public static void LogWarningMessage(bool forceShow, string source, string message, params object[] args)
        {
            LogMessage(forceShow, Severity.Warning, source, message, args);
        }

        /// <summary>
        /// Logs an error message to the Operator log 
        /// this is visible in the GUI and the text value will be compared with the translation file 
        /// so you can have two languages in the message viewer
        /// </summary>
        /// <param name="forceShow">Force the OperatorMessage log to make itself visible</param>
        /// <param name="source">Message caller id</param>
        /// <param name="message">Message that will be shown in the message window</param>
        public static void LogErrorMessage(bool forceShow, string source, string message)
        {
            // Passes null args, which arrive as a null params array.
            LogErrorMessage(forceShow, source, message, null);
        }

        /// <summary>
        /// Logs an error message to the Operator log 
        /// this is visible in the GUI and the text value will be compared with the translation file 
        /// so you can have two languages in the message viewer
        /// </summary>
        /// <param name="forceShow">Force the OperatorMessage log to make itself visible</param>
        /// <param name="source">Message caller id</param>
        /// <param name="message">Message that will be shown in the message window</param>
        /// <param name="args">Values that will be put into the message, format: {0} {1} {2} ...</param>
        public static void LogErrorMessage(bool forceShow, string source, string message, params object[] args)
        {
            LogMessage(forceShow, Severity.Error, source, message, args);
        }
    }
}
