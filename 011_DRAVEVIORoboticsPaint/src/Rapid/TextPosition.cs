using System;
using System.Text;

namespace DRAVEVIO.Robotics.Paint.Rapid
{
    /// <summary>
    /// A line and column in a text. A negative line means the end of the text, and a negative
    /// column means the end of its line. Start is (0,0) and End is (-1,-1).
    /// </summary>
    public struct TextPosition
    {
        public int Line;
        public int Column;

        public static TextPosition Start
        {
            get { return new TextPosition(0, 0); }
        }

        public static TextPosition End
        {
            get { return new TextPosition(-1, -1); }
        }

        public TextPosition(int line, int column)
        {
            Line = line;
            Column = column;
        }

        public TextPosition(TextPosition other)
        {
            Line = other.Line;
            Column = other.Column;
        }

        public static bool operator ==(TextPosition pos1, TextPosition pos2)
        {
            return pos1.Line == pos2.Line && pos1.Column == pos2.Column;
        }

        public static bool operator !=(TextPosition pos1, TextPosition pos2)
        {
            return pos1.Line != pos2.Line || pos1.Column != pos2.Column;
        }

        /// <summary>
        /// A negative line sorts after every non-negative line. On the same line, a negative column
        /// sorts after every non-negative one, and two end-of-line positions are not greater than
        /// each other.
        /// </summary>
        public static bool operator >(TextPosition pos1, TextPosition pos2)
        {
            // *** end > other items  (absolute end is "greater" than all items)
            // *** items > 0 (all items wants absolute end to be greater)
            // item 1 > item 2 if line is "greater"
            // item 1 > item 2 if columns is "greater" and lines are equal

            if ((pos1.Line < 0) && (pos2.Line >= 0))
            {
                return true;
            }
            else if (pos1.Line == pos2.Line)
            {
                // pos without column means end of line
                if (pos1.Column < 0)
                {
                    return (pos2.Column >= 0);
                }
                else if (pos2.Column < 0)
                {
                    return false; // pos.column IS ok, pos2 is invalid
                }
                return (pos1.Column > pos2.Column);
            }
            else if ((pos1.Line >= 0) && (pos2.Line < 0))
            {
                return false;
            }
            else
            {
                return (pos1.Line > pos2.Line);
            }
        }

        /// <summary>
        /// The end markers count as the largest values here. Two positions on one line with
        /// negative columns are not less than each other.
        /// </summary>
        public static bool operator <(TextPosition pos1, TextPosition pos2)
        {
            // item 1 < item 2 if line is "less"
            // item 1 < item 2 if columns is "less" and lines are equal

            if ((pos1.Line >= 0) && (pos2.Line < 0))
            {
                return true;
            }
            else if (pos1.Line == pos2.Line)
            {
                // pos without column means end of line
                if (pos2.Column < 0)
                {
                    return pos1.Column >= 0;
                }
                else if (pos1.Column < 0)
                {
                    return false;
                }
                return (pos1.Column < pos2.Column);
            }
            else if ((pos1.Line < 0) && (pos2.Line >= 0))
            {
                return false;
            }
            else
            {
                return (pos1.Line < pos2.Line);
            }
        }

        /// <summary>
        /// A negative column on pos1 makes it at least as large as any position on the same line.
        /// </summary>
        public static bool operator >=(TextPosition pos1, TextPosition pos2)
        {
            // *** end > other items (absolute end is "greater" than all items)
            // *** items > 0 (all items wants absolute end to be greater)
            // item 1 >= item 2 if line is "greater"
            // item 1 >= item 2 if columns is "greater" and lines are equal

            if ((pos1.Line < 0) && (pos2.Line >= 0))
            {
                return true;
            }
            else if (pos1.Line == pos2.Line)
            {
                // pos without column means end of line
                if (pos1.Column < 0)
                {
                    return true;
                }
                else if (pos2.Column < 0)
                {
                    return false;
                }
                return (pos1.Column >= pos2.Column);
            }
            else if ((pos1.Line >= 0) && (pos2.Line < 0))
            {
                return false;
            }
            else
            {
                return (pos1.Line > pos2.Line);
            }
        }

        /// <summary>
        /// A negative column on pos2 makes every position on the same line less than or equal to
        /// it.
        /// </summary>
        public static bool operator <=(TextPosition pos1, TextPosition pos2)
        {
            // item 1 <= item 2 if line is "less"
            // item 1 <= item 2 if columns is "less" and lines are equal

            if ((pos1.Line >= 0) && (pos2.Line < 0))
            {
                return true;
            }
            else if (pos1.Line == pos2.Line)
            {
                // pos without column means end of line
                if (pos2.Column < 0)
                {
                    return true;
                }
                else if (pos1.Column < 0)
                {
                    return false; // pos.column is ok, pos2 is not
                }
                return (pos1.Column <= pos2.Column);
            }
            else if ((pos1.Line < 0) && (pos2.Line >= 0))
            {
                return false;
            }
            return (pos1.Line < pos2.Line);
        }

        public void SetFrom(TextPosition other)
        {
            Line = other.Line;
            Column = other.Column;
        }

        /// <summary>
        /// Produces text such as "[L3,C7]".
        /// </summary>
        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            text.Append("[L");
            text.Append(Line);
            text.Append(",C");
            text.Append(Column);
            text.Append(']');
            return text.ToString();
        }

        public override bool Equals(Object obj)
        {
            if (!(obj is TextPosition))
                return false;
            TextPosition position = (TextPosition)obj;

            if (!Column.Equals(position.Column))
                return false;
            if (!Line.Equals(position.Line))
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            // XOR makes (1,2) and (2,1) hash alike. Equal positions still get equal hashes, as
            // Equals requires.
            return Line.GetHashCode() ^ Column.GetHashCode();
        }
    }
}
