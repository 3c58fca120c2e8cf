/*
 * Mirrors the IO signal enums of Enums.cs with "Io" casing and the same names and values, and adds
 * RobLogicalState and RobPhysicalState, which repeat the IO unit state numbering. These are
 * distinct types, so a RobIOSignalType and a RobIoSignalType convert only by an explicit cast,
 * which keeps the number; for example, DO stays 2.
 */
using System;

namespace RobotStudio.Services.RobApi
{
    public enum RobIoSignalLogicalState
    {
        Unknown = 0,
        Blocked = 1,
        Unblocked = 2
    }

    [Flags]
    public enum RobIoSignalSearchMethod
    {
        NoFilter = 0,
        ByName = 1,
        ByType = 2,
        ByUnit = 4,
        ByBus = 8,
        ByCategory = 0x10,
        ByBlockedStatus = 0x20,
        ByCategoryPON = 0x40
    }

    [Flags]
    public enum RobIoSignalType
    {
        NotDefined = 0,
        DI = 1,
        DO = 2,
        GI = 4,
        GO = 8,
        AI = 0x10,
        AO = 0x20
    }

    public enum RobIoSignalValueQuality
    {
        Unknown = 0,
        Good = 1,
        Bad = 2
    }

    public enum RobIoSignalWriteMode
    {
        Value = 0,
        Invert = 1,
        Pulse = 2,
        PulseToggle = 3,
        QueueDelay = 4
    }

    public enum RobLogicalState
    {
        Unknown = 0,
        Disabled = 1,
        Enabled = 2,
    }

    public enum RobPhysicalState
    {
        Unknown = 0,
        Deactivated = 1,
        Running = 2,
        Error = 3,
        Unconnected = 4,
        Unconfigured = 5,
        Startup = 6,
        Init = 7
    }
}
