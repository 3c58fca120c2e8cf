/*
 * Removes one move instruction from the program text and can put it back. Execute saves the
 * instruction's text and range, then deletes either its whole line or only its range; _deleteLine
 * records which. Undo and Redo repeat the matching insert or delete from those saved values, so
 * Execute must run first.
 */
using System;
using DRAVEVIO.Robotics.Paint.Rapid;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// Deletes a move instruction.
    /// </summary>
    public class DeleteMoveInstructionCommand : Command
    {
        #region Member Variables
        MoveInstruction _moveInstruction;
        RapidProgram _rapidProgram;

        // Undo/Redo variables
        TextRange _oldRange;
        string _instructionString;
        bool _deleteLine = true; // used to know what the Undo action should do with the range
        #endregion

        #region Constructor
        public DeleteMoveInstructionCommand(MoveInstruction moveInstruction, RapidProgram rapidProgram)
        {
            _moveInstruction = moveInstruction;
            _rapidProgram = rapidProgram;
        }
        #endregion

        #region Properties
        internal override RapidProgram RapidProgram
        {
            get { return _rapidProgram; }
        }
        #endregion

        #region Methods
        internal override bool Execute(DrawableController controller)
        {
            _instructionString = _moveInstruction.Instruction.ToString();
            _oldRange = _moveInstruction.Instruction.Range;

            // The whole line is deleted only when the instruction sits on one line and that line,
            // trimmed of indentation, is exactly the instruction text. Otherwise only the range is
            // deleted, so other code on the line stays.
            if (_oldRange.Start.Line == _oldRange.End.Line)
            {
                string line = _rapidProgram.GetLine(_oldRange.End.Line);
                line = line.Trim();

                if (_instructionString == line)
                {
                    return _rapidProgram.DeleteLine(_oldRange.End.Line);
                }
            }
            _deleteLine = false; // if mi spans over multiple lines or if it's placed to the right of other code on the same line
            return _rapidProgram.DeleteRange(_oldRange);
        }

        internal override bool Undo(DrawableController controller)
        {
            if (_deleteLine)
            {
                // Reinserts a whole line at the original start line and passes the original start
                // column, because the saved instruction text matched the trimmed line and so
                // carries no leading whitespace.
                return _rapidProgram.InsertLine(_oldRange.Start.Line, _instructionString, _oldRange.Start.Column);
            }
            return _rapidProgram.Insert(_oldRange.Start, _instructionString);
        }

        internal override bool Redo(DrawableController controller)
        {
            if (_deleteLine)
            {
                // Redo deletes the same line number that Execute deleted, using the range saved by
                // Execute.
                return _rapidProgram.DeleteLine(_oldRange.End.Line);
            }
            return _rapidProgram.DeleteRange(_oldRange);
        }
        #endregion
    }
}
