namespace RobotStudio.Services.RobApi.Transport.RobAPI1Direct
{
    using System;
    using System.Text;

    /// <summary>
    /// Defines the content of the RobApi message
    /// </summary>
    public class RAD
    {
        /// <summary>
        /// RAD length
        /// </summary>
        public ushort RADLength;

        /// <summary>
        /// Header size
        /// </summary>
        public byte RADHdrSize;

        /// <summary>
        /// See also <see cref="RADFormatType"/>
        /// </summary>
        public RADFormatType RADFormatType;

        /// <summary>
        /// RAD encoding
        /// </summary>
        public RADEncodingType RADEncoding;

        /// <summary>
        /// Response status
        /// </summary>
        public int ResponseStatus;

        /// <summary>
        /// Event status
        /// </summary>
        public int EventStatus;

        /// <summary>
        /// Event id
        /// </summary>
        public int EventId;

        /// <summary>
        /// Event time
        /// </summary>
        public DateTime EventTime;

        /// <summary>
        /// Data (RAPID code/parameters etc.)
        /// </summary>
        public byte[] Data;

        /// <summary>
        /// Gets the data as a string decoded by the ISO_8859_1 or the value defined by <see cref="RADEncoding"/>
        /// </summary>
        /// <returns>Returns the data as a string</returns>
        public string DataAsString()
        {
            if (Data == null)
            {
                return null;
            }

            return (RADEncoding == RADEncodingType.ISO_8859_1)
                    ? RobApiMessageFactory.ISO_8859_1.GetString(Data).TrimEnd('\0')
                    : Encoding.UTF8.GetString(Data).TrimEnd('\0');
        }
    }
}
