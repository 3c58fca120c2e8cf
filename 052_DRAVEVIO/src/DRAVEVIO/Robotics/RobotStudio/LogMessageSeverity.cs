namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// Specifies the severity of a log massage
    /// </summary>
    public enum LogMessageSeverity
    {
        /// <summary>
        /// Generic information message
        /// </summary>
        Information,
        /// <summary>
        /// A warning message
        /// </summary>
        Warning,
        /// <summary>
        /// An error message
        /// </summary>
        Error
    }
}
