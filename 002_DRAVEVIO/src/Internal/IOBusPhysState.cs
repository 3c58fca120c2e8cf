namespace Internal
{
    /// <summary>
    /// States the physical state of an I/O Bus.
    /// </summary>
    public enum IOBusPhysState
    {
        /// <summary>
        /// The physical state is unknown.
        /// </summary>
        Unknown,

        /// <summary>
        /// The bus is physically halted.
        /// </summary>
        Halted,

        /// <summary>
        /// The bus is physically running.
        /// </summary>
        Running,

        /// <summary>
        /// The bus has an error.
        /// </summary>
        Error,

        /// <summary>
        /// The bus is starting up.
        /// </summary>
        Startup,    

        /// <summary>
        /// The bus is in init state.
        /// </summary>
        Init       
    }
}
