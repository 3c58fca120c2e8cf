/*
 * Pairs the start and end positions of a parsed element; ToString joins them with one space, as in
 * "L:1C:0 L:4C:8".
 */
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;

namespace Dravevio.Robotics.Parsers.Rapid.Dom
{
    public class TextRange
    {
        public TextPosition Start { get; internal set; }
        public TextPosition End { get; internal set; }

        public override string ToString()
        {
            return Start + " " + End;
        }
    }
}
