namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>Defines the available project types.</summary>
    public enum ProjectType
    {
        /// <summary>Identifies a Station type project. The ProjectFileFilter file type is .rsstn.</summary>
        Station,
        /// <summary>Identifies a Library type project. The ProjectFileFilter file type is .rslbx.</summary>
        Library,
        /// <summary>Identifies an Unknown type project.</summary>
        Unknown
    }
}
