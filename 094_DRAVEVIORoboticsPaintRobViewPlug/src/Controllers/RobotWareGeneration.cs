/*
 * Lists RobotWare generations, mapping RW5 to zero and RW6 to one.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers
{
    public enum RobotWareGeneration
    {
        RW5 = 0,
        RW6 = 1
    }
}
