namespace Internal
{
    /// <summary>
    /// Contains IO bus information.
    /// </summary>
    public struct IOBusData
    {
        /// <summary>
        /// The name of the bus.
        /// </summary>
        public string Name;

        /// <summary>
        /// The type of the bus.
        /// </summary>
        public string Type;

        /// <summary>
        /// The state of the bus.
        /// </summary>
        public IOBusPhysState State;
    }
}
