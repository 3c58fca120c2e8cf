namespace Internal
{
    /// <summary>
    /// States the physical state of an I/O unit.
    /// </summary>
    public enum IOUnitPhysState
    {
        /// <summary>
        /// The physical state is unknown.
        /// </summary>
        Unknown,

        /// <summary>
        /// The I/O unit is physically deactivated.
        /// </summary>
        Deactivated,

        /// <summary>
        /// The I/O unit is physically running.
        /// </summary>
        Running,

        /// <summary>
        /// The I/O unit has an error.
        /// </summary>
        Error,

        /// <summary>
        /// The I/O unit is not connected.
        /// </summary>
        Unconnected,

        /// <summary>
        /// The I/O unit is undefined.
        /// </summary>
        Unconfigured,

        /// <summary>
        /// The I/O unit is starting up.
        /// </summary>
        Startup,

        /// <summary>
        /// The I/O unit is initialized.
        /// </summary>
        Init
    }
}
