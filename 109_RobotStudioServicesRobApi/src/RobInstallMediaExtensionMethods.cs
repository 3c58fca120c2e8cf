/*
 * Decides paint support for install media by delegating to its version check.
 */
using System;

namespace RobotStudio.Services.RobApi
{
    public static class RobInstallMediaExtensionMethods
    {
        public static bool SupportsPaint(this RobInstallMedia media)
        {
            return SupportsPaint(media.Version);
        }

        public static bool SupportsPaint(this RobMediaVersion rwVersion)
        {
            // Only exactly 5.60 is rejected; for example, 5.61 or 6.60 return true.
            if (rwVersion.Major == 5 && rwVersion.Minor == 60)
            {
                return false;
            }
            return true;
        }
    }
}
