/*
 * Robot states stored as bit flags that combine with bitwise OR, so Stopped | StoppedInJob equals
 * 24.
 */
using System;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    [FlagsAttribute]
    public enum RobotstateState
    {
        /// <summary>
        /// Unknown is zero, meaning no bit is set, so HasFlag(Unknown) returns true for every
        /// value.
        /// </summary>
        Unknown = 0,

        Initializing = 1 << 0, //1
        SystemFailure = 1 << 1, //2

        Disabled = 1 << 2, //4
        Stopped = 1 << 3, //8

        StoppedInJob = 1 << 4, //16
        ExecutingIdle = 1 << 5, //32
        ExecutingJob = 1 << 6, //64
    }
}
