using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS
{
    /// <summary>
    /// Represents an IPS Elog message
    /// </summary>
    public interface IElogMessage
    {
        /// <summary>
        /// The source that created this Elog message
        /// </summary>
        string Source { get; }

        /// <summary>
        /// The time when the Elog message was created
        /// </summary>
        DateTime TimeStamp { get; }

        /// <summary>
        /// The severity of the Elog message
        /// </summary>
        Severity Severity { get; }

        /// <summary>
        /// The unit of the Elog message
        /// </summary>
        int Unit { get; }

        /// <summary>
        /// The code of the Elog message
        /// </summary>
        int Code { get; }

        /// <summary>
        /// Arguments used when building the message string
        /// </summary>
        object[] Arguments { get; }

        /// <summary>
        /// The message of the Elog message
        /// </summary>
        string Message { get; }
    }
}
