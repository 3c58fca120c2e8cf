/*
 * Presents one alarm occurrence for a history view. The constructor takes the event that opened it
 * plus the alarm's description, and AddEvent appends later events. Display values are recomputed
 * on every read: cleared and acknowledge times are searched for among the appended events, and the
 * duration runs from the opening event to the cleared event.
 */
using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Data;
using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Model;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Vm
{
    class AlarmHistoryVm : BindableBase
    {
        private AlarmEvent _event;
        private AlarmDescription _alarmDescription;
        /// <summary>
        /// Events added through AddEvent; only these are searched for cleared and acknowledge
        /// states, never the opening event.
        /// </summary>
        private List<AlarmEvent> _history = new List<AlarmEvent>();

        public AlarmHistoryVm(AlarmEvent alarmEvent, AlarmDescription alarmDescription)
        {
            _event = alarmEvent;
            _alarmDescription = alarmDescription;
        }
        public string Name { get { return _alarmDescription.Name; } }
        public string State
        {
            get { return _event.State.ToString(); }
        }
        public string ReceivedTime
        {
            get { return _event.TimeStamp.ToString(); }
        }
        public string AlarmDuration
        {
            get 
            {
                // No cleared event means no duration. The hours field is the whole number of total
                // hours, so durations over a day keep counting: 1 h 5 min 30 s shows 01:05:30 and
                // 26 h shows 26:00:00.
                if(string.IsNullOrWhiteSpace(ClearedTime))
                {
                    return string.Empty;
                }
                var start = _event.TimeStamp; 
                var end = GetAlarmClearedEvent().TimeStamp; 
                return string.Format(@"{0:00}:{1:mm\:ss}", (int)(end-start).TotalHours, end-start);
            }
        }
        public string Description
        {
            get { return _alarmDescription.Description; }
        }

        public BitmapImage SeverityImage
        {
            get {
                // Uses the same bands as the config view: above 500 is an error, above 200 a
                // warning, otherwise information.
                if (Severity > 500)
                    return new BitmapImage(new System.Uri(@"pack://application:,,,/Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin;component/Resources/error.png"));
                else if (Severity > 200)
                    return new BitmapImage(new System.Uri(@"pack://application:,,,/Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin;component/Resources/warning.png"));
                else
                    return new BitmapImage(new System.Uri(@"pack://application:,,,/Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin;component/Resources/information.png")); 
            }
        }

        public string ClearedTime
        {
            get 
            {
                var clearedEvent = GetAlarmClearedEvent();
                if(clearedEvent != null)
                {
                    return clearedEvent.TimeStamp.ToString();  
                }
                return string.Empty; 
            }
        }

        private AlarmEvent GetAlarmClearedEvent()
        {
            // Prefers the first ReturnUnacknowledged event and only then the first Normal event,
            // so an alarm that returned before being acknowledged is dated from its return.
            var clearedInfo = _history.Where(x => x.State == AlarmState.ReturnUnacknowledged).FirstOrDefault();
            if(clearedInfo == null)
            {
                clearedInfo = _history.Where(x => x.State == AlarmState.Normal).FirstOrDefault();
            }
            return clearedInfo; 
        }

        public string AcknowledgeTime
        {
            get 
            {                
                var ackInfo = _history.Where(x => x.State == AlarmState.Acknowledge).FirstOrDefault(); 
                if(ackInfo == null)
                {
                    // Without an explicit Acknowledge, a Normal event counts as the
                    // acknowledgement only if the alarm first returned unacknowledged; otherwise
                    // no time is shown.
                    if (_history.Any(h => h.State == AlarmState.ReturnUnacknowledged))
                    {
                        ackInfo = _history.Where(x => x.State == AlarmState.Normal).FirstOrDefault();
                    }
                }
                if(ackInfo != null)
                {
                    return ackInfo.TimeStamp.ToString(); 
                }
                return string.Empty; 
            }
        }
        public int Severity
        {
            get { return _alarmDescription.Severity; }
        }

        public string Title
        {
            get { return _alarmDescription.Title; }
        }

        public string Source
        {
            get { return _alarmDescription.Source; }
        }

        internal void AddEvent(AlarmEvent historyItem)
        {
            _history.Add(historyItem);
        }
    }
}
