/*
 * Wraps an OPC client `Server` connection as a RobView data server. The constructor opens the
 * connection object, subscribes to its alarm messages and records whether data access is
 * connected. `OnParentMachineSet` then creates a tag cache under the machine's plant-structure
 * path. Each alarm message is mapped to a `Severity`, and it also triggers a re-check of the
 * connection state: on a change the cache is refreshed after reconnecting and a state-change event
 * is raised. Groups live in a locked list and are also registered on the connection's `Groups`.
 * `BrowseTags` replays the cache while disconnected and otherwise starts a live browse through
 * `tag_searcher`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.OPC.Client;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using System.Net;

namespace DRAVEVIO.Robotics.Paint.RobView.Communication.DataServers
{
    [ServerInfo("OPC", "Example Vendor Ltd")]
    public sealed class OPCServer : DataServerBase
    {
        /// <summary>
        /// Created in the constructor and set to null only by `FreeManagedResources`; most members
        /// dereference it without a null check, so they must not be used after `Dispose`.
        /// </summary>
        private Server m_ServerConnection;

        /// <summary>
        /// Stays null until `OnParentMachineSet` runs, and is null again after `Dispose`.
        /// </summary>
        private OPCServerCache m_Cache;

        private bool _disposed;
        public Server ServerConnection
        {
            get
            {
                return m_ServerConnection;
            }
        }

        /// <summary>
        /// The list also serves as the lock object for adding, removing and counting groups.
        /// </summary>
        private List<OPCServerGroup> m_lstGroups = new List<OPCServerGroup>();
        
        public OPCServer(string protocol, string name, string node, string dataProgId, string alarmProgId)
            : base(protocol, name, node, dataProgId, alarmProgId)
        {
            m_ServerConnection = new Server(Name, DataProgId, AlarmProgId, IPAddress);
            m_ServerConnection.OnAlarmMessage += new Server.EventMessageDelegate(m_ServerConnection_OnAlarmMessage);
            // Baseline for the transition check in the alarm handler; only the data-access state
            // counts here, not the alarm connection.
            mCurrentConnected = m_ServerConnection.DaStatus.State != ServerStatus.States.Connected ? false : true;

        }

        public override void OnParentMachineSet(IMachine machine)
        {
            // The path is built by plain concatenation, e.g. machine path `Plant\Robot1` and
            // `Name` `Srv` give `Plant\Robot1\Srv\Cache\`.
            m_Cache = new OPCServerCache(machine.PlantStructurePath + @"\" + Name + @"\Cache\", this);

            // When the server is not connected yet, the cache is filled later by the alarm handler
            // once a transition to connected is seen.
            if (mCurrentConnected)
            {
                m_Cache.UpdateCache();
            }
        }

     

        /// <summary>
        /// Last observed data-access connected state; it is updated only inside the alarm handler,
        /// so connection changes are noticed only when an alarm message arrives.
        /// </summary>
        bool mCurrentConnected;
        private void m_ServerConnection_OnAlarmMessage(DateTime timeStamp, Server connection, string source, uint severity, string message)
        {
            Severity msgSeverity;
            // 0x320 is 800, which gives these bands: 800 and above is Error, 400–799 is Warning,
            // 0–100 is Debug and 101–399 is Info; for example, severity 500 maps to Warning.
            if (severity >= 0x320u)
            {
                msgSeverity = Severity.Error;
            }
            else if (severity >= 400u)
            {
                msgSeverity = Severity.Warning;
            }
            else if (severity <= 100u)
            {
                msgSeverity = Severity.Debug;
            }
            else
            {
                msgSeverity = Severity.Info;
            }

             bool currentConnected = m_ServerConnection.DaStatus.State != ServerStatus.States.Connected ? false : true;

             // The cache is refreshed before subscribers hear of the reconnect, so they see
             // up-to-date cached tags; a disconnect only updates the flag and fires the event.
             if (currentConnected != mCurrentConnected)
             {
                 if (currentConnected)
                 {
                     m_Cache.UpdateCache();
                 }
                 mCurrentConnected = currentConnected;
                 FireOnServerStateChanged(DataAccessStatus);
             }

             // The alarm is forwarded on every call, after any state-change event.
             FireOnAlarmMessage(timeStamp, source, msgSeverity, message);
        }

        public override IDataServerGroup AddServerGroup(string groupName)
        {
            
            // An empty name is rejected with the same exception as null.
            if (string.IsNullOrEmpty(groupName))
                throw new ArgumentNullException("GroupName");
            lock (m_lstGroups)
            {
                foreach (OPCServerGroup group in m_lstGroups)
                {
                    // The name comparison ignores case; a duplicate is only reported at Info
                    // level, and a second group with that name is still created and returned.
                    if (String.Compare(group.Name, groupName, true) == 0)
                    {
                        FireOnAlarmMessage(DateTime.Now, Name, Severity.Info, "Duplicated group name : " + groupName);
                        break;
                    }
                }
                // Constructing the group also adds a `ServerGroup` of the same name to the
                // connection.
                OPCServerGroup newGroup = new OPCServerGroup(this, groupName);
                m_lstGroups.Add(newGroup);
                return newGroup;
            }
        }

        public override void RemoveServerGroup(IDataServerGroup group)
        {
            // The cast throws for groups from another server type; a group not in the list is
            // silently ignored. The removed group is not disposed here.
            OPCServerGroup matchingGroup = (OPCServerGroup)group;
            
            lock (m_lstGroups)
            {
                if (m_lstGroups.Contains(matchingGroup))
                {
                    if (m_ServerConnection != null)
                    {
                        m_ServerConnection.Groups.Remove(matchingGroup.ServerGroup);
                    }
                    m_lstGroups.Remove(matchingGroup);
                }
            }
        }

       /// <summary>
       /// Counts the OPC items registered in each group's `ServerGroup`; with `onlyActive` false,
       /// every group is counted.
       /// </summary>
       public override int GetNumberOfTags(bool onlyActive)
        {
            int items = 0;
            lock (m_lstGroups)
            {
                foreach (OPCServerGroup group in m_lstGroups)
                {
                    if (!onlyActive || group.Active)
                        items += group.ServerGroup.Items.Count;
                }
            }
            return items;
        }

        public override int GetNumberOfGroups(bool onlyActive)
        {
            if (!onlyActive)
                return m_lstGroups.Count;
            int value = 0;
            foreach (OPCServerGroup group in m_lstGroups)
            {
                if (group.Active)
                    value++;
            }
            return value;
        }

        public override ServerState DataAccessStatus
        {
            get {
                // Any connection state other than Connected or Disconnected reports as Unknown.
                switch (m_ServerConnection.DaStatus.State)
                {
                    case ServerStatus.States.Connected:
                        return ServerState.Connected;

                    case ServerStatus.States.Disconnected:
                        return ServerState.Disconnected;

                    default:
                        return ServerState.Unknown;
                }
            }
        }


        public override ServerState AlarmStatus
        {
            get
            {
                // Same mapping as `DataAccessStatus`, but for the alarm-and-event connection.
                switch (m_ServerConnection.AeStatus.State)
                {
                    case ServerStatus.States.Connected:
                        return ServerState.Connected;

                    case ServerStatus.States.Disconnected:
                        return ServerState.Disconnected;

                    default:
                        return ServerState.Unknown;
                }
            }
        }


        /// <summary>
        /// When disconnected with a cache, cached tags are reported with SearchResult.Cached, and
        /// no live browse is started. When disconnected without a cache
        /// it returns without calling either callback.
        /// </summary>
        public override void BrowseTags(TagFound OnTagFound, TagSearchComplete OnTagSearchComplete)
        {
            // Only the Disconnected state takes the cache path; other non-connected states fall
            // through to a live browse.
            if (m_ServerConnection == null || m_ServerConnection.DaStatus.State == ServerStatus.States.Disconnected)
            {
                if (m_Cache != null && m_ServerConnection.DaStatus.State == ServerStatus.States.Disconnected)
                {
                    IList<TagMetadata> tags = m_Cache.DataAccessTags;
                    if (OnTagFound != null)
                    {
                        foreach (TagMetadata TagData in tags)
                        {
                            // Each cached tag is reported individually first; then the whole list
                            // is passed to the completion callback.
                            OnTagFound(this, TagData);
                        }
                    }

                    if (OnTagSearchComplete != null)
                    {
                        OnTagSearchComplete(this, tags, SearchResult.Cached);

                    }
                    return;
                }
                else
                {
                    return;
                }
            }
           // The searcher starts the browse in its constructor; after that it is referenced only
           // by the callbacks it handed to the browser.
           new tag_searcher(this, OnTagFound,OnTagSearchComplete);
        }



        


        /// <summary>
        /// Managed resources are released only when `disposing` is true; `_disposed` is set in
        /// either case, so later calls do nothing.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    //Free managed resources
                    FreeManagedResources();
                }
            }
            _disposed = true;
        }

        private void FreeManagedResources()
        {
            if (m_ServerConnection != null)
            {
                // Unsubscribing with a new delegate instance works because delegates compare equal
                // by target and method.
                m_ServerConnection.OnAlarmMessage -= new Server.EventMessageDelegate(m_ServerConnection_OnAlarmMessage);
                // Clears the connection's groups; the `OPCServerGroup` wrappers in `m_lstGroups`
                // are not disposed here.
                m_ServerConnection.Groups.Clear();
                m_ServerConnection.Dispose();
                m_ServerConnection = null;
            }
            if (m_Cache != null)
            {
                m_Cache.Dispose();
                m_Cache = null;
            }

        }

        /// <summary>
        /// Forwards the results of one browse run to the caller's `TagFound` and
        /// `TagSearchComplete` callbacks, passing the owning server as the sender.
        /// </summary>
        class tag_searcher
        {
            private readonly OPCServer m_server;
            private readonly TagFound m_tag_found;
            private readonly TagSearchComplete m_tagsearch_complete;
            public tag_searcher(OPCServer server, TagFound OnTagFound, TagSearchComplete OnTagSearchComplete)
            {
                
                m_server = server;
                m_tag_found = OnTagFound;
                m_tagsearch_complete = OnTagSearchComplete;
                m_server.ServerConnection.StartItemBrowser(search_complete,tag_found);
            }
            
            private void search_complete(ItemBrowser browser)
            {
                if (m_tagsearch_complete != null)
                {
                    // A faulted browser yields Failure and logs its fault description; otherwise
                    // the result is Success.
                    SearchResult result = browser.Faulted ? SearchResult.Failure : SearchResult.Success;
                   if(result == SearchResult.Failure ) 
                        Internal.LogWarningMessage("OPC Server", "ListingFailed->" + browser.FaultDescription);
                    // The `Select` is lazy, so the `TagMetadata` objects are created when the
                    // callback enumerates the sequence; every tag is typed as Object.
                    m_tagsearch_complete(m_server, browser.ToArray().Select(x => new TagMetadata(x, TagType.Object)), result);
                }
            }

            /// <summary>
            /// Called by the browser for each tag name as it is found; it does nothing when no
            /// `TagFound` callback was given.
            /// </summary>
            private void tag_found(string tag)
            {
                if (m_tag_found != null)
                    m_tag_found(m_server, new TagMetadata(tag, TagType.Object));
            }
        }

    }
}
