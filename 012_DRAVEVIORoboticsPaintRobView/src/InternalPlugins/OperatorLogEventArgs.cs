/*
 * Carries two flags with a log-change event, telling listeners whether the acknowledge and
 * clear-log actions should be enabled; both values are fixed at construction.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.InternalPlugins
{
    public class OperatorLogEventArgs : EventArgs
    {
        private bool _enableAcknowledge;
        private bool _enableClearLog;

        public OperatorLogEventArgs(bool enableAcknowledge, bool enableClearLog)
        {
            _enableAcknowledge = enableAcknowledge;
            _enableClearLog = enableClearLog;
        }

        public bool EnableAcknowledge { get { return _enableAcknowledge; } }

        public bool EnableClearLog { get { return _enableClearLog; } }
    }
}
