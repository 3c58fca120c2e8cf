namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// Defines built-in quantity types.
    /// </summary>
    public enum BuiltinQuantity
    {
        /// <summary>
        /// No quantity.
        /// </summary>
        Scalar = 0,

        /// <summary>
        /// Represents time.
        /// </summary>
        Time = 1,

        /// <summary>
        /// Represents length.
        /// </summary>
        Length = 2,

        /// <summary>
        /// Represents angle.
        /// </summary>
        Angle = 3,

        /// <summary>
        /// Represents velocity.
        /// </summary>
        Velocity = 4,

        /// <summary>
        /// Represents acceleration.
        /// </summary>
        Acceleration = 5,

        /// <summary>
        /// Represents angular velocity.
        /// </summary>
        AngularVelocity = 6,

        /// <summary>
        /// Represents area.
        /// </summary>
        Area = 7,

        /// <summary>
        /// Represents volume.
        /// </summary>
        Volume = 8,

        /// <summary>
        /// Represents inertia.
        /// </summary>
        Inertia = 9,

        /// <summary>
        /// Represents power.
        /// </summary>
        Power = 10,

        /// <summary>
        /// Represents energy.
        /// </summary>
        Energy = 11,

        /// <summary>
        /// Represents mass.
        /// </summary>
        Mass = 12,

        /// <summary>
        /// Represents a quaternion.
        /// </summary>
        Quaternion = 13
    }
}
