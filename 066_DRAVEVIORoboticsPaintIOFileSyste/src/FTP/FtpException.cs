using System;
using System.Runtime.Serialization;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.FTP
{
    /// <summary>
    /// A FtpException for reporting FTP errors
    /// Good for raising and debugging
    /// </summary>
    [Serializable]
    public class FtpException : Exception
    {
        /// <summary>
        /// A c'tor for serialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected FtpException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// A c'tor
        /// </summary>
        public FtpException()
            : base()
        {
        }

        /// <summary>
        /// A c'tor with a message and an inner exception
        /// </summary>
        /// <param name="message"></param>
        /// <param name="ex"></param>
        public FtpException(string message, Exception ex)
            : base(message, ex)
        {
        }

        /// <summary>
        /// A c'tor with a message
        /// </summary>
        /// <param name="message"></param>
        public FtpException(string message)
            :base(message)
        {
            
        }

    }
}
