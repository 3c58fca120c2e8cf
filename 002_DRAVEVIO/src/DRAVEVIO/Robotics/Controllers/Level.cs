namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// Defines the controller restart levels.
    /// </summary>
    public enum Level
    {
        /// <summary>
        /// Specifies that the restart level is unknown. This can happen
        /// if an unknown controller is used.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Specifies the boot restart level.
        /// </summary>
        Boot = 2,

        /// <summary>
        /// Specifies the system restart level.
        /// </summary>
        System = 1
    }
} // namespace DRAVEVIO.Robotics.Controllers
