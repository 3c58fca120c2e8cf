/*
 * Reads the type attribute of a named instance in the ROBOT_TYPE configuration type under
 * CONFIG/MOC.
 */
namespace Internal.DAL
{
    internal class RobotType : DataAccessObject
    {
        public RobotType(ControllerInternal controller) : base(controller, DRAVEVIO.Robotics.Url.Append(controller.Url,  "/CONFIG", "/MOC", "/ROBOT_TYPE", false))
        {
        }

        public string GetRobotType(string instance)
        {
            return GetStringValue(instance, "type");
        }
    }
}
