namespace RobotStudio.Services.RobApi.Transport.RobAPI1Direct
{
    using System.Collections.Generic;


    /// <summary>
    /// Specific class of messages decribing the application logic behind Raw messages.
    /// That is messages addressed to the RobAPI Controller itself.
    /// </summary>
    public class RawMessage : RobApiMessage
    {
        /// <summary>
        /// This creates a message with empty headers for the factory to fill with FillRAM and then
        /// FillRLM.
        /// </summary>
        internal RawMessage()
            : base()
        {
        }

        /// <summary>
        /// This copies each RAD into the message's own list. It is used for incoming messages whose
        /// cause is neither AYA nor Response.
        /// </summary>
        internal RawMessage(RLMHeader rlm, RAMHeader ram, List<RAD> rads)
            : base(rlm, ram)
        {
            foreach (var rad in rads)
            {
                Rads.Add(rad);
            }
        }
    }
}
