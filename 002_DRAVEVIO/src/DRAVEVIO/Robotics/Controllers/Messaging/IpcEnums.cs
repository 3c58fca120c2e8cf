namespace DRAVEVIO.Robotics.Controllers.Messaging
{
    /// <summary>
    /// Return type for Receive.
    /// </summary>
    public enum IpcReturnType
    {
        //
        // Summary:
        //     Return type for Timedout.
        Timeout = -1,
        //
        // Summary:
        //     Return type for OK.
        OK = 0,
    }

    /// <summary>
    /// Ipc message type.
    /// </summary>
    internal enum IpcMessageType {
        /// <summary>
        /// Contains a single message.
        /// </summary>
        Message = 1,
        /// <summary>
        /// Contains several messages.
        /// </summary>
        Package = 5
    }

}
