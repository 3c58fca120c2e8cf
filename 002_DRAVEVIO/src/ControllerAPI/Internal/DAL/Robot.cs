/*
 * Reads the use_robot_type property of a named instance under CONFIG/MOC/ROBOT. The URL is fixed
 * at construction, and each call does one lookup through the base class.
 */
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL
{
    internal class Robot: DataAccessObject
    {
        public Robot(ControllerInternal controller)
            : base(controller, DRAVEVIO.Robotics.Url.Append(controller.Url, "/CONFIG", "/MOC", "/ROBOT", false))
        {
        }

        public string GetRobotType(string name)
        {
            return GetStringValue(name, "use_robot_type");
        }

    }//end class
}//end namespace
