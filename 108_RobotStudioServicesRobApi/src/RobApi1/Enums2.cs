/*
 * A configuration change subscription kind, and UAS string error bits where TooLong |
 * InvalidCharacters (3) reports both errors and None reports neither.
 */
using System;

namespace RobotStudio.Services.RobApi.RobApi1
{
    // Events
    public enum RobCfgSubscriptions
    {
        Sub_Change = 0
    }

    [Flags]
    public enum RobUasStringErrors
    {
        None = 0,
        TooLong = 1,
        InvalidCharacters = 2
    }
}
