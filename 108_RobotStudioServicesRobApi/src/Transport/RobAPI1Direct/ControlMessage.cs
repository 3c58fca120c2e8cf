namespace RobotStudio.Services.RobApi.Transport.RobAPI1Direct
{
    using System.Collections.Generic;


    /// <summary>
    /// Specific class of messages decribing the application logic behind Control messages
    /// </summary>
    public class ControlMessage : RobApiMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ControlMessage"/> class.
        /// </summary>
        /// <param name="rlm">Standard header</param>
        /// <param name="ram">Application header</param>
        /// <param name="rads">Request/Response data</param>
        internal ControlMessage(RLMHeader rlm, RAMHeader ram, List<RAD> rads)
            : base(rlm, ram)
        {
            foreach (var rad in rads)
            {
                Rads.Add(rad);
            }
        }
    }
}
