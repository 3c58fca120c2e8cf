namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// Defines the states that a controller can have.
    /// </summary>
    public enum ControllerState
    {
        /// <summary>
        /// Specifies that the controller is in emergency stop.
        /// </summary>
        EmergencyStop = 4,

        /// <summary>
        /// Specifies that the emergency stop is waiting to be reset.
        /// </summary>
        EmergencyStopReset = 5,

        /// <summary>
        /// Specifies that the controller is in guard stop.
        /// </summary>
        GuardStop = 3,

        /// <summary>
        /// Specifies that the controller is initializing.
        /// </summary>
        Init = 0,

        /// <summary>
        /// Specifies that the motors are off.
        /// </summary>
        MotorsOff = 1,

        /// <summary>
        /// Specifies that the motors are on.
        /// </summary>
        MotorsOn = 2,

        /// <summary>
        /// This is a state that indicates that the system has encountered a failure.
        /// </summary>
        SystemFailure = 6,

        /// <summary>
        /// Specifies the Unknown state. This can happen if an unknown controller is being used.
        /// </summary>
        Unknown = 99
    }
} // namespace DRAVEVIO.Robotics.Controllers
