namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// The different operation modes of the controller. It can be in Manual or Automatic mode.
    /// </summary>
    public enum RobOperationMode : int
    {
        /// <summary>
        /// Auto mode. The robot is in automatic mode. It performs a normal program execution.
        /// </summary>
        Auto        = 0,

        /// <summary>
        /// Initial Operation mode (for changing between Auto and Manual mode). The controller is changing between Manual and Automatic mode.
        /// </summary>
        InitOp      = 1,

        /// <summary>
        /// Manual Reduced Speed mode. The robot is in manual mode for jogging or programming. 
        /// The robot may also be jogged by the jog windows in RobotStudio. 
        /// Jogging while the robot is in this mode, runs the robot with reduced speed.
        /// </summary>
        Manr        = 2,

        /// <summary>
        /// Manual Full Speed mode. Jogging while the robot is in this mode, runs the robot with full speed.
        /// </summary>
        Manf        = 3,

        /// <summary>
        /// The controller is switching to Automatic mode.
        /// </summary>
        AutoChange  = 4,

        /// <summary>
        /// The controller is switching to Manual Reduced Speed mode.
        /// </summary>
        ManfChange  = 5,

        /// <summary>
        /// Past the ordinary modes. Code that maps controller values onto this enum should not
        /// assume values run in order of mode change.
        /// </summary>
        UndefinedMode = 6
    }
}
