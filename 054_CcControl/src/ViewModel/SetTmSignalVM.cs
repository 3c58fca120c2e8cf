/*
 * Exposes a model SetTmSignal to the view as read-only properties, adding a background colour and
 * a flag for showing a line. Changes to Wait and Reset are not written to the model directly. They
 * are wrapped in a ChangeSetTmCommand and run through the owning routine view model.
 */
using System.Windows.Media;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace CcControl.ViewModel
{
    public class SetTmSignalVm : BindableBase
    {
        CcRoutineVM _ccRoutineVM;
        Model.SetTmSignal _setTm;

        public SetTmSignalVm(CcRoutineVM ccRoutineVM, Model.SetTmSignal setTm)
        {
            _ccRoutineVM = ccRoutineVM;
            _setTm = setTm;
        }

        public CcRoutineVM CcRoutineVM { get { return _ccRoutineVM; } }

        public Model.SetTmSignal Model
        {
            get { return _setTm; }
        }

        public string SignalName
        {
            get { return _setTm.Signal.Name; }
        }

        public double BlockSize { get { return _ccRoutineVM.BlockSize; } }

        public Brush Background
        {
            // Wait is checked before Reset, so a signal with both flags set is shown orange.
            get
            {
                if (Wait) { return Brushes.Orange; }
                if (Reset) { return Brushes.Yellow; }
                return Brushes.DeepPink;
            }
        }

        public bool ShowLine
        {
            get { return Wait || Reset; }
        }

        public double WaitFromStart { get { return _setTm.WaitFromStart; } }
        public bool Wait { get { return _setTm.Wait; } }
        public bool Reset { get { return _setTm.Reset; } }
        public double Value { get { return _setTm.Value; } }

        /// <summary>
        /// Sends a command that sets only Reset; the routine view model runs it, and the model
        /// changes through that command.
        /// </summary>
        public void SetReset(bool value)
        {
            _ccRoutineVM.Execute(new Commands.ChangeSetTmCommand(_setTm) { Reset = value });
        }

        public void SetWait(bool value)
        {
            _ccRoutineVM.Execute(new Commands.ChangeSetTmCommand(_setTm) { Wait = value });
        }
    }
}
