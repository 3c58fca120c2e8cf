/*
 * Sets, changes or removes the App argument of a brush event's instruction. Execute first checks
 * that the event belongs to this program. It then picks one of three edits, depending on whether
 * an App argument exists and whether the new value is empty. It records the old text and both
 * ranges, so Undo writes the old text over the new range and Redo repeats the edit on the old
 * range.
 */
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    /// <summary>
    /// Command to set the App argument of a brush event.
    /// </summary>
    public class SetBrushAppCommand : Command
    {
        private BrushEventComponent _brushEvent;

        private RapidProgram _rapidProgram;
        private DRAVEVIO.Robotics.Paint.Rapid.TextRange _oldRange;
        private DRAVEVIO.Robotics.Paint.Rapid.TextRange _newRange;
        private string _oldApp;
        private string _newApp;

        public SetBrushAppCommand(BrushEventComponent brushEvent, RapidProgram rapidProgram, string newApp)
        {
            _brushEvent = brushEvent;
            _rapidProgram = rapidProgram;
            _newApp = newApp;
        }

        internal override RapidProgram RapidProgram
        {
            get { return _rapidProgram; }
        }

        internal override bool Execute(DrawableController controller)
        {
            if ((_rapidProgram.GetDrawableBrushComponents().ToList()).IndexOf(_brushEvent) == -1) // if the brushevent is not valid for this program
            {
                return false;
            }

            DRAVEVIO.Robotics.Paint.Rapid.InstructionArgument appArg = _brushEvent.GetInstructionArgument("App");
            // Only the argument's value range is replaced here, so the \App:= part stays. _newApp
            // must not be null, since Equals is called on it.
            if (appArg != null && !_newApp.Equals(string.Empty)) // if app data exists and new app value is valid
            {
                _oldApp = _brushEvent.GetAppText(); // Used for Undo
                _oldRange = appArg.Value.Range;
                _newRange = _rapidProgram.Replace(_oldRange, _newApp);
                return true;
            }
            else if (appArg != null && _newApp.Equals(string.Empty)) // if app data exists and its not used anymore
            {
                _oldApp = appArg.ToString();
                _oldRange = appArg.Range;
                _newRange = _rapidProgram.Replace(_oldRange, _newApp);
                return true;
            }
            else if (appArg == null && !_newApp.Equals(string.Empty)) // if there is no app data and new valid value.
            {
                _oldApp = string.Empty;
                // A bare value such as app2 becomes \App:=app2. Because _newApp now holds the
                // prefix, Redo inserts the full argument.
                _newApp = @"\App:=" + _newApp;

                // Index 0 or 1 selects the argument after which App is inserted. It is the second
                // argument when a trig plane argument is found.
                int insertionPointNumber = _brushEvent.FindTrigPlaneArgument() == null ? 0 : 1;
                DRAVEVIO.Robotics.Paint.Rapid.TextPosition newAppStart = new DRAVEVIO.Robotics.Paint.Rapid.TextPosition(((DRAVEVIO.Robotics.Paint.Rapid.RapidItem)_brushEvent.BrushInstruction.Arguments[insertionPointNumber]).Range.End);
                // An empty range makes Replace act as an insert. Undo then writes the empty
                // _oldApp over the inserted range, which removes it.
                _oldRange = new DRAVEVIO.Robotics.Paint.Rapid.TextRange(newAppStart, newAppStart); // Used for Undo
                _newRange = _rapidProgram.Replace(_oldRange, _newApp);
                return true;
            }
            else
            {
                return false;
            }
        }

        internal override bool Undo(DrawableController controller)
        {
            _rapidProgram.Replace(_newRange, _oldApp);
            return true;
        }

        internal override bool Redo(DrawableController controller)
        {
            _rapidProgram.Replace(_oldRange, _newApp);
            return true;
        }
    }
}
