/*
 * Adds a new set point with a given value and time for one signal to that signal's routine, and
 * removes it on undo. Each Execute creates a new SetTmSignal, and Undo deletes the one created
 * last, so Undo relies on Execute having run. Its Delete call passes false, where
 * DeleteSetTmCommand passes true.
 */
using CcControl.Model;

namespace CcControl.ViewModel.Commands
{
    public class InsertSetTmSignalCommand : Command
    {
        private SignalVM _signal;
        private double _value;
        private double _startTime;

        public InsertSetTmSignalCommand(SignalVM signal, double value, double time)
        {
            _signal = signal;
            _value = value;
            _startTime = time;
        }

        private SetTmSignal _setTmSignal;

        internal override bool Execute(CommandManager controller)
        {
            var ccRoutine = GetCcRoutine();
            _setTmSignal = new SetTmSignal(_signal.Model, _value, _startTime, null, ccRoutine);
            ccRoutine.Insert(_setTmSignal, -1);
            return true;
        }

        internal override bool Undo(CommandManager controller)
        {
            var ccRoutine = GetCcRoutine();
            ccRoutine.Delete(_setTmSignal, false);
            return true;
        }

        private CcRoutine GetCcRoutine()
        {
            return _signal.Parent.Model;
        }
    }
}
