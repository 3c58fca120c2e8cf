using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Discovery
{
    /// <summary>
    /// The kind of discovery message exchanged between application instances on the network.
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// The numeric values may be carried in messages between instances running different
        /// versions, so keep the existing numbers when adding members.
        /// </summary>
        WhoIsThere = 0,
        WhoIsThereReply = 1,
        LeavingNetWork = 2,
        FileChanged = 3,
        Unknown = 4,
        InformationRequest = 5,
        InformationReply = 6,
        /// <summary>
        /// Matches every type when finding messages.
        /// </summary>
        MessageTypeAny = 7,
    }

    /// <summary>
    /// A discovery message received from another application instance on the network.
    /// </summary>
    public interface IMessage
    {
        /// <summary>
        /// Returns the IP-address of the sender the message. ( RobView application)
        /// </summary>
        string SenderIPAddress { get; }

        /// <summary>
        /// Returns user in the format "&lt;UserName&gt; (User role)", "&lt;UserName[ApplicationInstanceID]&gt; (User role)", "&lt;email&gt; (User role)"
        /// Or "Novice user @ ip"
        /// </summary>
        string SenderUser { get; }
        
        /// <summary>
        /// Returns the version of the RobView application
        /// </summary>
        string SenderVersion { get; }

        /// <summary>
        /// Returns the message text, in FileChanged Message the text contains a list of "type=" and "path=" pairs. 
        /// </summary>
        string Text { get; }

        /// <summary>
        /// Returns the the path in path and the result of the operation (found or not found)
        /// </summary>
        /// <returns></returns>
        bool GetPath(ref string path);
    }

    /// <summary>
    /// Raised with the discovery service itself when network communication changes, so a handler
    /// can read NetWorkCommunicationOK and OtherRobViews again.
    /// </summary>
    public delegate void NetWorkCommunicationChangeOccured(IDiscovery discovery);
    public delegate void NewLogMessage(string message);
    public delegate void FileChanged(IMessage message);
    public delegate void InitializedFinished(IMessage message);

    /// <summary>
    /// Finds other application instances on the network and reports changes in communication.
    /// </summary>
    public interface IDiscovery
    {
        /// <summary>
        /// Method to call the discovery it self
        /// </summary>
        /// <returns> Amount of nodes of when discovery is done</returns>
        int DoDiscovery();

        /// <summary>
        /// Event when communication changes with network 
        /// </summary>
        event NetWorkCommunicationChangeOccured OnNetWorkCommunicationChangeOccured;
        
        /// <summary>
        /// Even for knowing New Log Message
        /// </summary>
        event NewLogMessage OnNewLogMessage;

        /// <summary>
        /// Status to know if communication was stopped due to not connected etc.
        /// </summary>
        int NetWorkCommunicationOK { get; }

        /// <summary>
        /// All other robviews in the network, for use in presentation
        /// </summary>
        List<IMessage> OtherRobViews { get; }
    }
}
