/*
 * Carries the alarm sequence given to the constructor as event data; Alarms returns that same
 * reference, with no copy made.
 */
namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Model
{
    using System;
    using System.Collections.Generic;

    public class ActiveAlarmsChangedEventArgs : EventArgs
    {
        private IEnumerable<IAlarm> _alarms;

        public ActiveAlarmsChangedEventArgs(IEnumerable<IAlarm> alarms)
        {
            _alarms = alarms;
        }

        public IEnumerable<IAlarm> Alarms
        {
            get { return _alarms; }
        }
    }
}
