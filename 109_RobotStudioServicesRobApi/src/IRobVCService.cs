using System;

namespace RobotStudio.Services.RobApi
{    
    /// <summary>
    /// This options determine how to deal with already running VCs.
    /// </summary>
    [Flags]
    public enum VcStartOptions
    {
        /// <summary>
        /// With [Flags], Default is 0 (no options) and ThrowIfStarted is 1.
        /// </summary>
        Default,
        ThrowIfStarted
    }

    public enum VCStartType
    {
        WarmStart = 0,
        ColdStart = 1,
        WarmStartIfPossible = 2
    }

    /// <summary>
    /// Values are powers of two so several errors can be combined in one result.
    /// </summary>
    [Flags]
    public enum VCPathError
    {
        None = 0, // No error
        PathNotFound = 1,
        UncPath = 2,
        InvalidCharacters = 4,
    }

    [Flags]
    public enum VcLogOptions
    {
        None = 0,
        LogToConsole = 1,
        LogToFile = 2,
        /// <summary>
        /// NoChange is a separate bit, so it can technically be combined with the other options.
        /// </summary>
        NoChange = 4
    }
}
