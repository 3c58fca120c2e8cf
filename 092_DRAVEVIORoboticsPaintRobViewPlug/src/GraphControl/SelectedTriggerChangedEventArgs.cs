/*
 * Carries a selected trigger or search hit to listeners, exposing only its time as a DateTime.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.GraphControl
{
    public class SelectedTriggerChangedEventArgs : EventArgs
    {
        TriggerEventVm _selected;

        public SelectedTriggerChangedEventArgs(TriggerEventVm selected)
        {
            _selected = selected;
        }

        public DateTime Timestamp { get { return _selected.Timestamp; } }
    }
}
