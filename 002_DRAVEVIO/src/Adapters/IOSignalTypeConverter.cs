/*
 * Maps each of the six RobIOSignalType values DI, DO, GI, GO, AI and AO to the matching
 * IOSignalTypes member. Any other value throws an ArgumentException that names the type parameter
 * and carries an empty message, so callers must expect that exception for unmapped types.
 */
using System;
using DRAVEVIO.Robotics.Controllers;

using RobotStudio.Services.RobApi;

namespace Adapters
{
    public static class IOSignalTypeConverter
    {
        public static IOSignalTypes Convert(RobIOSignalType type)
        {
            if (type == RobIOSignalType.DI)
                return IOSignalTypes.DigitalInput;
            if (type == RobIOSignalType.DO)
                return IOSignalTypes.DigitalOutput;
            if (type == RobIOSignalType.GI)
                return IOSignalTypes.GroupInput;
            if (type == RobIOSignalType.GO)
                return IOSignalTypes.GroupOutput;
            if (type == RobIOSignalType.AI)
                return IOSignalTypes.AnalogInput;
            if (type == RobIOSignalType.AO)
                return IOSignalTypes.AnalogOutput;
            throw new ArgumentException(string.Empty, "type");
        }
    }
}
