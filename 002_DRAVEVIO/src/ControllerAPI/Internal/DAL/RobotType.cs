/*
 * Reads the type property of a named instance under CONFIG/MOC/ROBOT_TYPE. The URL is set once in
 * the constructor, and each call does one string lookup through the base class.
 */
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL
{
    internal class RobotType: DataAccessObject
    {
        public RobotType(ControllerInternal controller)
            : base(controller, DRAVEVIO.Robotics.Url.Append(controller.Url, "/CONFIG", "/MOC", "/ROBOT_TYPE", false))
        {
        }

        public string GetRobotType(string instance)
        {
            return GetStringValue(instance, "type");
        }

    }//end class
}//end namespace
