/*
 * Reads the two serial-number parts of a named instance under CONFIG/MOC/ROBOT_SERIAL_NUMBER. The
 * high part comes back as a string and the low part as an Int32, each through its own separate
 * lookup.
 */
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL
{
    internal class RobotSerialNumber: DataAccessObject
    {
        public RobotSerialNumber(ControllerInternal controller)
            : base(controller, DRAVEVIO.Robotics.Url.Append(controller.Url, "/CONFIG", "/MOC", "/ROBOT_SERIAL_NUMBER", false))
        {}

        public string GetHighPart(string instance)
        {
            return GetStringValue(instance, "robot_serial_number_high_part");
        }

        public int GetLowPart(string instance)
        {
            return GetInt32Value(instance, "robot_serial_number_low_part");
        }

    }//end class
}//end namespace
