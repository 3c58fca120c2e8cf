using RobotStudio.Services.RobApi.Desktop.Transport;
using RobotStudio.Services.RobApi.Desktop.Transport.DCom;

namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// Class defining extension methods for RobControllerConnection
    /// </summary>
    public static class RobControllerConnectionDesktopExtensionMethods
    {
        /// <summary>
        /// Gets a pointer to the object RobServices over DCOM, through which all non-standard RAPI services in VC can be accessed.
        /// </summary>
        /// <param name="thisObject">controller connection</param>
        /// <returns>the RobServices object</returns>
        public static RobServices GetRobServices(this RobControllerConnection thisObject)
        {
            // The extension object comes from the connection's transport; the cast throws if the
            // connection does not supply this type.
            return (RobServices)thisObject.GetExtension<RobServices>(null);
        }

        /// <summary>
        /// Gets a pointer to the object RobIPC over DCOM, through which it is possible to communicate with RobTalk over the Inter-Process Communication framework
        /// </summary>
        /// <param name="thisObject">controller connection</param>
        /// <returns>the RobIPC object</returns>
        public static RobIPCCOM GetIPC(this RobControllerConnection thisObject)
        {
            // Same lookup as GetRobServices, for the IPC object.
            return (RobIPCCOM)thisObject.GetExtension<RobIPCCOM>(null);
        }
    }
}
