namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// Defines the possible enable states for a controller.
    /// </summary>
    public enum ControllerEnableState
    {
        /// <summary>
        /// Specifies that the controller is in the Disable state.
        /// </summary>
        Disable = 1,

        /// <summary>
        /// Specifies that the controller is in the Enable state.
        /// </summary>
        Enable = 0
    }
} // namespace DRAVEVIO.Robotics.Controllers
