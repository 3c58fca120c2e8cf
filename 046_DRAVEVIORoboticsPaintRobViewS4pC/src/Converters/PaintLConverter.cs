using System.Collections.Generic;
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
        /// Widens the first range in place to cover every range in the list. The list must not be
        /// empty, and ranges[0] itself is changed.
        /// </summary>
        private TextRange CreateRange(List<TextRange> ranges)
        {
            TextRange range = ranges[0];
            foreach (TextRange r in ranges)
            {
                if (range.Start.Line > r.Start.Line)
                {
                    // Start and end lines and columns are widened separately, so the columns can
                    // come from different ranges.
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
