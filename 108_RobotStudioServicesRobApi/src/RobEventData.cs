using System.Xml.Linq;

namespace RobotStudio.Services.RobApi
{
    // all token data comes from parsing the XML layer we get from rws - its not a given that all properties are populated (or that they are in the documented order)
    public struct RobEventData
    {
        /// <summary>
        /// Unset fields keep struct defaults: null for the strings and Data, 0 for the numeric
        /// fields.
        /// </summary>
        public string Url;
        public string Prop;
        public string Exception;
        public uint Cookie; // netscan id of target controller, set by us, not populated by the stack
        public XDocument Data;
        public uint Tid;
        public uint Sid;
        public uint Status;
    }
}
