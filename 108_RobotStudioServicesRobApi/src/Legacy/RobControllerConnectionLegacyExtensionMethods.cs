#pragma warning disable CS0618 // Type or member is obsolete

namespace RobotStudio.Services.RobApi.Legacy
{
    using System;

    using RobotStudio.Services.RobApi.Legacy;

    /// <summary>
    /// Extension methods on the RobControllerConnection to give access to the legacy API.
    /// </summary>
    public static class RobControllerConnectionLegacyExtensionMethods
    {
        /// <summary>
        /// A null connection throws NullReferenceException here, as with any member access.
        /// </summary>
        public static IRobLegacy GetLegacyApi(this RobControllerConnection conn)
        {
            return conn.Legacy;
        }
    }
}
