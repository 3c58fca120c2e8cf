namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>Defines the cancel license hold types.</summary>
    public enum LicenseHoldType
    {
        /// <summary>Returned value indicates that no license is held.</summary>
        None,
        /// <summary>Returned value indicates that the license hold can be cancelled.</summary>
        AllowRelease,
        /// <summary>Returned value indicates that the license hold must not be cancelled.</summary>
        DenyRelease
    }
}
