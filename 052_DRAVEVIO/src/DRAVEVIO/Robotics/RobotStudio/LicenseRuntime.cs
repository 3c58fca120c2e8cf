using System;

namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>Specifies the license runtime to used when using licensing.</summary>
    [Obsolete("No longer used")]
    public enum LicenseRuntime
    {
        /// <summary>The external SentinelHasp runtime license system.</summary>
        SLP,
        /// <summary>Internal license runtime.</summary>
        Sentinel
    }
}
