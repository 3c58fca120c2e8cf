/*
 * Holds the tag-name segments used for the IPS applicator and chooses a device name prefix for a
 * server. GetDevicePrefix returns "Device" when the server's DataProgId equals SERVER_DATA_PROG_ID
 * and "ObjectModel" for any other value.
 */
using PluginAPI = DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls
{
	public class IpsStringConstants
	{
        static readonly string SERVER_DATA_PROG_ID = "DRAVEVIO.IPS.OPC.Server";
        static readonly string OPC_DEVICE_PREFIX = "Device";
        static readonly string IPS_DEVICE_PREFIX = "ObjectModel";

        internal static readonly string APPLICATOR = "A1";
        internal static readonly string FLUID = "A1Fluid";
        internal static readonly string ATOM = "A1Atom";
        internal static readonly string SHAPE = "A1Shape";
        /// <summary>
        /// Same segment that IpsRadioButton matches and builds by replacing "A1".
        /// </summary>
        internal static readonly string HV = "A1HV";

        public static string GetDevicePrefix(IDataServer server)
        {
            if (server.DataProgId != SERVER_DATA_PROG_ID)
            {
                return IPS_DEVICE_PREFIX;
            }
            return OPC_DEVICE_PREFIX;
        }
    }
}
