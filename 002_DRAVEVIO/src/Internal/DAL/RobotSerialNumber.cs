/*
 * Reads the two parts of a robot serial number from the ROBOT_SERIAL_NUMBER configuration type
 * under CONFIG/MOC.
 */
namespace Internal.DAL
{
    internal class RobotSerialNumber : DataAccessObject
    {
        public RobotSerialNumber(ControllerInternal controller) : base(controller, DRAVEVIO.Robotics.Url.Append(controller.Url, "/CONFIG", "/MOC", "/ROBOT_SERIAL_NUMBER", false))
        {
        }

        public string GetHighPart(string instance)
        {
            return GetStringValue(instance, "robot_serial_number_high_part");
        }

        /// <summary>
        /// Only the low part is parsed as an invariant-culture integer and throws on non-numeric
        /// text; the high part stays text.
        /// </summary>
        public int GetLowPart(string instance)
        {
            return GetInt32Value(instance, "robot_serial_number_low_part");
        }
    }
}
