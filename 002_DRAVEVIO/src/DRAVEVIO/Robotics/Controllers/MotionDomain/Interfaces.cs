using System;


namespace DRAVEVIO.Robotics.Controllers.MotionDomain
{
    /// <summary>
    /// Mechanical unit type
    /// </summary>
    public enum MechanicalUnitType
    {
        /// <summary>
        /// None
        /// </summary>
        None,
        /// <summary>
        /// Tool center point (TCP) robot
        /// </summary>
        TcpRobot,
        /// <summary>
        /// Multi axes mechanical unit
        /// </summary>
        MultiAxes,
        /// <summary>
        /// Single axis
        /// </summary>
        SingleAxis
    }

    /// <summary>
    /// Mechanical unit status
    /// </summary>
    public enum MechanicalUnitStatus
    {
        /// <summary>
        /// Undefined
        /// </summary>
        Undefined,
        /// <summary>
        /// Initiated
        /// </summary>
        Initiated,
        /// <summary>
        /// Not commutated
        /// </summary>
        NotCommutated,
        /// <summary>
        /// Not calibrated
        /// </summary>
        NotCalibrated,
        /// <summary>
        /// Not synchronized
        /// </summary>
        NotSynchronized,
        /// <summary>
        /// Synchronized
        /// </summary>
        Synchronized
    }

    /// <summary>
    /// Coordinate system types
    /// </summary>
    public enum CoordinateSystemType
    {
        /// <summary>
        /// Base
        /// </summary>
        Base = 2,
        /// <summary>
        /// Undefined
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Tool
        /// </summary>
        Tool = 3,
        /// <summary>
        /// Work object
        /// </summary>
        WorkObject = 4,
        /// <summary>
        /// World
        /// </summary>
        World = 1
    }
}
