namespace Adapters
{
    using DRAVEVIO.Robotics.Controllers.Internal;

    /// <summary>
    /// Encapsulates IO Bus state information;
    /// </summary>
    public class IOBusStateInfo
    {
        /// <summary>
        /// Logical value.
        /// </summary>
        public IOBusLogState LogicalValue { get; set; }

        /// <summary>
        /// Physical value.
        /// </summary>
        public IOBusPhysState PhysicalValue { get; set; }

        /// <summary>
        /// Stores the logical and physical bus states exactly as given, with no checks.
        /// </summary>
        internal IOBusStateInfo(IOBusLogState logical, IOBusPhysState physical)
        {
            this.LogicalValue = logical;
            this.PhysicalValue = physical;
        }
    }
}
