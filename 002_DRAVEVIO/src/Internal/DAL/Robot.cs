/*
 * Reads the use_robot_type attribute of a named instance in the ROBOT configuration type under
 * CONFIG/MOC.
 */
namespace Internal.DAL
{
    internal class Robot : DataAccessObject
    {
        public Robot(ControllerInternal controller) : base(controller, DRAVEVIO.Robotics.Url.Append(controller.Url, "/CONFIG", "/MOC", "/ROBOT", false))
        {
        }

        public string GetRobotType(string name)
        {
            return GetStringValue(name, "use_robot_type");
        }
    }
}
