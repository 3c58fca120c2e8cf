using System;

namespace CcControl
{
    /// <summary>
    /// A colour-change text that does not parse; the message tells what and where. Exceptions of
    /// the parser library are wrapped, so callers catch this one type.
    /// </summary>
    public class ParserException : Exception
    {
        public ParserException(string message) : base(message)
        {
        }

        public ParserException(Parsers.ParserException inner) : base(inner.Message, inner)
        {
        }
    }
}
