namespace DRAVEVIO.Robotics.RobotStudio.Controllers
{
    /// <summary>
    /// Attributes of the built-in Online Data Recorder signals.
    /// </summary>
    public enum BuiltInOnlineDataRecorderMotionSignal
    {
        /// <summary>
        /// Unknown signal.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Maximum acceleration across all robot axes in Robot World Coordinate System.
        /// </summary>
        MaximumLinearAccelerationInWorld = 1,
        /// <summary>
        /// The three closest joints to its respective limit.
        /// </summary>
        NearJointLimit = 2,
        /// <summary>
        /// Total motor power consumption.
        /// </summary>
        TotalMotorPowerConsumption = 3,
        /// <summary>
        /// These members are listed out of numeric order and without documentation; each name is
        /// tied to the explicit number given, so changing a number changes which signal the name
        /// refers to.
        /// </summary>
        TargetChanged = 9875,
        ToolChanged = 9873,
        WorkObjectChanged = 9872,
        ZoneEntered = 9871,
        ZoneLeft = 9870,
        FinePointReached = 9869,
        JointStream = 9876,
        TCPSpeedInCurrentWorkObject = 9878,
        OrientationSpeedInCurrentWorkObject = 9879,
        TCPLinearAccelerationInWorld = 9880,
        TCPPositionXInCurrentWorkObject = 9881,
        TCPPositionYInCurrentWorkObject = 9882,
        TCPPositionZInCurrentWorkObject = 9883,
        TCPOrientationQ1InCurrentWorkObject = 9884,
        TCPOrientationQ2InCurrentWorkObject = 9885,
        TCPOrientationQ3InCurrentWorkObject = 9886,
        TCPOrientationQ4InCurrentWorkObject = 9887,
        RobotConfigurationCf1 = 9888,
        RobotConfigurationCf4 = 9889,
        RobotConfigurationCf6 = 9890,
        RobotConfigurationCfx = 9891,
        /// <summary>
        /// TotalMotorPower has a different value from TotalMotorPowerConsumption above, so the two
        /// are distinct members.
        /// </summary>
        TotalMotorPower = 8083,
    }
}
