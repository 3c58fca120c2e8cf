/*
 * Three more RobApi enums: axis mapping (values 0, 7 and 8), motion hold modes, and
 * RobReferenceFlags, whose bits combine; for example, MechUnit | Acknowledge is 0x4001.
 */
using System;

namespace RobotStudio.Services.RobApi
{
    public enum RobMechUnitAxisMapping
    {
        Undefined = 0,
        SevenSpeedEightGear = 7,
        None = 8
    }

    public enum RobMotionHold
    {
        Standard = 0,
        Threshold = 1,
        Free = 2
    }

    [Flags]
    public enum RobReferenceFlags
    {
        None = 0,
        MechUnit = 1,
        Task = 2,
        Acknowledge = 0x4000
    }
}
