namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// Defines the current mode for the controller start operation.
    /// </summary>
    public enum ControllerStartMode
    {
        /// <summary>
        /// (WarmStart) All data in save built-in constants in the system module need to be restored.
        /// </summary>
        BStart = 6,

        /// <summary>
        /// (ConfirmStart) Send confirmation so the new program can be saved.
        /// </summary>
        IStart = 3,

        /// <summary>
        /// Restart from a previous save. All data on the disk e.g. Rapid variables need to be
        /// restored and built-in constants too.
        /// </summary>
        PStart = 2,

        /// <summary>
        /// (ResetStart) Return to the basic program (set default module).
        /// </summary>
        SStart = 5,

        /// <summary>
        /// (NewStart) Turn off the controller, everything is cleared except from system
        /// parameters and constants in permanent memory.
        /// </summary>
        XStart = 4,

        /// <summary>
        /// The default start mode. System restarted by WarmStart.
        /// </summary>
        Warm = 0,

        /// <summary>
        /// Cold start with no data restored.
        /// </summary>
        Cold = 1
    }
} // namespace DRAVEVIO.Robotics.Controllers
