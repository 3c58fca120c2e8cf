using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RobotStudio.Services.RobApi.Transport.RWS
{
    /// <summary>
    /// The root of the JSON object returned on a list request
    /// </summary>
    [DataContract]
    public class RwsJsonResult
    {
        // NOTE: JSON SERIALIZER IS CASE-SENSITIVE
        [DataMember(Name = "_links")]
        public Dictionary<string, RwsJsonLink> Links { get; set; }

        /// <summary>
        /// The names must match the JSON keys exactly, including case and the leading underscore.
        /// </summary>
        [DataMember(Name = "_embedded")]
        public RwsJsonEmbedded Embedded { get; set; }
    }

    [DataContract]
    public class RwsJsonLink
    {
        /// <summary>
        /// For the "next" link this is the URL of the following page, still HTML-encoded.
        /// </summary>
        [DataMember(Name = "href")]
        public string HRef { get; set; }
    }

    [DataContract]
    public class RwsJsonEmbedded
    {
        /// <summary>
        /// Each entry holds one resource's fields, keyed by their JSON names including any
        /// underscore.
        /// </summary>
        [DataMember(Name = "_state")]
        public Dictionary<string, object>[] State { get; set; }
    }
}
