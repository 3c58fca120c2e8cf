/*
 * Holds a position, line and column, taken either from explicit integers or from an Irony
 * SourceLocation. It adds equality and ordering, and both look only at line and column, never at
 * position.
 */
using Irony.Parsing;
using System;

namespace Parsers
{
    public class Location : IComparable<Location>
    {
        SourceLocation _sourceLocation = new SourceLocation();
        /// <summary>
        /// A value of -1 makes the matching getter read the wrapped SourceLocation instead. The
        /// integer constructor overwrites all three fields, so only an explicit -1 falls back. The
        /// SourceLocation constructor leaves them at -1.
        /// </summary>
        int _pos = -1;
        int _line = -1;
        int _column = -1;
        public Location(int pos = 0, int line = 0, int column = 0)
        {
            _pos = pos;
            _line = line;
            _column = column;
        }

        public Location(SourceLocation sourceLocation)
        {
            _sourceLocation = sourceLocation;
        }

        public int Position
        {
            get
            {
                if (_pos != -1)
                    return _pos;
                return _sourceLocation.Position;
            }
        }

        public int Line
        {
            get
            {
                if (_line != -1)
                    return _line;
                return _sourceLocation.Line;
            }
        }

        public int Column
        {
            get
            {
                if (_column != -1)
                    return _column;
                return _sourceLocation.Column;
            }
        }

        public override string ToString()
        {
            return "Ln " + Line + " Col " + Column; 
        }

        public override bool Equals(object obj)
        {
            // The type test also fails for null, so Equals(null) returns false.
            if (!(obj is Location))
                return false;
            Location location = (Location)obj;
            return this.Line == location.Line && this.Column == location.Column;
        }

        /// <summary>
        /// A null operand compares equal only to another null.
        /// </summary>
        public static bool operator ==(Location loc1, Location loc2)
        {
            if (ReferenceEquals(loc1, loc2))
                return true;
            if (ReferenceEquals(loc1, null) || ReferenceEquals(loc2, null))
                return false;
            return loc1.Line == loc2.Line && loc1.Column == loc2.Column;
        }

        public static bool operator !=(Location loc1, Location loc2)
        {
            return !(loc1 == loc2);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }


        /// <summary>
        /// Orders by line first, then by column. On the same line a column of -1 sorts after any
        /// positive column, so (Ln 3, Col -1) compared with (Ln 3, Col 5) gives 1.
        /// </summary>
        public int CompareTo(Location other)
        {
            if (this.Equals(other))
                return 0;
            if (this.Line > other.Line)
                return 1;

            if(this.Line == other.Line)
            {
                if (Column == -1 & other.Column > 0) return 1;
                if (other.Column == -1 & Column > 0) return -1;
                return this.Column.CompareTo(other.Column);
            }
            return -1;
        }
    }
}
