/*
 * Changes the time, value, reset flag or wait flag of one SetTmSignal and can put all four back. A
 * NaN time or value, or a Reset or Wait that was never set, means that field is left as it is.
 * Execute records the point's current four values before applying only the requested ones, and
 * Undo writes all four recorded values back, so Undo only has meaningful values after Execute has
 * run.
 */
using CcControl.Model;
using System;

namespace CcControl.ViewModel.Commands
{
    public class ChangeSetTmCommand : Command
    {
        private double _newTime = double.NaN;
        private double _newValue = double.NaN;
        private SetTmSignal _setTmSignal;
        private double _oldTime;
        private double _oldValue;

        public ChangeSetTmCommand(SetTmSignal setTmSignal)
        {
            _setTmSignal = setTmSignal;
        }

        /// <summary>
        /// Passing NaN leaves that field alone; e.g. (point, NaN, 2.5) moves the point to time 2.5
        /// and keeps its value.
        /// </summary>
        public ChangeSetTmCommand(SetTmSignal setTmSignal, double value = double.NaN, double time = double.NaN) : this(setTmSignal)
        {
            _newValue = value;
            _newTime = time;
        }

        private bool? _reset;

        public bool Reset
        {
            // Reading this before it was assigned throws, because the nullable holds no value;
            // Execute tests the field itself instead.
            get { return _reset.Value; }
            set { _reset = value; }
        }

        private bool? _wait;

        public bool Wait
        {
            get { return _wait.Value; }
            set { _wait = value; }
        }

        private bool _oldReset;
        private bool _oldWait;

        internal override bool Execute(CommandManager controller)
        {
            // All four values are saved even when only one will change, so Undo can restore them
            // without knowing which were requested.
            _oldTime = _setTmSignal.WaitFromStart;
            _oldValue = _setTmSignal.Value;
            _oldReset = _setTmSignal.Reset;
            _oldWait = _setTmSignal.Wait;
            if (!Double.IsNaN(_newTime))
            {
                _setTmSignal.WaitFromStart = _newTime;
            }
            if (!Double.IsNaN(_newValue))
            {
                _setTmSignal.Value = _newValue;
            }
            if (_reset != null)
            {
                _setTmSignal.Reset = _reset.Value;
            }
            if (_wait != null)
            {
                _setTmSignal.Wait = _wait.Value;
            }
            return true;
        }

        internal override bool Undo(CommandManager controller)
        {
            _setTmSignal.WaitFromStart = _oldTime;
            _setTmSignal.Value = _oldValue;
            _setTmSignal.Reset = _oldReset;
            _setTmSignal.Wait = _oldWait;
            return true;
        }
    }
}
