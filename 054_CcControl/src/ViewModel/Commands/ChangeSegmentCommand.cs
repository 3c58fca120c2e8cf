/*
 * Undoable command that moves the start and/or end SetTm signal of a segment to new times, where
 * NaN in either constructor argument leaves that edge alone. Execute records each old time before
 * overwriting it. Undo then restores only the edges that were moved.
 */
namespace CcControl.ViewModel.Commands
{
    public class ChangeSegmentCommand:Command
    {
        SegmentVM _segmentVM;
        double _startTime;
        double _endTime;
        /// <summary>
        /// NaN until Execute moves that edge, which tells Undo to skip it.
        /// </summary>
        double _oldEndTime = double.NaN;
        double _oldStartTime = double.NaN;

        public ChangeSegmentCommand(SegmentVM segmentVM, double startTime = double.NaN, double endTime = double.NaN)
        {
            _segmentVM = segmentVM;
            _startTime = startTime;
            _endTime = endTime;
        }

        internal override bool Execute(CommandManager controller)
        {   
            if (!double.IsNaN(_endTime))
            {
                _oldEndTime = _segmentVM.EndSetTmSignal.WaitFromStart;

                _segmentVM.EndSetTmSignal.WaitFromStart = _endTime;

                // Only moving the end edge asks the routine to recompute its end time; a
                // start-only change skips this.
                UpdateModel();
            }
            if (!double.IsNaN(_startTime))
            {
                _oldStartTime = _segmentVM.StartSetTmSignal.WaitFromStart;

                _segmentVM.StartSetTmSignal.WaitFromStart = _startTime;
            }

            return true;
        }

        private void UpdateModel()
        {
            _segmentVM.EndSetTmSignal.CcRoutine.UpdateEndTime();
        }

        internal override bool Undo(CommandManager controller)
        {
            if (!double.IsNaN(_oldEndTime))
            {
                _segmentVM.EndSetTmSignal.WaitFromStart = _oldEndTime;
                UpdateModel();
            }
            if (!double.IsNaN(_oldStartTime))
            {
                _segmentVM.StartSetTmSignal.WaitFromStart = _oldStartTime;
            }
            
            return true;
        }
    }
}
