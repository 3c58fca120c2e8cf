namespace DRAVEVIO.Robotics.RobotStudio {
    /// <summary>
    /// Defines the interpolation type for a signal.
    /// </summary>
    public enum SignalInterpolationType
    {
        /// <summary>
        /// No interpolation. Signals are evaluated to closest s simulation event.
        /// </summary>
        None,
        /// <summary>
        /// Linear interplation.
        /// </summary>
        Linear,
        /// <summary>
        /// Discrete events evaluation. Signals are evaluated to closest previous simulation event.
        /// </summary>
        Step,
        /// <summary>
        /// The value is held constant until the next value.
        /// </summary>
        Constant
    }
}
