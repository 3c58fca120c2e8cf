/*
 * Holds the line, column and character index of a token's start, copied from an ANTLR token, where
 * lines count from 1 and columns from 0. The setters are internal so that Variable.Convert can
 * move an end position.
 */
using Antlr4.Runtime;
using System;

namespace Dravevio.Robotics.Parsers.Rapid.Dom
{
    public class TextPosition
    {
        internal TextPosition(IToken start)
        {
            Line = start.Line;
            Column = start.Column;
            Index = start.StartIndex;
        }

        public int Line
        {
            get;
            internal set;
        }

        public int Column
        {
            get;
            internal set;
        }

        public int Index
        {
            get;
            internal set;
        }

        public override string ToString()
        {
            return "L:" + Line + "C:" + Column;
        }
    }
}
