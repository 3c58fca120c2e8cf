namespace RobotStudio.Services.RobApi.Transport.RobAPI1Direct
{
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Specific class of messages defining the application logic behind Are You Alive (AYA) messages.
    /// </summary>
    public class AreYouAliveMessage : RobApiMessage
    {
        /// <summary> Initializes a new instance of the <see cref="AreYouAliveMessage" /> class. </summary>
        /// <param name="rlm">Rlm.</param>
        /// <param name="ram">Ram.</param>
        internal AreYouAliveMessage(RLMHeader rlm, RAMHeader ram)
            : base(rlm, ram) { }

        /// <summary> Gets the send interval. </summary>
        /// <value> The send interval. </value>
        public uint SendInterval => Ram.RAMControl1;

        /// <summary> Gets the receive interval. </summary>
        /// <value> The receive interval. </value>
        public uint ReceiveInterval => Ram.RAMControl2;

        /// <summary> Converts to string. </summary>
        /// <returns> A <see cref="string"/> that represents this instance. </returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(base.ToString());
            sb.AppendLine(string.Format("SendInterval: {0}, ReceiveInterval {1}", SendInterval, ReceiveInterval));
            return sb.ToString();
        }
    }
}
