namespace RobotStudio.Services.RobApi.Transport.RobAPI1Direct
{
    /// <summary>
    /// Application messaging header (RAM in RobApi)
    /// </summary>
    public class RAMHeader
    {
        /// <summary>
        /// 1 byte
        /// </summary>
        public byte RAMHdrSize;

        /// <summary>
        /// 1 byte
        /// </summary>
        public byte RAMReserved;

        /// <summary>
        /// What cause of transmission, 1 byte
        /// </summary>
        public RAMCauseOfTransmission RAMCauseOfTrans;

        /// <summary>
        /// How many RADs are in the message, 1 byte
        /// </summary>
        public byte RAMNoOfRad;

        /// <summary>
        /// 4 bytes
        /// </summary>
        public uint RAMControl1;

        /// <summary>
        /// 4 bytes
        /// </summary>
        public uint RAMControl2;
    }
}
