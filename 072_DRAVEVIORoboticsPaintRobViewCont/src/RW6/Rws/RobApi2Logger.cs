/*
 * Forwards the RobApi2 library's debug, exception and general log calls to the application's
 * internal logger.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW6.Rws
{

    /// <summary>
    /// Logger class to redirect RobApi2 Logging to RobView LogBook Tracelog
    /// </summary>
    class RobApi2Logger : RobApi2.Logger
    {

        protected override void intLogDebugMessage(string p1, string p2)
        {
            Logger.Internal.LogDebugMessage(p1,p2);
        }

        protected override void intLogException(Exception ex)
        {
            Logger.Internal.LogException(ex);
        }

        protected override void intLogMessage(int severity, string source, string message, params object[] args)
        {
            // The integer severity is cast directly, so each value maps to the Severity member
            // with the same number.
            Logger.Internal.LogMessage((Severity)severity, source, message, args);
        }
    }
}
