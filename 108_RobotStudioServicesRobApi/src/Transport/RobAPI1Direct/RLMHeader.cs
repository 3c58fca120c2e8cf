namespace RobotStudio.Services.RobApi.Transport.RobAPI1Direct
{
    /// <summary>
    /// Standard messaging header (RLM in RobApi)
    /// </summary>
    public class RLMHeader
    {
        /// <summary>
        /// Header start
        /// </summary>
        public ushort RLMHdrStart;

        /// <summary>
        /// One byte
        /// </summary>
        public byte RLMVersion;

        /// <summary>
        /// One byte
        /// </summary>
        public byte RLMHdrSize;

        /// <summary>
        /// Message length
        /// </summary>
        public uint RLMLength;

        /// <summary>
        /// Transaction number
        /// </summary>
        public ushort RLMTransactNo;

        /// <summary>
        /// RLM service
        /// </summary>
        public RLMService RLMService;

        /// <summary>
        /// Reserved for future
        /// </summary>
        public byte RLMReserved;
     }
}
