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
        private float _oldTrigValue;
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

        internal override bool Execute(DrawableController controller)
        {
            _oldTrigValue = _brushEvent.TrigValue;
            InstructionArgument trig = _brushEvent.FindTrigPlaneArgument();
            if (_axis.HasValue && _axis.Value != _brushEvent.TrigAxis && trig != null)
            {
                _oldRange = trig.Range;
                _oldArgument = _rapidProgram.GetText(_oldRange);
                _newText = "\\" + _axis.Value + ":=" + Math.Round(_trigValue, 2).ToString(RapidProgram.NumberFormatInfo);
                _newRange = _rapidProgram.Replace(_oldRange, _newText);
                return true;
            }

            // Only the second brush argument holds the trigger value, so an instruction with one
            // argument or none leaves the text untouched and the command reports failure.
            if(_brushEvent.BrushInstruction.Arguments.Count > 1)
            {
                int index = _rapidProgram.GetDrawableBrushComponents().ToList().IndexOf(_brushEvent);
                if (index == -1) return false;

                _oldRange = ((RapidItem)_brushEvent.BrushInstruction.Arguments[1].Value).Range;
                // Keeps the range of the rewritten text so Undo replaces exactly that span. For
                // example, 12.345f rounds to 12.35 and is written with the program's number
                // format.
                _newText = Math.Round(_trigValue,2).ToString(RapidProgram.NumberFormatInfo);
                _newRange = _rapidProgram.Replace(_oldRange, _newText);
                return true;
            }
            return false;
        }

        internal override bool Undo(DrawableController controller)
        {
            if (_oldArgument != null)
            {
                _oldRange = _rapidProgram.Replace(_newRange, _oldArgument);
                return true;
            }
            // Undo rounds the old value to two decimals, so 3.14159 comes back as 3.14.
            _oldRange = _rapidProgram.Replace(_newRange, Math.Round(_oldTrigValue,2).ToString(RapidProgram.NumberFormatInfo));
            return true;
        }

        internal override bool Redo(DrawableController controller)
        {
            _rapidProgram.Replace(_oldRange, _newText);
            return true;
        }
    }
}
