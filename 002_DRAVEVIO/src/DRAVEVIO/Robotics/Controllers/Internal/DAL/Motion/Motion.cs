/*
 * Reads robot settings from three branches under /CONFIG/MOC of the controller configuration, with
 * each class returning named attributes for an instance given by the caller.
 */
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Internal.Util;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL.Motion
{
    internal class Robot : DataAccessObject
    {
        public Robot(Controller controller) :
            base(controller, Url.Append(controller.Url, "/CONFIG", "/MOC", "/ROBOT")) {
        }

        public string GetRobotType(string name) {
            return this.GetStringValue(name, "use_robot_type");
        }
    }

    internal class RobotSerialNumber : DataAccessObject {

        public RobotSerialNumber(Controller controller) :
            base(controller, Url.Append(controller.Url, "/CONFIG", "/MOC", "/ROBOT_SERIAL_NUMBER")) {
        }

        /// <summary>
        /// The serial number is stored as two attributes, a string high part and an integer low
        /// part, which are read separately.
        /// </summary>
        public string GetHighPart(string instance) {
            return this.GetStringValue(instance, "robot_serial_number_high_part");
        }

        public int GetLowPart(string instance) {
            return this.GetInt32Value(instance, "robot_serial_number_low_part");
        }
    }

    internal class RobotType : DataAccessObject {

        public RobotType(Controller controller) :
            base(controller, Url.Append(controller.Url, "/CONFIG", "/MOC", "/ROBOT_TYPE")) {
        }

        /// <summary>
        /// Reads the type attribute of the ROBOT_TYPE branch, whereas Robot.GetRobotType reads
        /// use_robot_type of the ROBOT branch.
        /// </summary>
        public string GetRobotType(string instance) {
            return this.GetStringValue(instance, "type");
        }
    }
}
