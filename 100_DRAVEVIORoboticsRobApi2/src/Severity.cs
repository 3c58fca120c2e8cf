/*
 * Message severity levels, each a separate bit from 1 to 16.
 */
namespace DRAVEVIO.Robotics.RobApi2
{
    internal enum Severity
    {
        Info = 1 << 0, //1
        Warning = 1 << 1, //2
        Error = 1 << 2, //4
        Debug = 1 << 3, //8
        DebugLevel2 = 1 << 4, //16
    }
}
