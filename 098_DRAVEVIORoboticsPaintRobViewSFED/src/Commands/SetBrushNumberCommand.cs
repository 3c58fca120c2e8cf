using System;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Rapid;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands
{
    public class SetBrushNumberCommand : Command
    {
        private BrushEventComponent _brushEvent;
        private RapidProgram _rapidProgram;
        private int _brushNumber;
        private int _oldBrushNumber;
        private TextRange _oldRange;
        private TextRange _newRange;

        /// <summary>
        /// The constructor of this class
        /// </summary>
        /// <param name="brushEvent"></param>
        /// <param name="rapidProgram"></param>
        /// <param name="brushNumber"></param>
        public SetBrushNumberCommand(BrushEventComponent brushEvent, RapidProgram rapidProgram, int brushNumber)
        {
            _rapidProgram = rapidProgram;
            _brushEvent = brushEvent;
            _brushNumber = brushNumber;
        }

        internal override RapidProgram RapidProgram
        {
            get { return _rapidProgram; }
        }

        /// <summary>
        /// Executes this command where the brush number argument of the brush event 
        /// is replaced with the new brush number in the program
        /// </summary>
        /// <param name="controller"></param>
        /// <returns>true on success else false</returns>
        internal override bool Execute(DrawableController controller)
        {
            // The command applies only while the brush event is still one of the program's brush
            // components; otherwise nothing is stored and the command reports failure.
            int oldIndex = _rapidProgram.GetDrawableBrushComponents().ToList().IndexOf(_brushEvent);
            if (oldIndex == -1) return false;

            //Store brush number and range in case of an undo operation
            _oldBrushNumber = _brushEvent.Number;
            // Only the first argument's range is replaced, so the brush number is taken to be
            // argument 0 of the brush instruction.
            _oldRange = _brushEvent.BrushInstruction.Arguments[0].Range;

            //Replace the brush number with the new one.
            _newRange = _rapidProgram.Replace(_oldRange, _brushNumber.ToString());

            return true;
        }

        /// <summary>
        /// Restores all data for this class to it's unexecuted state
        /// </summary>
        /// <param name="controller"></param>
        /// <returns>true on success else false</returns>
        internal override bool Undo(DrawableController controller)
        {
            // replace the modified brush number with the old brush number
            _rapidProgram.Replace(_newRange, _oldBrushNumber.ToString());

            return true;
        }

        internal override bool Redo(DrawableController controller)
        {
            _rapidProgram.Replace(_oldRange, _brushNumber.ToString());
            return true;
        }
    }
}
