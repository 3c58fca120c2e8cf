using System;

namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// A link of an RWS response item (href and rel of an &lt;a&gt; element).
    /// </summary>
    public class RwsResponseLink
    {
        public string Href { get; set; }

        public string Rel { get; set; }
    }

    /// <summary>
    /// An event of an RWS subscription: the resource and the item it sent.
    /// </summary>
    public class RwsDataReceivedEventArgs : EventArgs
    {
        public RwsDataReceivedEventArgs(string resource, IRwsResponseItem item)
        {
            Resource = resource;
            Item = item;
        }

        public string Resource { get; }

        public IRwsResponseItem Item { get; }
    }

    /// <summary>
    /// A binary frame of an RWS subscription (info stream in protobuf).
    /// </summary>
    public class RwsBinaryDataReceivedEventArgs : EventArgs
    {
        public RwsBinaryDataReceivedEventArgs(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }
    }
}
