/*
 * Removes a segment by acting on the two set points around it, and undoes this by undoing those
 * point commands. A locked segment is left unchanged and Execute returns false. If the segment is
 * first, or follows a segment whose end point is non-zero, its start point is set to zero rather
 * than deleted; in every other case each existing bounding point is deleted.
 */
namespace CcControl.ViewModel.Commands
{
    public class DeleteSegmentCommand : Command
    {
        private SegmentVM _segmentVM;

        public DeleteSegmentCommand(SegmentVM segmentVM)
        {
            _segmentVM = segmentVM;
        }

        /// <summary>
        /// Created by Execute and left null when the matching point is null; Undo skips them when
        /// they are null.
        /// </summary>
        private Command _startCommand;
        private Command _endCommand;

        internal override bool Execute(CommandManager controller)
        {
            if (_segmentVM.IsLocked)
            {
                return false;
            }
            if (IsSegmentFirstOrIsSegmentBeforeUndefined())
            {
                if (_segmentVM.EndSetTmSignal != null)
                {
                    _endCommand = new DeleteSetTmCommand(_segmentVM.EndSetTmSignal);
                }
                _startCommand = new ChangeSetTmCommand(_segmentVM.StartSetTmSignal, 0, double.NaN);
            }
            else
            {
                if (_segmentVM.EndSetTmSignal != null)
                {
                    _endCommand = new DeleteSetTmCommand(_segmentVM.EndSetTmSignal);
                }
                if (_segmentVM.StartSetTmSignal != null)
                {
                    _startCommand = new DeleteSetTmCommand(_segmentVM.StartSetTmSignal);
                }
            }
            var result = true;
            // The end point is handled before the start point, and Undo reverses that order.
            if (_endCommand != null)
            {
                result &= _endCommand.Execute(controller);
            }
            if (_startCommand != null)
            {
                result &= _startCommand.Execute(controller);
            }
            return result;
        }

        /// <summary>
        /// Index 0 counts as first. A later segment qualifies when the previous segment has an end
        /// point whose value is not zero. A segment missing from the list has index -1 and gives
        /// false.
        /// </summary>
        private bool IsSegmentFirstOrIsSegmentBeforeUndefined()
        {
            ViewModel.SignalVM signalVM = _segmentVM.Parent;
            int index = signalVM.Segments.IndexOf(_segmentVM);
            if (index > 0)
            {
                SegmentVM prevSegmentVM = signalVM.Segments[index - 1];
                if (prevSegmentVM.EndSetTmSignal != null)
                {
                    if (prevSegmentVM.EndSetTmSignal.Value != 0)
                    {
                        return true;
                    }
                }
            }
            return index == 0;
        }

        internal override bool Undo(CommandManager controller)
        {
            if (_startCommand != null)
            {
                _startCommand.Undo(controller);
            }
            if (_endCommand != null)
            {
                _endCommand.Undo(controller);
            }
            return true;
        }
    }
}
