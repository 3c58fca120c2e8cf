/*
 * Cycle states with implicit values, where Unknown is zero and therefore the default.
 */
namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    public enum CyclestateState
    {
        Unknown,
        Mc_main,
        Pre_main,
        In_module,
        Post_main,
        Inhibited,
        Idle
    }
}
