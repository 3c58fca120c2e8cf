/*
 * Deletes one Rapid instruction from the program text and restores it on undo. Execute decides
 * once whether to remove the whole line or only the instruction's range, and saves that choice
 * with the text and range. Undo and Redo follow the same choice, so Execute must run before
 * either.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// Command to delete a Rapid instruction.
    /// </summary>
    public class DeleteRapidInstructionCommand : Command
    {
        private DRAVEVIO.Robotics.Paint.Rapid.Instruction _instruction;
        private string _instructionString;
        private RapidProgram _rapidProgram;
        private DRAVEVIO.Robotics.Paint.Rapid.TextRange _oldRange;
        /// <summary>
        /// Starts true and is cleared only when Execute falls back to deleting the range.
        /// </summary>
        private bool _deleteLine = true;

        public DeleteRapidInstructionCommand(DRAVEVIO.Robotics.Paint.Rapid.Instruction instruction, RapidProgram rapidProgram)
        {
            _instruction = instruction;
            _rapidProgram = rapidProgram;
        }

        internal override RapidProgram RapidProgram
        {
            get { return _rapidProgram; }
        }

        internal override bool Execute(DrawableController controller)
        {
            _instructionString = _instruction.ToString();
            _oldRange = _instruction.Range;
            // The whole line is removed only when the instruction fits on one line and that line,
            // trimmed, equals the instruction text exactly. Any other content on the line means
            // only the range goes.
            if (_oldRange.Start.Line == _oldRange.End.Line)
            {
                string lineContents = _rapidProgram.GetLine(_oldRange.End.Line);
                lineContents = lineContents.Trim();
                if (_instructionString == lineContents)
                    return _rapidProgram.DeleteLine(_oldRange.End.Line);
            }
            _deleteLine = false;
            return _rapidProgram.DeleteRange(_oldRange);
        }

        internal override bool Undo(DrawableController controller)
        {
            if (_deleteLine)
            {
                // The start column is passed with the text so the line is re-created at the
                // instruction's original column.
                return _rapidProgram.InsertLine(_oldRange.Start.Line, _instructionString, _oldRange.Start.Column);
            }
            else
            {
                // Reinserts the text at the range start, which is where DeleteRange removed it.
                return _rapidProgram.Insert(_oldRange.Start, _instructionString);
            }
        }

        internal override bool Redo(DrawableController controller)
        {
            if (_deleteLine)
            {
                return _rapidProgram.DeleteLine(_oldRange.End.Line);
            }
            else
            {
                return _rapidProgram.DeleteRange(_oldRange);
            }
        }
    }
}
