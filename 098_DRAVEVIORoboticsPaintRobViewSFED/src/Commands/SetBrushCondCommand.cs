/*
 * Changes, removes or adds the Cond argument of the brush instruction behind a
 * BrushEventComponent. Execute first checks that the component is still among the program's
 * drawable brush components. It then picks one of three cases, based on whether the argument
 * exists and whether the new condition is empty. Each case saves the old text, the old range and
 * the range of the new text, and Undo and Redo swap these saved texts over the saved ranges.
 */
using System;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Rapid;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// Command for editing the condition of a SetBrush instruction.
    /// </summary>
    public class SetBrushCondCommand : Command
    {
        #region Member Variables

        BrushEventComponent _brushEvent;
        RapidProgram _rapidProgram;
        TextRange _oldRange;
        TextRange _newRange;
        string _oldCond;
        string _newCond;

        #endregion


        #region Constructor

        /// <param name="brushEvent">The BrushEventComponent to be updated.</param>
        /// <param name="program">The rapid program.</param>
        /// <param name="newCond">The updated condition to be added or changed.</param>
        public SetBrushCondCommand(BrushEventComponent brushEvent, RapidProgram program, string newCond)
        {
            _brushEvent = brushEvent;
            _rapidProgram = program;
            _newCond = newCond;
        }
        #endregion


        #region Properties

        internal override RapidProgram RapidProgram
        {
            get { return _rapidProgram; }
        }
        #endregion


        #region Methods
        /// <summary>
        /// Executes the command.
        /// </summary>
        internal override bool Execute(DrawableController drawableController)
        {
            if (_rapidProgram.GetDrawableBrushComponents().ToList().IndexOf(_brushEvent) == -1) { return false; }

            InstructionArgument argument = _brushEvent.GetInstructionArgument("Cond");

            // When the argument exists and the condition is non-empty, only the value after := is
            // replaced, and the old text comes from GetCondText.
            if (argument != null && !_newCond.Equals(string.Empty))
            {
                _oldCond = _brushEvent.GetCondText();
                _oldRange = argument.Value.Range;
                _newRange = _rapidProgram.Replace(_oldRange, _newCond);
                return true;
            }
            else if (argument != null && _newCond.Equals(string.Empty))
            {
                // An empty condition removes the whole argument, so the full argument text and its
                // whole range are saved for Undo.
                _oldCond = argument.ToString();
                _oldRange = argument.Range;
                _newRange = _rapidProgram.Replace(_oldRange, _newCond);
                return true;
            }
            else if (argument == null && !_newCond.Equals(string.Empty))
            {
                _oldCond = string.Empty;
                // The stored new text gets the \Cond:= prefix here, so Redo reinserts the full
                // argument. For example, x>0 becomes \Cond:=x>0.
                _newCond = "\\Cond:=" + _newCond;                                
                TextPosition textPos = new TextPosition(_brushEvent.BrushInstruction.Arguments.Last<DRAVEVIO.Robotics.Paint.Rapid.InstructionArgument>().Range.End);
                // An empty range at the end of the last argument makes Replace act as an insert
                // there.
                _oldRange = new TextRange(textPos, textPos);
                _newRange = _rapidProgram.Replace(_oldRange, _newCond);                
                return true;
            } 
            // Reached when there is no Cond argument and the new condition is empty, so there is
            // nothing to change.
            return false;
        }

        /// <summary>
        /// Undoes the command.
        /// </summary>
        internal override bool Undo(DrawableController drawableController)
        {
            _rapidProgram.Replace(_newRange, _oldCond);
            return true;
        }

        /// <summary>
        /// Redoes the command.
        /// </summary>
        internal override bool Redo(DrawableController drawableController)
        {
            _rapidProgram.Replace(_oldRange, _newCond);
            return true;
        }
        #endregion
    }
}
