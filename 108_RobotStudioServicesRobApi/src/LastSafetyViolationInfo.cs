using System;

namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// This structure holds the information about the last safety violation per mechanical unit.
    /// </summary>
    public struct LastSafetyViolationInfo
    {
        /// <summary>
        /// The arm configuration angles.
        /// </summary>
        public double[] axesPositions;

        /// <summary>
        /// The arm configuration speeds or null if the robot is stopped.
        /// </summary>
        public double[] axesSpeeds;

        /// <summary>
        /// The TCP position and orientation. Contains RobTypePos.IsValid = false if the robot is stopped.
        /// </summary>
        public RobTypePos tcp;

        /// <summary>
        /// The mechanical flange position and orientation. Contains RobTypePose.IsValid = false if the robot is stopped.
        /// </summary>
        public RobTypePose flangePose;

        /// <summary>
        /// The violation number which identifies this last violation.
        /// </summary>
        public UInt32 violationNumber;

        /// <summary>
        /// The id of the tool closest to a safety violation or -1 if the robot is stopped.
        /// </summary>
        public Int32 toolId;

        /// <summary>
        /// The drive id assigned to the mechanical unit or -1 if the robot is stopped.
        /// </summary>
        public Int32 driveId;

        /// <summary>
        /// Bit set with an arm supervision triggering on a SSV associated tool.
        /// </summary>
        public UInt32[] toolSSVViolationIds;

        /// <summary>
        /// Bit set with an stop point associated with a supervision triggering.
        /// </summary>
        public UInt32[] upperArmInViolationIds;

        /// <summary>
        /// Bit set with triggered tool position supervisions.
        /// </summary>
        public UInt32[] toolPositionViolationIds;

        /// <summary>
        /// Bit set with active high priority TCP position supervisions.
        /// </summary>
        public UInt32[] toolPositionActiveIds;

        /// <summary>
        /// Bit set with triggered tool speed supervisions.
        /// </summary>
        public UInt32[] toolSpeedViolationIds;

        /// <summary>
        /// Bit set with active high priority TCP speed supervisions.
        /// </summary>
        public UInt32[] toolSpeedActiveIds;

        /// <summary>
        /// Bit set with joint range supervisions that triggered a safety stop.
        /// </summary>
        public UInt32[] axisRangeViolationIds;

        /// <summary>
        /// Bit set with active high priority axis range supervisions.
        /// </summary>
        public UInt32[] axisRangeActiveIds;
    }
}
