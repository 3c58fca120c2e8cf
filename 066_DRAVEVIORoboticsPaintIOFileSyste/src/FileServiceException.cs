using System;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem
{
    /// <summary>
    /// An exception for the file service.
    /// </summary>
    public class FileServiceException : Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">exception messages</param>
        public FileServiceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">exception messages</param>
        /// <param name="ex">ebxception object.</param>
        public FileServiceException(string message, Exception ex)
            : base(message, ex)
        {
        }
    }

    /// <summary>
    /// An exception for offline state.
    /// </summary>
    public class FileServiceOfflineException : FileServiceException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">exception messages</param>
        public FileServiceOfflineException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">exception messages</param>
        /// <param name="ex">ebxception object.</param>
        public FileServiceOfflineException(string message, Exception ex)
            : base(message, ex)
        {
        }
    }
}
