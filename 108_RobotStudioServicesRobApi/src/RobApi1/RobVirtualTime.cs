using System;
using System.Globalization;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.RobApi1
{
    /// <summary>
    /// Virtual time of a virtual controller over RobApi1: the VTRun, VTTime, VTTimeSlice,
    /// VTState and VTSpeed properties of the controller, read as "-VTState FreeRun" and the like.
    /// </summary>
    internal class RobVirtualTime : IRobVirtualTime
    {
        private RobControllerConnectionRobApi1 _conn;

        internal RobVirtualTime(RobControllerConnectionRobApi1 conn)
        {
            _conn = conn;
        }

        public Task Run()
        {
            return _conn.SendCommand("Set", "", "VTRun", "");
        }

        public Task<uint> GetTime()
        {
            return _conn.SendCommand("Get", "", "VTTime", "", s => ParseUInt(s, "VTTime"));
        }

        public Task<uint> GetTimeSlice()
        {
            return _conn.SendCommand("Get", "", "VTTimeSlice", "", s => ParseUInt(s, "VTTimeSlice"));
        }

        public Task<RobVirtualTimeMode> GetVirtualTimeMode()
        {
            return _conn.SendCommand("Get", "", "VTState", "", s => (RobVirtualTimeMode)Enum.Parse(typeof(RobVirtualTimeMode), Unpack.UnpackProperties(s)["VTState"], true));
        }

        public Task<uint> GetVirtualTimeSpeed()
        {
            return _conn.SendCommand("Get", "", "VTSpeed", "", s => ParseUInt(s, "VTSpeed"));
        }

        public Task SetTimeSlice(uint time)
        {
            return _conn.SendCommand("Set", "", "VTTimeSlice", "-VTTimeSlice " + time.ToString(CultureInfo.InvariantCulture));
        }

        public Task SetVirtualTimeMode(RobVirtualTimeMode mode)
        {
            return _conn.SendCommand("Set", "", "VTState", "-VTState " + mode);
        }

        public Task SetVirtualTimeSpeed(uint speed)
        {
            return _conn.SendCommand("Set", "", "VTSpeed", "-VTSpeed " + speed.ToString(CultureInfo.InvariantCulture));
        }

        private static uint ParseUInt(string s, string key)
        {
            return uint.Parse(Unpack.UnpackProperties(s)[key], CultureInfo.InvariantCulture);
        }
    }
}
