using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
    /// <summary>
    /// An event-log message of an IPS node, with the text found for its code when there is one.
    /// </summary>
    public class ElogMessage : IElogMessage
    {
        public ElogMessage(string source, DateTime timeStamp, DRAVEVIO.Robotics.Paint.Logging.Log.Severity severity, int unit, int code, object[] arguments, string message)
            : this(source, timeStamp, severity, unit, code, arguments, message, "", "")
        {
        }

        public ElogMessage(string source, DateTime timeStamp, DRAVEVIO.Robotics.Paint.Logging.Log.Severity severity, int unit, int code, object[] arguments, string title, string description, string action)
        {
            Source = source;
            TimeStamp = timeStamp;
            // The logging and the plug-in severities share their values.
            Severity = (Severity)severity;
            Unit = unit;
            Code = code;
            Arguments = arguments;
            Message = title;
            Description = description;
            Action = action;
        }

        public string Source { get; private set; }

        public DateTime TimeStamp { get; private set; }

        public Severity Severity { get; private set; }

        public int Unit { get; private set; }

        public int Code { get; private set; }

        public object[] Arguments { get; private set; }

        public string Message { get; private set; }

        public string Description { get; private set; }

        public string Action { get; private set; }

        public override string ToString()
        {
            return Message;
        }
    }
}
