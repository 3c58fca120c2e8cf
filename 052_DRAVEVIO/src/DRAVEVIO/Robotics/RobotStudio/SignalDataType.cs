namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// Defines configuration I/O signal types.
    /// </summary>
    public enum SignalDataType
    {
        /// <summary>
        /// Unknown signal type. Should not be used.
        /// </summary>
        Unknown,
        /// <summary>
        /// Number signal type (for AO and GO signals).
        /// </summary>
        Analog,
        /// <summary>
        /// Bit signal type (for AI, DI, DO, and GI signals).
        /// </summary>
        Digital,
        /// <summary>
        /// String signal type (for SI and SO signals).
        /// </summary>
        String
    }
}
