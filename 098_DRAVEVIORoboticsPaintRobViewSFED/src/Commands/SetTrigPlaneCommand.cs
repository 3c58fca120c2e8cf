/*
 * Rewrites the trigger argument of a brush instruction in a RAPID program as an undoable command.
 * Execute either swaps the existing trigger argument for an axis switch written as backslash, axis
 * name, ":=" and value, or overwrites the brush instruction's second argument with the rounded
 * value. Both paths save the replaced text, the new text and the resulting range for Undo and
 * Redo. Execute must succeed before Undo or Redo, which read those saved fields.
 */
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;
using System;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    public class SetTrigPlaneCommand : Command
    {
        private BrushEventComponent _brushEvent;
        private RapidProgram _rapidProgram;
        private TextRange _oldRange;
        private TextRange _newRange;
        private float _trigValue;
        private Axis? _axis;
        private string _oldArgument;
        private string _newText;

        public SetTrigPlaneCommand(BrushEventComponent brushEvent, RapidProgram rapidProgram, float trigValue)
        {
            _rapidProgram = rapidProgram;
            _brushEvent = brushEvent;
            _trigValue = trigValue;
        }

        /// <summary>Moves the trigger to another axis at the given value (\\Axis:=value replaces the trigger argument).</summary>
        public SetTrigPlaneCommand(BrushEventComponent brushEvent, RapidProgram rapidProgram, Axis axis, float trigValue)
            : this(brushEvent, rapidProgram, trigValue)
        {
            _axis = axis;
        }

        internal override RapidProgram RapidProgram
        {
            get { return _rapidProgram; }
        }

        internal override bool Execute(DrawableController controller)
        {
            InstructionArgument trig = _brushEvent.FindTrigPlaneArgument();
            // The axis path runs only when an axis was given, it differs from the current trigger
            // axis, and a trigger argument exists; otherwise the value is written into the second
            // argument.
            if (_axis.HasValue && _axis.Value != _brushEvent.TrigAxis && trig != null)
            {
                _oldRange = trig.Range;
                _oldArgument = _rapidProgram.GetText(_oldRange);
                // The value is rounded to two decimals, so 12.3456 is written as 12.35.
                _newText = "\\" + _axis.Value + ":=" + Math.Round(_trigValue, 2).ToString(RapidProgram.NumberFormatInfo);
                _newRange = _rapidProgram.Replace(_oldRange, _newText);
                return true;
            }

            if(_brushEvent.BrushInstruction.Arguments.Count > 1)
            {
                // Returns false without editing when this component is not among the program's
                // drawable brush components.
                int index = _rapidProgram.GetDrawableBrushComponents().ToList().IndexOf(_brushEvent);
                if (index == -1) return false;

                _oldRange = ((RapidItem)_brushEvent.BrushInstruction.Arguments[1].Value).Range;
                _oldArgument = _rapidProgram.GetText(_oldRange);
                _newText = Math.Round(_trigValue,2).ToString(RapidProgram.NumberFormatInfo);
                _newRange = _rapidProgram.Replace(_oldRange, _newText);
                return true;
            }
            return false;
        }

        internal override bool Undo(DrawableController controller)
        {
            // Undo writes back the text Execute replaced as it was, a name (xOff) or a value with
            // all its decimals (3.14159).
            _oldRange = _rapidProgram.Replace(_newRange, _oldArgument);
            return true;
        }

        internal override bool Redo(DrawableController controller)
        {
            _rapidProgram.Replace(_oldRange, _newText);
            return true;
        }
    }
}
