namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// List of jog modes, used when jogging in the Jog window in RobotStudio.
    /// </summary>
    public enum RobJogMode : int
    {
        /// <summary>
        /// The XYZ translation mode.
        /// </summary>
        Cartesian = 1,

        /// <summary>
        /// XYZ and related axes for mechanical unit ROB_1 in cartesian translation mode.
        /// </summary>
        AxisGroup1 = 2,

        /// <summary>
        /// XYZ and related axes for mechanical unit ROB_2 in cartesian translation mode.
        /// </summary>
        AxisGroup2 = 3,

        /// <summary>
        /// Align mode, i.e. the robot changes the new robot to rotate around the world X, Y or Z axis.
        /// </summary>
        Align = 4,

        /// <summary>
        /// Jog to Pose
        /// </summary>
        GoToPosition = 5,

        /// <summary>
        /// Jog my modifying the robot configuration
        /// </summary>
        Configuration = 6,
    }
}
