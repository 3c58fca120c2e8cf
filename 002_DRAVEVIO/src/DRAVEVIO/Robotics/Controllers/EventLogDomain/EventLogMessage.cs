/*
 * Exposes one internal event log message as read-only properties bound to its controller. Every
 * getter except SequenceNumber enters the controller context before reading the internal message.
 * Title and body are fetched through method calls on the internal message each time they are read,
 * not stored here.
 */
namespace DRAVEVIO.Robotics.Controllers.EventLogDomain
{
    using DRAVEVIO.Robotics.Controllers.Internal;
    using System;

    public sealed class EventLogMessage : SDKControllerBoundBase
    {
        /// <summary>
        /// The wrapped message; every property reads from it.
        /// </summary>
        private EventLogMessageInternal _message;

        internal EventLogMessage(Controller controller, EventLogMessageInternal message) : base(controller)
        {
            this._message = message;
        }

        [Obsolete("No longer supported")]
        public CategoryType CategoryType
        {
            get
            {
                using (this.CurrentContext)
                {
                    // Casts DomainId, the same value CategoryId returns, to the enum; ids outside
                    // the enum stay as unnamed values.
                    return (CategoryType)this._message.DomainId;
                }
            }
        }

        public int CategoryId
        {
            get
            {
                using (this.CurrentContext)
                {
                    return this._message.DomainId;
                }
            }
        }

        public string Title
        {
            get
            {
                using (this.CurrentContext)
                {
                    return this._message.GetTitle();
                }
            }
        }

        public string Body
        {
            get
            {
                using (this.CurrentContext)
                {
                    return this._message.GetBody();
                }
            }
        }

        public int Number
        {
            get
            {
                using (this.CurrentContext)
                {
                    return this._message.Number;
                }
            }
        }

        public int SequenceNumber
        {
            get
            {
                // Reads without entering the controller context, unlike the other getters.
                return this._message.SequenceNumber;
            }
        }

        public DateTime Timestamp
        {
            get
            {
                using (this.CurrentContext)
                {
                    return this._message.Timestamp;
                }
            }
        }

        public EventLogEntryType Type
        {
            get
            {
                using (this.CurrentContext)
                {
                    return this._message.Type;
                }
            }
        }
    }
}
