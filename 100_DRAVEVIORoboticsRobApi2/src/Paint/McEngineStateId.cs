/*
 * Engine states numbered from -1. Because default(McEngineStateId) is Idle (0) rather than
 * Uninitialized, an unset field reads as Idle.
 */
namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    public enum McEngineStateId
    {
        Uninitialized = -1,
        Idle = 0,
        Deciding = 1,
        Preparing = 2,
        WaitingForRobot = 3,
        SettingParameters = 4,
        Changing = 5,
        Post = 6,
        Cancelling = 7,
        Suspended = 8
    }
}
