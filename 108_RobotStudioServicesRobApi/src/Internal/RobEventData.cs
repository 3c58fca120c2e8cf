namespace RobotStudio.Services.RobApi.Internal
{
    using System;

    /// <summary>
    /// Event data struct for incoming events from an event source.
    /// </summary>
    public struct RobEventData
    {
        /// <summary>
        /// Encoded as string
        /// </summary>
        public string Data;

        public int Status;

        public DateTime TimeStamp;

        public override string ToString()
        {
            // TimeStamp is left out. A null Data prints as empty, e.g. " status:0".
            return string.Format("{0} status:{1}", Data, Status);
        }
    }
}
