namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog
{
    using System;
    using System.Collections.Generic;
    using PluginAPI.Controllers;

    /// <summary>
    /// The Category enumeration indicates one of the controller categories in the event log.
    /// </summary>
    public enum Category
    {
        /// <summary>
        /// The values follow controller category numbers and have gaps: there is no 9 or 14, and
        /// IPS is a negative sentinel. Do not treat the values as a contiguous index.
        /// </summary>
        Common = 0,
        Operational = 1,
        System = 2,
        Hardware = 3,
        Program = 4,
        Motion = 5,
        Operator = 6,
        IOCommunication = 7,
        User = 8,
        Internal = 10,
        Process = 11,
        Configuration = 12,
        Paint = 13,
        RAPID = 15,
        /// <summary>
        /// This negative value keeps IPS messages apart from any controller category number.
        /// </summary>
        IPS = -1000
    }

    /// <summary>
    /// Delegate for Acknowledge event.
    /// </summary>
    /// <param name="controller"></param>
    public delegate void AcknowledgedDelegate(IController controller);

    /// <summary>
    /// EventHandler to handle new Elog messages during logging.
    /// </summary>
    /// <param name="controller">Controller</param>
    /// <param name="msg">New message</param>
    public delegate void ElogMessageEventHandler(IController controller, IElogMessage msg);

    /// <summary>
    /// Event log interface.
    /// </summary>
    public interface IEventLog
    {
        /// <summary>
        /// Event for new incoming Elog messages.
        /// </summary>
        event ElogMessageEventHandler ElogMessage;

        /// <summary>
        /// Event for acknowledged Elog messages.
        /// </summary>
        event AcknowledgedDelegate AcknowledgedElogMessages;

        /// <summary>
        /// List of elog categories. Available categories in RWS 5.12 and above are:
        /// -1000 - IPS
        /// 0 - Common*
        /// 1 - Operational
        /// 2 - System
        /// 3 - Hardware
        /// 4 - Program
        /// 5 - Motion
        /// 6 - Operator
        /// 7 - I/O
        /// 8 - User
        /// 9 - Messages*
        /// 10 - Internal
        /// 11 - Process
        /// 12 - Configuration
        /// 13 - Paint
        /// </summary>
        IList<ICategory> Categories { get; }

        /// <summary>
        /// Returns the last received elog message.
        /// </summary>
        IElogMessage LastElogMessage { get; }

        /// <summary>
        /// Acknowledges all new elog messages.
        /// </summary>
        void Acknowledge();

        /// <summary>
        /// Clears all elog messages on controller.
        /// </summary>
        void ClearAll();
    }

    /// <summary>
    /// Category interface.
    /// </summary>
    public interface ICategory
    {
        /// <summary>
        /// Controller category name.
        /// </summary>
        String Name { get; }

        /// <summary>
        /// Subscribed elogs of this controller category, 
        /// for example common, operational, system, 
        /// hardware, program, motion, operator, io, 
        /// user, internals, process, configuration and paint.
        /// </summary>
        IList<IElogMessage> Messages { get; }
    }

    /// <summary>
    /// Elog message interface.
    /// </summary>
    public interface IElogMessage
    {
        /// <summary>
        /// The source of the elog message, for example IPS.
        /// </summary>
        String Source { get; }

        /// <summary>
        /// The severity of the message.
        /// </summary>
        Severity Severity { get; }

        /// <summary>
        /// The message body.
        /// </summary>
        String Body { get; }

        /// <summary>
        /// The elog message title.
        /// </summary>
        String Title { get; }

        /// <summary>
        /// Description of the event, what happened.
        /// </summary>
        String Description { get; }

        /// <summary>
        /// Consequences of the event, why it happened.
        /// </summary>
        String Consequences { get; }

        /// <summary>
        /// Recommended actions, what should be done.
        /// </summary>
        String Actions { get; }

        /// <summary>
        /// The time of the message.
        /// </summary>
        DateTime TimeStamp { get; }

        /// <summary>
        /// The categories index.
        /// </summary>
        Category Category { get; }

        /// <summary>
        /// The event code of the message.
        /// </summary>
        String Number { get; }

        /// <summary>
        /// Probable causes of the event.
        /// </summary>
        String Causes { get; }
    }
}
