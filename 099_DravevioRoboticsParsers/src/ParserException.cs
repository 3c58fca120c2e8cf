/*
 * Declares an internal exception for parser failures, with the standard Exception constructors
 * plus the protected serialization constructor that Serializable exception types use when
 * deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace Dravevio.Robotics.Parsers
{
    [Serializable]
    internal class ParserException : Exception
    {
        public ParserException()
        {
        }

        public ParserException(string message) : base(message)
        {
        }

        public ParserException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected ParserException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
