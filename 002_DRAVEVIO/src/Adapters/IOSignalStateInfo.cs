namespace Adapters
{
    using DRAVEVIO.Robotics.Controllers;
    using RobotStudio.Services.RobApi;

    /// <summary>
    /// Encapsulates IO Signal state information;
    /// </summary>
    public class IOSignalStateInfo
    {
        /// <summary>
        /// Any logical state other than Blocked leaves Blocked false. Null values give
        /// IOSignalValue objects with zero value and quality.
        /// </summary>
        public IOSignalStateInfo(RobIOSignalLogicalState state, RobIOSignalValue logical, RobIOSignalValue physical)
        {
            Blocked = state == RobIOSignalLogicalState.Blocked;
            LogicalValue = new IOSignalValue(logical);
            PhysicalValue = new IOSignalValue(physical);
        }

        /// <summary>
        /// Signal blocked.
        /// </summary>
        public bool Blocked { get; set; }

        /// <summary>
        /// Logical value.
        /// </summary>
        public IOSignalValue LogicalValue { get; set; }

        /// <summary>
        /// Physical value.
        /// </summary>
        public IOSignalValue PhysicalValue { get; set; }
    }
}
