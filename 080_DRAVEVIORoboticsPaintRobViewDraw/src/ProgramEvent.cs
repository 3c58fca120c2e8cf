/*
 * Wraps an event log message together with its process data and a list of other messages folded
 * into it. The event type is fixed in the constructor. Accurate process data makes it Process;
 * otherwise severity 4 gives Error, 2 gives Warning, and any other value, such as 3, gives Info.
 * For a Process event with a non-empty eaten list, Title and Number come from the first eaten
 * message; otherwise they come from the wrapped message. Timestamp always comes from the wrapped
 * message.
 */
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.DrawableComponents
{
    public class ProgramEvent
    {
        /// <summary>
        /// The values are distinct powers of two so they could combine, but the constructor always
        /// assigns exactly one.
        /// </summary>
        [Flags]
        public enum EventType { Info = 1, Warning = 2, Error = 4, Process = 8 }

        private IEventLogMessage _msg;
        private EventType _type;
        private ProcessData _processData;
        private IList<IEventLogMessage> _eatenProcessEvents;

        public ProgramEvent(IEventLogMessage msg, ProcessData processData, IList<IEventLogMessage> eatenProcessEvents)
        {
            _msg = msg;
            _processData = processData;
            _eatenProcessEvents = eatenProcessEvents;
            // processData is dereferenced directly, so it must be non-null. Accuracy takes
            // precedence over severity.
            if (_processData.AccurateData)
            {
                _type = EventType.Process;
            }
            else
            {
                if (msg.Severity == 4) _type = EventType.Error;
                else if (msg.Severity == 2) _type = EventType.Warning;
                else _type = EventType.Info;
            }
        }

        public IList<IEventLogMessage> EatenProcessEvents
        {
            get { return _eatenProcessEvents; }
        }

        public DateTime Timestamp
        {
            get { return _msg.TimeStamp; }
        }

        public string Title
        {
            get 
            {
                // Example: a Process event whose eaten list holds two messages shows the first
                // one's title; an empty or null list falls back to the wrapped message.
                if (_type == EventType.Process &&
                    _eatenProcessEvents != null &&
                    _eatenProcessEvents.Count > 0)
                    return _eatenProcessEvents[0].Title;

                return _msg.Title; 
            }
        }

        public int Number
        {
            get
            {
                if (_type == EventType.Process &&
                    _eatenProcessEvents != null &&
                    _eatenProcessEvents.Count > 0)
                    return _eatenProcessEvents[0].Number;

                return _msg.Number;
            }
        }

        public ProcessData ProcessData
        {
            get { return _processData; }
        }

        public EventType Type
        {
            get { return _type; }
        }
    }
}
