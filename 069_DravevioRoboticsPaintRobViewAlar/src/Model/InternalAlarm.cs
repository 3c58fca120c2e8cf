using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System;

namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Model
{
    /// <summary>
    /// An alarm that has no signal behind it, used for configuration and database errors. It only
    /// changes state when the user acknowledges it.
    /// </summary>
    public class InternalAlarm : IAlarm
    {
        private AlarmDescription _desc;
        private AlarmState _state;
        private bool _newState;
        
        public InternalAlarm(AlarmDescription desc, AlarmState state)
        {
            _state = state;
            _desc = desc;
            ClearedTime = DateTime.MinValue;
            // Received time is set at creation, so each configuration reload gives these alarms a
            // new timestamp.
            ReceivedTime = DateTime.Now;
        }

        public AlarmDescription AlarmDescription
        {
            get
            {
                return _desc;
            }
        }

        public DateTime ClearedTime
        {
            get;
            private set;
        }

        public string Name
        {
            get
            {
                return _desc.Name;
            }
        }

        public DateTime ReceivedTime
        {
            get;
            private set;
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
                return "N/A";
            }
        }

        /// <summary>
        /// Two separate ifs, so ReturnUnacknowledged reaches Normal in one call; an Unacknowledged
        /// alarm stops at Acknowledge because the first if already changed the state.
        /// </summary>
        public void Acknowledge()
        {
            if (_state == AlarmState.Unacknowledged)
            {
                _state = AlarmState.Acknowledge;
                _newState = true;
            }

            if (_state == AlarmState.ReturnUnacknowledged)
            {
                _state = AlarmState.Normal;
                _newState = true;
            }
        }

        /// <summary>
        /// Tags are ignored; returns true once after each acknowledge so the change is reported.
        /// </summary>
        public bool CheckAlarm(IDataServerTag[] allTags)
        {
            if (_newState)
            {
                _newState = !_newState;
                return true;
            }
            return false;
        }
    }
}
