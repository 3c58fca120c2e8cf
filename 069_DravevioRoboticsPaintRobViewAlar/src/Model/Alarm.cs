using System;
using System.Linq;
using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Model
{
    /// <summary>
    /// Watches one configured signal and moves through the alarm states as its value changes,
    /// persisting each real state change through AlarmTableHelper.
    /// </summary>
    public class Alarm : IAlarm
    {
        private AlarmDescription _alarmDescription;
        private bool _newState = false;
        private string _previousValue;
        private DateTime _receivedTime;
       
        private AlarmState _state;

        /// <summary>
        /// The state and received time come from the database, so a restarted supervisor resumes
        /// where it left off.
        /// </summary>
        internal Alarm(AlarmDescription alarmDescription)
        {
            _alarmDescription = alarmDescription;
            ClearedTime = DateTime.MinValue;
            ReceivedTime = DateTime.MinValue;
            LoadPreviousState();
        }

        public AlarmDescription AlarmDescription
        {
            get
            {
                return _alarmDescription;
            }
        }

        public DateTime ClearedTime
        {
            get;
            set;
        }

        public string Name
        {
            get
            {
                return _alarmDescription.Name;
            }
            set
            {
                _alarmDescription.Name = value;
            }
        }

        public DateTime ReceivedTime
        {
            get
            {
                return _receivedTime;
            }
            set
            {
                _receivedTime = value;
            }
        }

        public AlarmState State
        {
            get
            {
                return _state;
            }
        }

        public string Value
        {
            get
            {
                return _previousValue;
            }
        }

        /// <summary>
        /// LatchUnacknowledged is set to itself, which SetState ignores, so only _newState changes
        /// and the next CheckAlarm reports a change.
        /// </summary>
        public void Acknowledge()
        {
            if (_state == AlarmState.Unacknowledged)
            {
                SetState(AlarmState.Acknowledge);
                _newState = true;
            }
            else if (_state == AlarmState.LatchUnacknowledged)
            {
                SetState(AlarmState.LatchUnacknowledged);
                _newState = true;
            }
            else if (_state == AlarmState.ReturnUnacknowledged)
            {
                SetState(AlarmState.Normal);
                _newState = true;
            }
        }

        /// <summary>
        /// Returns true when listeners should be told the active alarm list changed: on a state
        /// change, a new signal value, or an acknowledge since the last call.
        /// </summary>
        public bool CheckAlarm(IDataServerTag[] allTags)
        {
            // An alarm without a title is reported as a configuration problem and the signal is
            // not evaluated.
            if (string.IsNullOrWhiteSpace(AlarmDescription.Title))
            {
                if (_state != AlarmState.TitleMissing)
                {
                    SetState(AlarmState.TitleMissing);
                    return true;
                }
                return false;
            }

            IDataServerTag tag = allTags.Where(x => x != null && x.Name == _alarmDescription.SignalName).FirstOrDefault();

            if (tag != null)
            {
                if (tag.Value == null)
                {
                    if (_state != AlarmState.SignalValueMissing)
                    {
                        SetState(AlarmState.SignalValueMissing);
                        return true;
                    }
                    return false;
                }
                // States at or below zero are never saved, so a reload is tried first; Normal is
                // the fallback when the database has nothing usable either.
                if (_state <= 0)
                {
                    LoadPreviousState();
                    if (_state <= 0)
                    {
                        _state = AlarmState.Normal;
                    }
                }
                // An unchanged value reports only a pending acknowledge, so repeated updates of
                // the same value do not refire.
                if (_previousValue == tag.Value.ToString())
                {
                    if (_newState)
                    {
                        _newState = false;
                        return true;
                    }
                    return false;
                }
                _newState = true;
                _previousValue = tag.Value.ToString();
                // Value decides the active level: when true the alarm is active while the tag is
                // not false, otherwise while it is false.
                if (_alarmDescription.Value)
                {
                    if (!tag.CompareValue(false))
                    {
                        // Acknowledge is included so an acknowledged alarm stays acknowledged
                        // while the signal stays active.
                        if (_state != AlarmState.Unacknowledged && _state != AlarmState.Acknowledge)
                        {
                            SetState(AlarmState.Unacknowledged);
                            return true;
                        }
                    }
                    else
                    {
                        if (_state == AlarmState.Unacknowledged)
                        {
                            // AutoAcknowledge skips the ReturnUnacknowledged step and goes
                            // straight to Normal when the signal returns.
                            if (AlarmDescription.AutoAcknowledge)
                            {
                                SetState(AlarmState.Normal);
                            }
                            else
                            {
                                SetState(AlarmState.ReturnUnacknowledged);
                            }
                            return true;
                        }
                        else if (_state == AlarmState.Acknowledge)
                        {
                            SetState(AlarmState.Normal);
                            return true;
                        }
                    }
                }
                else
                {
                    if (tag.CompareValue(false))
                    {
                        if (_state != AlarmState.Unacknowledged && _state != AlarmState.Acknowledge)
                        {
                            SetState(AlarmState.Unacknowledged);
                            return true;
                        }
                    }
                    else
                    {
                        if (_state == AlarmState.Unacknowledged)
                        {
                            if (AlarmDescription.AutoAcknowledge)
                            {
                                SetState(AlarmState.Normal);
                            }
                            else
                            {
                                SetState(AlarmState.ReturnUnacknowledged);
                            }
                            return true;
                        }
                        else if (_state == AlarmState.Acknowledge)
                        {
                            SetState(AlarmState.Normal);
                            return true;
                        }
                    }
                }
            }
            else
            {
                if (_state != AlarmState.SignalMissing)
                {
                    SetState(AlarmState.SignalMissing);
                    return true;
                }
            }
            // Reached after a value change that kept the same state, so the changed value is still
            // reported once.
            if (_newState)
            {
                _newState = false;
                return true;
            }
            return false;
        }

        internal void SetAlarmStateDebug(AlarmState alarmState)
        {
            _state = alarmState;
        }

        private void LoadPreviousState()
        {
            _state = AlarmTableHelper.Current.GetPreviousStateForAlarm(AlarmDescription.AlarmDescriptionId, out _receivedTime);
            if (_state == AlarmState.ReturnUnacknowledged)
            {
                ClearedTime = AlarmTableHelper.Current.GetLastClearedTime(AlarmDescription.AlarmDescriptionId);
            }
        }

        /// <summary>
        /// Received time is only reset on Unacknowledged and cleared time on Normal or
        /// ReturnUnacknowledged; other states keep both.
        /// </summary>
        private void SetState(AlarmState state)
        {
            if (_state == state)
            {
                return;
            }
            DateTime time = DateTime.Now;
            if (state == AlarmState.ReturnUnacknowledged || state == AlarmState.Normal)
            {
                ClearedTime = time;
            }
            else if (state == AlarmState.Unacknowledged)
            {
                ClearedTime = DateTime.MinValue;
                ReceivedTime = time;
            }
            _state = state;

            // States at or below zero are held in memory only and never written to the database.
            if (_state <= 0)
            {
                return;
            }
            AlarmTableHelper.Current.SaveNewAlarmState(AlarmDescription.AlarmDescriptionId, _state, time);
        }
    }
}
