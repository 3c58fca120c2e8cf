/*
 * Deletes one set point from its routine and restores it on undo. Execute keeps the position that
 * the routine's Delete returns. Undo takes the point now at that position, or the routine itself
 * if there is none, and calls DeleteComments and DeleteCodeLines on it with the deleted point's
 * comments and code lines. After that it inserts the point again with position -1.
 */
using CcControl.Model;
using System.Linq;

namespace CcControl.ViewModel.Commands
{
    public class DeleteSetTmCommand : Command
    {
        private SetTmSignal _setTmSignal;

        public DeleteSetTmCommand(SetTmSignal setTmSignal)
        {
            _setTmSignal = setTmSignal;
        }

        private int _deletePos;

        internal override bool Execute(CommandManager controller)
        {
            var routine = GetCcRoutine();
            _deletePos = routine.Delete(_setTmSignal, true);
            return true;
        }

        private CcRoutine GetCcRoutine()
        {
            return _setTmSignal.CcRoutine;
        }

        internal override bool Undo(CommandManager controller)
        {
            var routine = GetCcRoutine();
            var setTm = routine.SetTmSignals.Skip(_deletePos).Take(1).FirstOrDefault();
            if (setTm != null)
            {
                setTm.DeleteComments(_setTmSignal.GetComments());
                setTm.DeleteCodeLines(_setTmSignal.GetCodeLines());
            }
            else
            {
                routine.DeleteComments(_setTmSignal.GetComments());
                routine.DeleteCodeLines(_setTmSignal.GetCodeLines());
            }
            routine.Insert(_setTmSignal, -1);
            return true;
        }
    }
}
