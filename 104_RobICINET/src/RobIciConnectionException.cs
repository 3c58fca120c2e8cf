/*
 * Thrown when a request cannot be sent because there is no connection to the server.
 */
using System;
using System.Runtime.Serialization;

namespace RobICI.NET
{
    [Serializable]
    public class RobIciConnectionException : Exception
    {
        public RobIciConnectionException()
        {
        }

        public RobIciConnectionException(string message) : base(message)
        {
        }

        public RobIciConnectionException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor used by the runtime for a type marked [Serializable].
        /// </summary>
        protected RobIciConnectionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
