namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// Defines the operating modes for a controller.
    /// </summary>
    public enum ControllerOperatingMode
    {
        /// <summary>
        /// Specifies that the controller is in Automatic mode.
        /// In this mode the program can be started by an external signal.
        /// </summary>
        Auto = 0,

        /// <summary>
        /// Specifies that the controller can change between automatic modes.
        /// </summary>
        AutoChange = 4,

        /// <summary>
        /// Specifies that the controller is in an unknown operational mode.
        /// This can happen if an unknown controller is being used.
        /// </summary>
        NotApplicable = 6,

        /// <summary>
        /// Specifies that the controller is in Init mode.
        /// </summary>
        Init = 1,

        /// <summary>
        /// Specifies that the controller is in Manual - Full speed mode.
        /// </summary>
        ManualFullSpeed = 3,

        /// <summary>
        /// Specifies that the controller can change between manual modes.
        /// </summary>
        ManualFullSpeedChange = 5,

        /// <summary>
        /// Specifies that the controller is in Manual - Reduced speed mode.
        /// </summary>
        ManualReducedSpeed = 2
    }
} // namespace DRAVEVIO.Robotics.Controllers
