namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// Defines the all available options that can be applied to log stream.
    /// </summary>
    public enum ControllerLogOptions
    {
        /// <summary>
        /// To indicate no options for log.
        /// </summary>
        None,

        /// <summary>
        /// Log stream goes to the console.
        /// </summary>
        LogToConsole,

        /// <summary>
        /// Log stream goes to the file.
        /// </summary>
        LogToFile,

        /// <summary>
        /// To indicate no change to log stream.
        /// </summary>
        NoChange = 4
    }
} // namespace DRAVEVIO.Robotics.Controllers
