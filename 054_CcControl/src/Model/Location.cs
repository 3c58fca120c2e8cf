/*
 * Exposes the line and column of a parser location to callers outside the parser.
 */
using Parsers;

namespace CcControl.Model
{
    public class Location
    {
        private Parsers.Location _location;

        public Location(Parsers.Location location)
        {
            _location = location;
        }

        public int Line { get { return _location.Line; } }
        public int Column { get { return _location.Column; } }
    }
}
