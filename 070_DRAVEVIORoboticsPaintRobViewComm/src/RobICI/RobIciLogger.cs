/*
 * Forwards the library's log output to the host's internal logger: exceptions pass through
 * unchanged, and every message is logged at Debug severity with its title, format and arguments.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.Attributes;
using RobICI.NET;
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Communication.RobICI
{
    /// <summary>
    /// Håndterer logging av aktivitet og feil fra server
    /// </summary>
    class RobIciLogger : LogWriter
    {
        public override void LogException(Exception ex)
        {
            PluginAPI.Logger.Internal.LogException(ex);
        }

        public override void LogMessage(string title, string message, params object[] args)
        {
            PluginAPI.Logger.Internal.LogMessage(Severity.Debug, title, message, args);
        }
    }
}
