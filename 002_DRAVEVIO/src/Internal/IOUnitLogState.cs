namespace Internal
{
    /// <summary>
    /// Indicates the I/O unit logical state.
    /// </summary>
    public enum IOUnitLogState
    {
        /// <summary>
        /// The I/O unit logical state is unknown.
        /// </summary>
        Unknown,    

        /// <summary>
        /// The I/O unit logical state is disabled.
        /// </summary>
        Disabled,   

        /// <summary>
        /// The I/O unit logical state is enabled.
        /// </summary>
        Enabled     
    }
}
