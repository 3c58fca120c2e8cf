namespace Internal
{
    /// <summary>
    /// Contains information about an I/O unit
    /// </summary>
    public struct IOUnitData
    {
        /// <summary>
        /// Status of the IO unit.
        /// </summary>
        public byte mask;

        /// <summary>
        /// The IO unit type.
        /// </summary>
        public byte data;
    }
}
