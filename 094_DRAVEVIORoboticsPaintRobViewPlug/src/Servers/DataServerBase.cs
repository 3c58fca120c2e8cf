/*
 * Abstract data server built on ServerBase. It keeps the data and alarm prog ids, always registers
 * as ServerTypes.DataServer, and raises alarm and state-change events through protected Fire
 * methods. Browsing tags, managing groups, counting and status reporting are left to subclasses.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers
{
    public abstract class DataServerBase : ServerBase, IDataServer
    {
        string _dataProgId;
        string _alarmProgId;

        public DataServerBase()
        {
            // Always throws, so subclasses must chain to the constructor that takes protocol,
            // name, node and prog ids.
            throw new Exception("Use the ServerBase constructor that takes the ServerInfo and Parent as parameters");
        }

        /// <summary>
        /// Server type is fixed to DataServer; name and node go to ServerBase as its name and
        /// address.
        /// </summary>
        public DataServerBase(string protocol, string name, string node, string dataProgId, string alarmProgId) : base(ServerTypes.DataServer, protocol, name, node)
        {
            _dataProgId = dataProgId;
            _alarmProgId = alarmProgId;
        }

        public string DataProgId
        {
            get 
            {
                return _dataProgId;
            }
        }

        public string AlarmProgId
        {
            get
            {
                return _alarmProgId;
            }
        }

        /// <summary>
        /// Returns the server name so the server reads well in lists and property grids.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        public event AlarmMessageCallback OnAlarmMessage;
        public event ServerStateChangedCallback OnServerStateChange;

        /// <summary>
        /// A no-op when nothing is subscribed; handlers get this server as the sender along with
        /// the alarm details.
        /// </summary>
        protected void FireOnAlarmMessage(DateTime timeStamp, string source, Severity severity, string message)
        {
            if (OnAlarmMessage != null)
            {
                OnAlarmMessage(timeStamp, this, source, severity, message);
            }
        }

        /// <summary>
        /// Same pattern as FireOnAlarmMessage, passing this server and the new state.
        /// </summary>
        protected void FireOnServerStateChanged(ServerState state)
        {
            if (OnServerStateChange != null)
            {
                OnServerStateChange(this, state);
            }
        }

        public abstract void BrowseTags(TagFound OnTagFound, TagSearchComplete OnTagSearchComplete);
        public abstract ServerState DataAccessStatus { get; }
        public abstract ServerState AlarmStatus { get; }
        public abstract IDataServerGroup AddServerGroup(string groupName);
        public abstract void RemoveServerGroup(IDataServerGroup group);
        /// <summary>
        /// onlyActive selects whether inactive tags are counted; GetNumberOfGroups takes the same
        /// flag.
        /// </summary>
        public abstract int GetNumberOfTags(bool onlyActive);
        public abstract int GetNumberOfGroups(bool onlyActive);
    }
}
