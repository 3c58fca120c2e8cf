using System.Xml.XPath;
using RobotStudio.Services.RobApi.Retained;
using RobotStudio.Services.RobApi.Cached;

namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// Extension methods i.e functionality for RobControllerConnection.
    /// </summary>
    public static class RobControllerConnectionPublicExtensionMethods
    {
        /// <summary>
        /// Returns the retained version of the subsystems.
        /// </summary>
        public static RobRetained GetRetained(this RobControllerConnection thisObject)
        {
            // Returns null for a null connection; GetCached has no such check and throws instead.
            return thisObject?.GetExtension<RobRetained>();
        }

        /// <summary>
        /// Returns the cached version of the subsystems.
        /// </summary>
        public static RobCached GetCached(this RobControllerConnection thisObject)
        {
            return thisObject.GetExtension<RobCached>();
        }
    }
}
