/*
 * Carries the controller's new operating mode in an event argument and translates between the
 * RobApi operating-mode enum and the public ControllerOperatingMode. The internal constructor
 * converts the raw value once and NewMode returns it. Two static ConvertOperatingMode overloads,
 * told apart by parameter type, map the same six modes one to one in each direction, so a round
 * trip keeps those six modes.
 */
namespace DRAVEVIO.Robotics.Controllers
{
	/// <summary>
	/// Represents an event capable of holding information about changes to the controller's operating mode.
	/// </summary>
	public class OperatingModeChangeEventArgs : ControllerEventArgs
	{
		/// <summary>
		/// Stays at the enum's default when the public parameterless constructor is used.
		/// </summary>
		private ControllerOperatingMode _mode;

        /// <summary>
        /// Creates an instance of the OperatingModeChangeEventArgs class.
        /// </summary>
        public OperatingModeChangeEventArgs() { }

        internal OperatingModeChangeEventArgs(RobotStudio.Services.RobApi.RobControllerOperatingMode newMode)
        {
            _mode = ConvertOperatingMode(newMode);
        }

        internal static ControllerOperatingMode ConvertOperatingMode(RobotStudio.Services.RobApi.RobControllerOperatingMode newMode)
        {
            switch (newMode)
            {
                case RobotStudio.Services.RobApi.RobControllerOperatingMode.Auto:
                    return ControllerOperatingMode.Auto;
                case RobotStudio.Services.RobApi.RobControllerOperatingMode.Init:
                    return ControllerOperatingMode.Init;
                case RobotStudio.Services.RobApi.RobControllerOperatingMode.ManualReducedSpeed:
                    return ControllerOperatingMode.ManualReducedSpeed;
                case RobotStudio.Services.RobApi.RobControllerOperatingMode.ManualFullSpeed:
                    return ControllerOperatingMode.ManualFullSpeed;
                case RobotStudio.Services.RobApi.RobControllerOperatingMode.AutoChange:
                    return ControllerOperatingMode.AutoChange;
                case RobotStudio.Services.RobApi.RobControllerOperatingMode.ManualFullSpeedChange:
                    return ControllerOperatingMode.ManualFullSpeedChange;
                // Any RobApi value outside the six mapped modes, including Unknown, becomes
                // NotApplicable.
                default:
                    return ControllerOperatingMode.NotApplicable;
            }
        }

        internal static RobotStudio.Services.RobApi.RobControllerOperatingMode ConvertOperatingMode(ControllerOperatingMode newMode)
        {
            switch (newMode)
            {
                case ControllerOperatingMode.Auto:
                    return RobotStudio.Services.RobApi.RobControllerOperatingMode.Auto;
                case ControllerOperatingMode.Init:
                    return RobotStudio.Services.RobApi.RobControllerOperatingMode.Init;
                case ControllerOperatingMode.ManualReducedSpeed:
                    return RobotStudio.Services.RobApi.RobControllerOperatingMode.ManualReducedSpeed;
                case ControllerOperatingMode.ManualFullSpeed:
                    return RobotStudio.Services.RobApi.RobControllerOperatingMode.ManualFullSpeed;
                case ControllerOperatingMode.AutoChange:
                    return RobotStudio.Services.RobApi.RobControllerOperatingMode.AutoChange;
                case ControllerOperatingMode.ManualFullSpeedChange:
                    return RobotStudio.Services.RobApi.RobControllerOperatingMode.ManualFullSpeedChange;
                // Any public value outside the six mapped modes, including NotApplicable, becomes
                // Unknown, so those two values map onto each other.
                default:
                    return RobotStudio.Services.RobApi.RobControllerOperatingMode.Unknown;
            }
        }

		/// <summary>
		/// Gets the new operating mode.
		/// </summary>
		public ControllerOperatingMode NewMode
		{
			get { return _mode; }
		}
	}
}
