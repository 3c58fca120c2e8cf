/*
 * A pair of TextPositions marking a span that may be stored in either order. Contains, StartOf and
 * EndOf use TextPosition's ordering, and FixOrder swaps the ends into ascending order in place.
 * Equality compares both ends exactly, so a range and its reversed form are not equal.
 */
using System;
using System.Text;

namespace DRAVEVIO.Robotics.Paint.Rapid
{
    public struct TextRange
    {
        public TextPosition Start;
        public TextPosition End;

        public static TextRange All
        {
            get { return new TextRange(TextPosition.Start, TextPosition.End); }
        }

        /// <summary>
        /// An empty range at the very start; Variable uses it as the starting range of parts that
        /// are not yet parsed.
        /// </summary>
        public static TextRange None
        {
            get { return new TextRange(TextPosition.Start, TextPosition.Start); }
        }

        public TextRange(TextRange range)
            : this()
        {
            Start = range.Start;
            End = range.End;
        }

        public TextRange(TextPosition start, TextPosition end)
            : this()
        {
            Start = start;
            End = end;
        }

        /// <summary>
        /// Sets every nested field directly, so the struct is fully assigned without calling
        /// this().
        /// </summary>
        public TextRange(int lineStart,
                          int columnStart,
                          int lineEnd,
                          int columnEnd)
        {
            Start.Line = lineStart;
            Start.Column = columnStart;
            End.Line = lineEnd;
            End.Column = columnEnd;
        }

        /// <summary>
        /// Inclusive at both ends and independent of stored order: for (3,8)-(1,2), Start &gt; End,
        /// so position (2,0) passes End &lt;= position &amp;&amp; Start &gt;= position.
        /// </summary>
        public bool Contains(TextPosition position)
        {
            if (Start > End)
            {
                return End <= position && Start >= position;
            }
            else
            {
                return Start <= position && End >= position;
            }
        }

        /// <summary>
        /// Returns the earlier end, whichever field holds it.
        /// </summary>
        public static TextPosition StartOf(TextRange range)
        {
            if (range.Start > range.End)
            {
                return range.End;
            }

            else
            {
                return range.Start;
            }
        }

        /// <summary>
        /// Returns the later end; when both ends are equal, either branch gives the same position.
        /// </summary>
        public static TextPosition EndOf(TextRange range)
        {
            if (range.Start <= range.End)
            {
                return range.End;
            }
            else
            {
                return range.Start;
            }
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            text.Append('[');
            text.Append(Start.ToString());
            text.Append(',');
            text.Append(End.ToString());
            text.Append(']');
            return text.ToString();
        }

        public override bool Equals(Object obj)
        {
            if (!(obj is TextRange))
                return false;
            TextRange range = (TextRange)obj;

            if (!Start.Equals(range.Start))
                return false;
            if (!End.Equals(range.End))
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            return Start.GetHashCode() ^ End.GetHashCode();
        }

        public static bool operator ==(TextRange range1, TextRange range2)
        {
            return range1.Start == range2.Start && range1.End == range2.End;
        }

        public static bool operator !=(TextRange range1, TextRange range2)
        {
            return range1.Start != range2.Start || range1.End != range2.End;
        }

        /// <summary>
        /// Swaps only when Start is strictly greater, so equal ends stay put, and a range ending at
        /// the End sentinel already counts as ascending.
        /// </summary>
        public static void FixOrder(ref TextRange range)
        {
            if (range.Start > range.End)
            {
                TextPosition temp = range.End;
                range.End = range.Start;
                range.Start = temp;
            }
        }
    }
}
