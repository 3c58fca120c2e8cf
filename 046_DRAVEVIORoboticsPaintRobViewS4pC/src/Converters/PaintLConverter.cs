/*
 * Rewrites PaintL calls into the IRC5 form. Each argument whose type name is not in the IRC5 list
 * is dropped, and the kept arguments are joined again in their original order. The text spanning
 * all the original arguments is then replaced in one edit. CreateRange builds that spanning range
 * from the ranges of the individual arguments.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DRAVEVIO.Robotics.Paint.Rapid;

namespace DRAVEVIO.Robotics.Paint.RobView.S4pConverter.Converters
{
    partial class PaintLConverter : IInstructionConverter
    {
        #region IInstructionConverter Members

        public string InstructionName
        {
            get { return "PaintL"; }
        }

        /// <summary>
        /// The arguments an IRC5 PaintL takes.
        /// </summary>
        private static readonly string[] Irc5Arguments = { "ToPoint", "Speed", "Zone", "Tool", "WObj" };

        /// <summary>
        /// Writes the arguments again without those the IRC5 PaintL does not take. Returns null
        /// when the instruction already has the IRC5 form.
        /// </summary>
        public IConverterMessage Convert(Document document, Instruction instruction)
        {
            List<TextRange> ranges = new List<TextRange>();
            List<string> removed = new List<string>();
            StringBuilder arguments = new StringBuilder();
            foreach (InstructionArgument argument in instruction.Arguments)
            {
                ranges.Add(argument.Range);
                // The type name is matched without regard to case. Every argument's range is
                // recorded, the dropped ones included, so the replaced text covers them too.
                if (Array.FindIndex(Irc5Arguments, name => name.Equals(argument.ArgumentType.Name, StringComparison.OrdinalIgnoreCase)) == -1)
                {
                    removed.Add(argument.ToString());
                    continue;
                }
                if (arguments.Length > 0)
                {
                    // An optional argument is appended after a space, any other after a comma. No
                    // separator goes before the first kept argument.
                    arguments.Append(argument.Optional ? " " : ", ");
                }
                arguments.Append(argument.ToString());
            }
            if (removed.Count == 0)
            {
                return null;
            }

            // The line is read before Replace edits the document.
            int line = instruction.Range.Start.Line + 1;
            document.Replace(CreateRange(ranges), arguments.ToString());
            return ConverterMessage.CreateWarning(line, InstructionName + ": " + string.Join(" ", removed.ToArray()) + " removed, IRC5 has no such argument");
        }

        /// <summary>
        /// This needs at least one range; Convert calls it only after finding an argument to drop,
        /// so the list is never empty here. Each bound is widened separately, to the lowest start
        /// line and column and the highest end line and column. For example, (2,10)-(2,14) and
        /// (2,16)-(2,20) give (2,10)-(2,20).
        /// </summary>
        private TextRange CreateRange(List<TextRange> ranges)
        {
            TextRange range = ranges[0];
            foreach (TextRange r in ranges)
            {
                if (range.Start.Line > r.Start.Line)
                {
                    range.Start.Line = r.Start.Line;
                }
                if (range.Start.Column > r.Start.Column)
                {
                    range.Start.Column = r.Start.Column;
                }
                if (range.End.Line < r.End.Line)
                {
                    range.End.Line = r.End.Line;
                }
                if (range.End.Column < r.End.Column)
                {
                    range.End.Column = r.End.Column;
                }
            }
            return range;
        }

        #endregion
    }
}
