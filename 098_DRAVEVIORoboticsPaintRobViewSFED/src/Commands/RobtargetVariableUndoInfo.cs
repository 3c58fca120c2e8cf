using System;
using DRAVEVIO.Robotics.Paint.Rapid;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// Contains information about how to restore a robtarget declaration.
    /// </summary>
    internal class RobtargetVariableUndoInfo
    {
        /// <summary>
        /// Position of the robtarget variable declaration.
        /// </summary>
        internal TextRange Range
        {
            // Get-only, so each value can be set only in the constructor and stays fixed for the
            // life of the undo entry.
            get;
        }

        /// <summary>
        /// Robtarget variable declaration.
        /// </summary>
        internal string Text
        {
            get;
        }

        /// <summary>
        /// True if the text of <see cref="Range"/> contains the end of the line.
        /// </summary>
        internal bool LineFlag
        {
            // This flag is not derived from Range or Text and must be supplied by the caller.
            get;
        }

        /// <summary>
        /// Creates a new instance of <see cref="RobtargetVariableUndoInfo"/>.
        /// </summary>
        /// <param name="range">Position of the declaration.</param>
        /// <param name="text">Robtarget variable declaration.</param>
        /// <param name="lineFlag">True if <paramref name="range"/> contains the end of the line.</param>
        internal RobtargetVariableUndoInfo(TextRange range, string text, bool lineFlag)
        {
            // The three values are stored exactly as given, with no null or range checks, so a
            // null text or an empty range is kept as it is.
            Range = range;
            Text = text;
            LineFlag = lineFlag;
        }
    }
}
