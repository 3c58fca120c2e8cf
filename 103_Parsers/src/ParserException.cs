/*
 * An exception for parse failures that optionally carries a Location. The Location is null when
 * only a message is given.
 */
using Irony.Parsing;
using System;

namespace Parsers
{
    public class ParserException : Exception
    {
        Location _location = null;

        public ParserException(string message) : base(message)
        {

        }

        public ParserException(string message, SourceLocation sourceLocation) : this(message)
        {
            _location = new Location(sourceLocation);
        }

        public Location Location { get { return _location; } }
    }
}
