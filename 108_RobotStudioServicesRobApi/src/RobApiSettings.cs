using System;

namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// Process-wide settings of the library. RobApiDesktopInit.Initialize fills them from the
    /// application settings.
    /// </summary>
    public static class RobApiSettings
    {
        /// <summary>
        /// Writes every command, response and event to the RobApi log.
        /// </summary>
        public static bool TraceCommands { get; set; }

        public static bool TraceTraffic { get; set; }

        public static bool TraceInfoStream { get; set; }

        /// <summary>
        /// Creates the InfoStream subsystem (logsrv) on new connections.
        /// </summary>
        public static bool UseLogServer { get; set; }

        public static bool UseProtoBuf { get; set; }

        public static TimeSpan RwsTimeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>
        /// A local login on a real controller is only accepted when this is set.
        /// </summary>
        public static bool AllowLocalLogin { get; set; }

        public static RobApiProtocolPreference ProtocolPreference { get; set; } = RobApiProtocolPreference.PreferRobAPI1;

        /// <summary>
        /// A controller option that a login requires, or null for none.
        /// </summary>
        public static string RequiredOption { get; set; }
    }
}
