/*
 * Result codes for commands, where Ok is zero and every failure is a distinct negative number.
 */
namespace DRAVEVIO.Robotics.RobApi2.Paint
{
        public enum CommandResultCode
        {
            Ok = 0,
            CommandFailed = -1,
            UnknownCommand = -2,
            NotMaster = -3,
            Timeout = -4,
            InvalidValue = -5,
            IllegalSystemMode = -6,
            ResourceUnavailable = -7
        }
    }
