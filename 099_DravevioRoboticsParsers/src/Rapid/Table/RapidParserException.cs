/*
 * The exception thrown for symbol-table errors such as duplicate definitions. It can carry the
 * token where the problem began.
 */
using Antlr4.Runtime;
using System;
using System.Runtime.Serialization;
namespace Dravevio.Robotics.Parsers.Rapid.Table
{
    [Serializable]
    class RapidParserException : Exception
    {
        IToken _start;
        public RapidParserException()
        {
        }

        public RapidParserException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Only this constructor sets Start; every other constructor leaves it null, so catch sites
        /// must allow for a missing token.
        /// </summary>
        public RapidParserException(string message, IToken start)
            :this(message)
        {
            this.Start = start;
        }

        public RapidParserException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// The serialization constructor restores only what Exception stores, so Start is null
        /// after deserialization.
        /// </summary>
        protected RapidParserException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        public IToken Start
        {
            get
            {
                return _start;
            }
            private set
            {
                _start = value;
            }
        }
    }
}
