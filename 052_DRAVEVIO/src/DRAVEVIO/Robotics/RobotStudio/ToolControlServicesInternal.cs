/*
 * Passes the tool control window callback on to ToolControlServices.Initialize, giving callers a
 * public entry point to it.
 */
using RobotStudio.API.Internal;
namespace DRAVEVIO.Robotics.RobotStudio
{
    public static class ToolControlServicesInternal
    {
        public static void Initialize(IToolControlWindow callBack)
        {
            ToolControlServices.Initialize(callBack);
        }
    }
}
