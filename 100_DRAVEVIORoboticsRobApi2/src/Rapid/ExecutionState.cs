/*
 * Execution states, where Unkown is zero and therefore the default.
 */
namespace DRAVEVIO.Robotics.RobApi2.Rapid
{
    public enum ExecutionState
    {
        Unkown,
        Stopped,
        Running
    }
}
