/*
 * Carries a written message's sequence number and, when set, the message itself.
 */
namespace DRAVEVIO.Robotics.Controllers.EventLogDomain
{
    public class MessageWrittenEventArgs : ControllerEventArgs
    {
        private EventLogMessage _message;
        /// <summary>
        /// Kept apart from _message so SequenceNumber stays valid when SetMessage is given a null
        /// message.
        /// </summary>
        private int _sequence;

        public MessageWrittenEventArgs()
        {
        }

        /// <summary>
        /// Takes the sequence number from the message, so message must not be null here.
        /// </summary>
        internal MessageWrittenEventArgs(EventLogMessage message)
        {
            this._message = message;
            this._sequence = this._message.SequenceNumber;
        }

        internal void SetMessage(int sequenceNo, EventLogMessage message)
        {
            this._message = message;
            this._sequence = sequenceNo;
        }

        public EventLogMessage Message
        {
            get
            {
                return this._message;
            }
        }

        public int SequenceNumber
        {
            get
            {
                return this._sequence;
            }
        }
    }
}
