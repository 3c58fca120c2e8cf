namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>Defines the license types.</summary>
    public enum LicenseType
    {
        /// <summary>Identifies a standalone license.</summary>
        Standalone,
        /// <summary>Identifies a floating license.</summary>
        Floating
    }
}
