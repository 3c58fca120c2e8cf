/*
 * Enumerates controller types; IRC5 is the only one, with value zero.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers
{
    public enum ControllerType
    {
        IRC5 = 0,
    }
}
