/*
 * Lifecycle states; Unkown is first, so default(State) equals Unkown.
 */
namespace Dravevio.Robotics.Paint.Io.FileServiceShared
{
    public enum State
    {
        Unkown,
        Starting,
        Running,
        Stopped,
        Error
    }
}
