namespace Internal
{
    /// <summary>
    /// Indicates the I/O bus logical state.
    /// </summary>
    public enum IOBusLogState
    {
        /// <summary>
        /// The I/O bus logical state is unknown.
        /// </summary>
        Unknown,  

        /// <summary>
        /// The I/O bus logical state is stopped.
        /// </summary>
        Stopped, 

        /// <summary>
        /// The I/O bus logical state is started.
        /// </summary>
        Started
    }

}
