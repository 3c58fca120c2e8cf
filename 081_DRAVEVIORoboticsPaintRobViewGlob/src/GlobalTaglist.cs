/*
 * Keeps a process-wide list of global tags, each mapping a name to a signal on a named data
 * server, loaded from GlobalMapping.xml and bound live to those servers. Loading checks every row,
 * builds _mappingTagObjects with a matching _globalTags array, then queues a bind pass that
 * creates one server group per server and update rate, adds the signals and fills the tag slots.
 * The bind pass repeats on a 500 ms one-shot timer while a named server is still absent.
 * Plant-structure events restart binding or drop groups as machines, controllers, IPS units and
 * servers come and go. Row errors and missing or unavailable signals are logged and raised through
 * OnGlobalMappingErrorCallback, data updates are forwarded at most once per 200 ms, Save rewrites
 * the file and rebuilds everything, and Dispose tears it down and clears the singleton.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using System.Linq;
using System;
using System.IO;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup
{
    /// <summary>
    /// Singleton reached through Instance, whose private constructor does the first load. Code here
    /// runs on the thread pool (the first bind pass), on the two System.Threading timer callbacks,
    /// and on plant-structure and data-server callbacks, which is why list access goes through lock
    /// (_serverGroupPairs).
    /// </summary>
    public class GlobalTaglist : IDisposable
    {
        #region Private Fields LockInstance
        /// <summary>
        /// Guards creation and clearing of _instance, both in Instance and in Dispose.
        /// </summary>
        private static object _lockInstance = new object();
        #endregion

        #region Private class ServerObject
        /// <summary>
        /// One accepted row from the mapping's ServerInfos table. Index is the row's position in
        /// the file, rejected rows included, so FindServerIndex returns a row number the
        /// configuration tool can point at.
        /// </summary>
        private class ServerObject
        {
            public ServerObject() { }

            public ServerObject(int index, string id, string name)
            {
                Index = index;
                Id = id;
                Name = name;
            }

            #region Getter
            public int Index { get; }
            public string Id { get; }
            public string Name { get; }
            #endregion
        }
        #endregion

        #region Private class MappingTagObject
        /// <summary>
        /// One accepted row of MappingTagInfos. Index is the file row, while the object's position
        /// in _mappingTagObjects is compact: with rows 0, 1, 2 and row 1 rejected, the object from
        /// row 2 has Index 2 but sits at position 1, which is also its slot in _globalTags.
        /// ServerName holds the resolved server name, not the Id, and UpdateGroup is already
        /// normalised to Slow or Fast.
        /// </summary>
        private class MappingTagObject
        {
            public MappingTagObject() { }

            public MappingTagObject(int index, string name, string signal, string serverName, string updateGroup)
            {
                Index = index;
                Name = name;
                Signal = signal;
                ServerName = serverName;
                UpdateGroup = updateGroup;
            }

            #region Getter
            public int Index { get; }
            public string Name { get; }
            public string Signal { get; }
            public string ServerName { get; }
            public string UpdateGroup { get; }
            #endregion
        }
        #endregion

        #region Private class ServerGroupPair
        /// <summary>
        /// Binding state for one server and update rate. ServerName is the key built as server name
        /// plus "_" plus update group, e.g. "Robot1" and "Fast" give "Robot1_Fast", so a server
        /// used at both rates has two pairs. Server is filled by SetActiveGroupPairs once a
        /// plant-structure data server with that name is found, and Group by AddServerGroup.
        /// </summary>
        private class ServerGroupPair
        {
            public ServerGroupPair(string serverName, string updateGroup)
            {
                ServerName = serverName;
                UpdateGroup = updateGroup;
            }

            public string ServerName { get; set; }
            public IDataServer Server { get; set; }
            public IDataServerGroup Group { get; set; }
            public string UpdateGroup { get; set; }
        }
        #endregion

        #region Private Fields

        /// <summary>
        /// Live bindings. The list object is also the lock that guards the list itself, the read of
        /// _globalTags in Tags, and the reset in RemoveTaglist.
        /// </summary>
        private List<ServerGroupPair> _serverGroupPairs = new List<ServerGroupPair>();
        /// <summary>
        /// Accepted server rows; GetServerName and FindServerIndex read this list.
        /// </summary>
        private List<ServerObject> _serverObjects;
        private List<MappingTagObject> _mappingTagObjects;
        /// <summary>
        /// Runtime tags, one slot per position in _mappingTagObjects. Slots stay null until
        /// AddServerGroup binds the signal, and the array is null before any accepted mapping and
        /// after RemoveTaglist. Both public events receive this same array rather than a copy.
        /// </summary>
        private IDataServerTag[] _globalTags;
        /// <summary>
        /// Time of the last forwarded data update, read and written under _lockObject for the 200
        /// ms throttle.
        /// </summary>
        private DateTime _lastDataUpdate = DateTime.Now;
        /// <summary>
        /// One-shot retry timer for SetActiveGroupPairs; disposed and set to null once every pair
        /// has a server.
        /// </summary>
        private System.Threading.Timer _setActiveGroupPairsTimer;
        /// <summary>
        /// One-shot timer for CheckErrorReport, restarted by every StartErrorReportTimer call.
        /// </summary>
        private System.Threading.Timer _checkErrorReportTimer;
        /// <summary>
        /// Names of mapped servers that were not in the plant structure during the last
        /// CreateTaglist; CheckErrorReport skips them.
        /// </summary>
        private List<string> _serverExludeCheckErrorList;
        private object _lockObject = new object();
        private bool _disposed = false;
        /// <summary>
        /// True until ValidateGlobalMapping or ReloadTaglist runs; selects a 35 s instead of a 1 s
        /// error-report delay.
        /// </summary>
        private bool _startup = true;
        /// <summary>
        /// True until the first reload that has a tag list subscriber; passed to the operator
        /// warning.
        /// </summary>
        private bool _firstUpdate = true;

        #endregion

        #region Events

        /// <summary>
        /// The internal error event carries severity, table, file row index and text for each row
        /// problem found.
        /// </summary>
        public event DataUpdateCallback OnDataUpdateCallback;
        public event TagListChangeCallback OnTagListChangeCallback;
        internal event GlobalMappingErrorCallback OnGlobalMappingErrorCallback;

        #endregion

        #region Public Static Fields

        /// <summary>
        /// This property contains the instance that uses this View.
        /// </summary>
        /// <value>Returns an instance of this View.</value>
        public static GlobalTaglist Instance
        {
            // Lazy creation under _lockInstance, so concurrent first calls build only one
            // instance. After Dispose clears _instance, the next access builds a new one, which
            // reloads the file and subscribes again.
            get
            {
                lock (_lockInstance)
                {
                    if (_instance == null)
                    {
                        _instance = new GlobalTaglist();
                    }

                    return _instance;
                }
            }
        }
        private static GlobalTaglist _instance;

        #endregion

        #region Platform plugin functions
        /// <summary>
        /// GlobalTaglist is only created once, it will stay in the 
        /// RAPID/DataServer/GlobalDataServerGroup/dll folder. It will be loaded when a machine
        /// id added in plantstructure. machine_ControllerCreated or machine_IPSCreated
        /// is called.
        /// </summary>
        private GlobalTaglist()
        {
            //Populate the taglist from xml file
            var globalMapping = Load();
            // ActivateTaglist only queues the bind pass on the thread pool, so the constructor
            // returns before any tag is bound. A null mapping, from a missing or unreadable file,
            // leaves the lists null and binds nothing.
            ActivateTaglist(globalMapping);

            //Listen on updates from plantstructure
            PluginAPI.RobView.API.PlantStructure.ElementCreated += plantStructure_ElementCreated;
            PluginAPI.RobView.API.PlantStructure.ElementRemoved += plantStructure_ElementRemoved;
            // Machines already in the plant structure get the handlers here; machines added later
            // get them through plantStructure_ElementCreated.
            var machines = PluginAPI.RobView.API.PlantStructure.GetAllElements<IMachine>();
            foreach (var machine in machines)
            {
                machine.ControllerCreated += machine_ControllerCreated;
                machine.IPSCreated += machine_IPSCreated;
                machine.ServerCreated += machine_ServerCreated;
                machine.ControllerRemoved += machine_ControllerRemoved;
                machine.IPSRemoved += machine_IPSRemoved;
                machine.ServerRemoved += machine_ServerRemoved;
            }
        }

        /// <summary>
        /// Attaches the same six machine handlers to a newly created machine; any other element
        /// type is ignored.
        /// </summary>
        private void plantStructure_ElementCreated(IElement element)
        {
            if (!(element is IMachine)) { return; }
            (element as IMachine).ControllerCreated += machine_ControllerCreated;
            (element as IMachine).IPSCreated += machine_IPSCreated;
            (element as IMachine).ServerCreated += machine_ServerCreated;
            (element as IMachine).ControllerRemoved += machine_ControllerRemoved;
            (element as IMachine).IPSRemoved += machine_IPSRemoved;
            (element as IMachine).ServerRemoved += machine_ServerRemoved;
        }

        /// <summary>
        /// Detaches the six handlers; Dispose also calls this for every machine still present.
        /// </summary>
        private void plantStructure_ElementRemoved(IElement element)
        {
            if (!(element is IMachine)) { return; }
            (element as IMachine).ControllerCreated -= machine_ControllerCreated;
            (element as IMachine).IPSCreated -= machine_IPSCreated;
            (element as IMachine).ServerCreated -= machine_ServerCreated;
            (element as IMachine).ControllerRemoved -= machine_ControllerRemoved;
            (element as IMachine).IPSRemoved -= machine_IPSRemoved;
            (element as IMachine).ServerRemoved -= machine_ServerRemoved;
        }

        /// <summary>
        /// A new data server, IPS or controller may be the one a pending mapping names, so these
        /// create handlers restart the 500 ms bind retry. Server kinds other than data servers are
        /// ignored.
        /// </summary>
        private void machine_ServerCreated(IMachine element, IServer content)
        {
            if (content is IDataServer)
            {
                StartCallBackTimer();
            }
        }

        /// <summary>
        /// Restarts the bind retry without inspecting the IPS; the bind pass looks servers up by
        /// name for pairs that still lack one.
        /// </summary>
        private void machine_IPSCreated(IMachine element, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS.IIPS content)
        {
            StartCallBackTimer();
        }

        private void machine_ControllerCreated(IMachine element, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.IController content)
        {
            StartCallBackTimer();
        }

        /// <summary>
        /// Removing a controller drops the pairs bound to its data server, matched by that server's
        /// element name.
        /// </summary>
        private void machine_ControllerRemoved(IMachine machine, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.IController controller)
        {
            if (controller != null && controller.DataServer != null)
            {
                RemoveServerGroupPairs(((IMachineElement)controller.DataServer).Name);
            }
        }

        private void machine_IPSRemoved(IMachine machine, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS.IIPS ips)
        {
            if (ips != null && ips.DataServer != null)
            {
                RemoveServerGroupPairs(((IMachineElement)ips.DataServer).Name);
            }
        }

        /// <summary>
        /// Only data servers have bindings to drop; other server kinds are ignored.
        /// </summary>
        private void machine_ServerRemoved(IMachine machine, IServer server)
        {
            IDataServer ds = server as IDataServer;
            if (ds != null)
            {
                RemoveServerGroupPairs(((IMachineElement)ds).Name);
            }
        }

        /// <summary>
        /// Every pair bound to the named server is torn down and removed, so a server used at both
        /// Fast and Slow loses both pairs. The matching slots in _globalTags are not touched, and
        /// no bind pass is scheduled here; a later create event schedules one.
        /// </summary>
        private void RemoveServerGroupPairs(string serverName)
        {
            var serverGroupPairs = FindServerGroupPairs(serverName);
            if (serverGroupPairs.Any())
            {
                foreach (var serverGroupPair in serverGroupPairs)
                {
                    RemoveServerGroup(serverGroupPair);

                    lock (_serverGroupPairs)
                    {
                        _serverGroupPairs.Remove(serverGroupPair);
                    }
                }
            }
        }

        /// <summary>
        /// Matches on the bound server's element name, not on the pair key, and skips pairs with no
        /// server yet. Returns a new list filled under the lock, so the caller can remove pairs
        /// from _serverGroupPairs while looping over it.
        /// </summary>
        private List<ServerGroupPair> FindServerGroupPairs(string serverName)
        {
            var serverGroupPair = new List<ServerGroupPair>();
            lock (_serverGroupPairs)
            {
                foreach (var x in _serverGroupPairs)
                {
                    if (x.Server != null && ((IMachineElement)x.Server).Name == serverName)
                    {
                        serverGroupPair.Add(x);
                    }
                }
            }
            return serverGroupPair;
        }
        #endregion

        #region Public callback functions

        /// <summary>
        /// Get the specified tag value
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IDataServerTag GetTag(string name)
        {
            // Case-insensitive match on the runtime tag name; unbound slots are skipped, so a
            // mapped but not yet bound name returns null just like an unknown one. Names that
            // differ only in case pass the duplicate check, and then the lower position wins.
            if (_globalTags != null)
            {
                return _globalTags
                    .Where(x => x != null)
                    .Where(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    .FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Get the list of tagnames in the taglist
        /// this is typically used by the corfiguration gui
        /// </summary>
        public List<string> TagNameList
        {
            get
            {
                // Null before any mapping is loaded. Names come in _mappingTagObjects order, so
                // position i here matches slot i in Tags.
                if (_mappingTagObjects == null)
                {
                    return null;
                }

                var names = _mappingTagObjects.Select(t => t.Name).ToList();
                return names;
            }
        }

        /// <summary>
        /// Get all tags in the taglist
        /// </summary>
        public IDataServerTag[] Tags
        {
            get
            {
                // Returns the live array under the lock RemoveTaglist holds; a caller keeping the
                // reference sees later slot fills but not the new array built by a reload.
                lock (_serverGroupPairs)
                {
                    return _globalTags;
                }
            }
        }

        #endregion

        #region Initialize

        /// <summary>
        /// Invoked with whatever _globalTags holds, which right after ActivateTaglist is all null
        /// slots or null itself.
        /// </summary>
        private void FireTagListChanged()
        {
            if (OnTagListChangeCallback != null)
            {
                OnTagListChangeCallback(_globalTags);
            }
        }

        /// <summary>
        /// Finds a pair by its key (server name + "_" + update group); null tells
        /// SetActiveGroupPairs to create one.
        /// </summary>
        private ServerGroupPair FindServerGroupPair(string serverNameMatch)
        {
            lock (_serverGroupPairs)
            {
                foreach (var existingGroup in _serverGroupPairs)
                {
                    if (existingGroup.ServerName == serverNameMatch)
                    {
                        return existingGroup;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Bind pass, run from the thread pool or the retry timer. It first makes sure a pair
        /// exists for each key used by the mappings and resolves missing servers by exact element
        /// name, then calls AddServerGroup for each pair that has a server, which returns at once
        /// for a pair already bound to its group. If any pair still lacks a server the 500 ms timer
        /// is restarted, otherwise it is dropped, so passes repeat until every named server exists.
        /// </summary>
        private void SetActiveGroupPairs(object state)
        {
            try
            {
                if (_mappingTagObjects == null)
                {
                    return;
                }

                foreach (var globalMapping in _mappingTagObjects)
                {
                    var serverName = globalMapping.ServerName + "_" + globalMapping.UpdateGroup;
                    var serverGroupPair = FindServerGroupPair(serverName);

                    if (serverGroupPair == null)
                    {
                        // Creation and the disposed check share the lock, so no pair is added once
                        // Dispose has begun; the pass then returns without scheduling a retry.
                        serverGroupPair = new ServerGroupPair(serverName, globalMapping.UpdateGroup);
                        lock (_serverGroupPairs)
                        {
                            if (_disposed)
                            {
                                return;
                            }
                            _serverGroupPairs.Add(serverGroupPair);
                        }
                    }

                    if (serverGroupPair.Server == null)
                    {
                        // Only pairs still without a server search the plant structure, so a bound
                        // pair keeps its server on later passes.
                        foreach (var dataServer in PluginAPI.RobView.API.PlantStructure.GetAllElements<IDataServer>())
                        {
                            // The server is matched by its exact name against the mapping's
                            // server name; the first match in plant-structure order wins.
                            if (globalMapping.ServerName == ((IMachineElement)dataServer).Name)
                            {
                                serverGroupPair.Server = dataServer;

                                // listen for disconnection of the server
                                serverGroupPair.Server.OnAlarmMessage += iServer_OnAlarmMessage;
                                break;
                            }
                        }
                    }
                }

                List<ServerGroupPair> serverPairs = null;
                lock (_serverGroupPairs)
                {
                    // Snapshot so AddServerGroup runs outside the lock while plant events may
                    // remove pairs from the list.
                    serverPairs = _serverGroupPairs.ToList();
                }

                var anyServerIsNull = false;
                foreach (var serverPair in serverPairs)
                {
                    if (serverPair.Server == null)
                    {
                        anyServerIsNull = true;
                        continue;
                    }
                    AddServerGroup(serverPair);
                }

                lock (_serverGroupPairs)
                {
                    // Example: mappings naming servers A and B with only A present bind A on this
                    // pass and retry B every 500 ms until B appears.
                    if (anyServerIsNull)
                    {
                        StartCallBackTimer();
                    }
                    else if (_setActiveGroupPairsTimer != null)
                    {
                        _setActiveGroupPairsTimer.Dispose();
                        _setActiveGroupPairsTimer = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the pass after logging; no retry is scheduled from here.
                Internal.LogException(ex);
            }
        }

        /// <summary>
        /// One-shot timer: the first call creates it and later calls move its single due time 500
        /// ms ahead, so a burst of plant events leads to one bind pass 500 ms after the last of
        /// them.
        /// </summary>
        private void StartCallBackTimer()
        {
            if (_setActiveGroupPairsTimer == null)
            {
                _setActiveGroupPairsTimer = new System.Threading.Timer(SetActiveGroupPairs, null, 500, System.Threading.Timeout.Infinite);
            }
            else
            {
                _setActiveGroupPairsTimer.Change(500, System.Threading.Timeout.Infinite);
            }
        }

        /// <summary>
        /// Creates the server group for one pair, adds the signals of every mapping with the same
        /// key and stores each resulting tag at that mapping's position in _globalTags. The group
        /// name depends only on the update group, so a pair whose group already has that name
        /// counts as bound and is left alone, while a differently named group is removed and
        /// replaced. An unconnected server, a signal the server does not return or an Uncertain tag
        /// schedules the error report.
        /// </summary>
        private void AddServerGroup(ServerGroupPair pair)
        {
            try
            {
                string groupName = "GlobalServerGroup_";
                // Any value other than Fast gets the Slow name here, and the update rate below
                // uses the same test.
                if (pair.UpdateGroup.Equals(GlobalTaglist.UpdateGroupFast))
                {
                    groupName += UpdateGroupFast;
                }
                else
                {
                    groupName += UpdateGroupSlow;
                }

                if (pair.Group != null)
                {
                    if (pair.Group.Name != groupName)
                    {
                        RemoveServerGroup(pair);
                    }
                    else
                    {
                        return;
                    }
                }

                if (_disposed)
                {
                    return;
                }

                // The connection state is checked only after the group exists; a disconnected
                // server still gets its group and tags.
                pair.Group = pair.Server.AddServerGroup(groupName);

                if (pair.Server.DataAccessStatus != ServerState.Connected)
                {
                    StartErrorReportTimer();
                }

                var tagStatus = false;
                foreach (var mapping in _mappingTagObjects)
                {
                    var globalName = mapping.ServerName + "_" + mapping.UpdateGroup;
                    ServerGroupPair globalActiveGroup = FindServerGroupPair(globalName);

                    // Only mappings whose key equals this pair's key are added; the lookup also
                    // needs that pair to have a group, which holds for the current pair since its
                    // Group was just set.
                    if (_globalTags != null && globalActiveGroup != null && globalActiveGroup.Group != null && globalActiveGroup.ServerName == pair.ServerName)
                    {
                        var tagName = mapping.Name;
                        // A null tag means the server did not return the signal; the slot stays
                        // null and CheckErrorReport reports it.
                        var dataTag = globalActiveGroup.Group.AddTag(mapping.Signal);
                        if (dataTag != null)
                        {
                            // register global tag in global tag array
                            var index = _mappingTagObjects.IndexOf(mapping);
                            // IndexOf gives the compact position, e.g. the second accepted mapping
                            // goes to slot 1 whatever its file row.
                            _globalTags[index] = new MappingTag(tagName, dataTag);
                            tagStatus = true;
                            if (dataTag.Quality == TagQuality.Uncertain)
                            {
                                StartErrorReportTimer();
                            }
                        }
                        else
                        {
                            StartErrorReportTimer();
                        }

                    }
                }

                // The tag list event fires only if at least one tag was bound in this call.
                if (tagStatus)
                {
                    FireTagListChanged();
                }

                if (pair.UpdateGroup.Equals(GlobalTaglist.UpdateGroupFast))
                {
                    // Fast groups update every 250 ms and Slow groups every 1000 ms.
                    pair.Group.UpdateRate = 250;
                }
                else
                {
                    pair.Group.UpdateRate = 1000;
                }

                // The update handler and Active are set last, after all tags have been added.
                pair.Group.OnGroupUpdate += iServerGroup_OnDataUpdate;
                pair.Group.Active = true;
            }
            catch (Exception ex)
            {
                // Failures once Dispose has begun are dropped without logging.
                if (!_disposed)
                {
                    Internal.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Delay is 35 s until ValidateGlobalMapping or ReloadTaglist runs, then 1 s. Each call
        /// restarts the countdown, so at startup a run of failing tags gives one report 35 s after
        /// the last call rather than one per tag.
        /// </summary>
        private void StartErrorReportTimer()
        {
            var timer = _startup ? 35000 : 1000;

            if (_checkErrorReportTimer == null)
            {
                _checkErrorReportTimer = new System.Threading.Timer(CheckErrorReport, null, timer, System.Threading.Timeout.Infinite);
            }
            else
            {
                _checkErrorReportTimer.Change(timer, System.Threading.Timeout.Infinite);
            }
        }

        /// <summary>
        /// Runs once per timer firing and reports current problems in three passes: mappings whose
        /// pair exists but whose slot is still null, pairs whose server is not connected, and bound
        /// tags with Uncertain quality. Servers in the exclude list are skipped in every pass.
        /// Reports carry the file row numbers from MappingTagObject.Index and ServerObject.Index.
        /// </summary>
        private void CheckErrorReport(Object state)
        {
            if (_mappingTagObjects == null)
            {
                return;
            }

            //check if global mapping tags are missing
            foreach (var globalMapping in _mappingTagObjects)
            {
                var index = _mappingTagObjects.IndexOf(globalMapping);
                if (InServerExcludeList(_mappingTagObjects[index].ServerName)) { continue; } //exclude server with not created server
                var serverName = globalMapping.ServerName + "_" + globalMapping.UpdateGroup;
                // A mapping with no pair yet is not reported, since no bind has been tried for it.
                if (FindServerGroupPair(serverName) != null)
                {
                    if (_globalTags[index] == null)
                    {
                        if (InServerExcludeList(_mappingTagObjects[index].ServerName)) { continue; }
                        ReportError(Severity.Warning, GlobalMappingTable.MappingTagInfo, globalMapping.Index,
                            string.Format("Signal {0} is not found on Server Name {1}", globalMapping.Signal, globalMapping.ServerName));
                    }
                }
            }

            //check if servers are not running
            List<ServerGroupPair> pairs;
            lock (_serverGroupPairs)
            {
                pairs = _serverGroupPairs.ToList();
            }
            // A server with both Fast and Slow pairs is checked once per pair, so it can be
            // reported twice. FindServerIndex returns -1 for a name that is not among the accepted
            // server rows, and then nothing is reported.
            foreach (var pair in pairs)
            {
                if (pair != null && pair.Server != null)
                {
                    if (pair.Server.DataAccessStatus != ServerState.Connected)
                    {
                        if (InServerExcludeList(((IMachineElement)pair.Server).Name)) { continue; }
                        var index = FindServerIndex(((IMachineElement)pair.Server).Name);
                        if (index != -1)
                        {
                            ReportError(Severity.Error, GlobalMappingTable.ServerInfo, index,
                                string.Format("Server Name {0} is not running", ((IMachineElement)pair.Server).Name));
                        }
                    }
                }
            }

            for (int index = 0; index < _mappingTagObjects.Count; index++)
            {
                if (InServerExcludeList(_mappingTagObjects[index].ServerName)) { continue; }
                // Only bound tags are checked; the message depends on whether the tag's server is
                // connected.
                if (_globalTags[index] != null && _globalTags[index].Quality == TagQuality.Uncertain)
                {
                    var serverName = _mappingTagObjects[index].ServerName + "_" + _mappingTagObjects[index].UpdateGroup;
                    var serverGroupPair = FindServerGroupPair(serverName);
                    if (serverGroupPair != null && serverGroupPair.Server != null && serverGroupPair.Server.DataAccessStatus == ServerState.Connected)
                    {
                        ReportError(Severity.Warning, GlobalMappingTable.MappingTagInfo, _mappingTagObjects[index].Index,
                            string.Format("Signal {0} is unavailable on Server Name {1}", _mappingTagObjects[index].Signal, _mappingTagObjects[index].ServerName));
                    }
                    else
                    {
                        ReportError(Severity.Warning, GlobalMappingTable.MappingTagInfo, _mappingTagObjects[index].Index,
                            string.Format("Signal {0} is unavailable on Server Name {1}. Can't verify signal because server is not running", _mappingTagObjects[index].Signal, _mappingTagObjects[index].ServerName));
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing for a pair without a group. Otherwise it unsubscribes both handlers,
        /// deactivates the group before removing its tags and removes the group from its server.
        /// Group is not reset here; callers either drop the pair or assign a new group.
        /// </summary>
        private void RemoveServerGroup(ServerGroupPair pair)
        {
            if (pair.Group != null)
            {
                pair.Server.OnAlarmMessage -= iServer_OnAlarmMessage;
                pair.Group.OnGroupUpdate -= iServerGroup_OnDataUpdate;
                pair.Group.Active = false; //Deactivate groups - stop updating
                pair.Group.RemoveAllTags();
                pair.Server.RemoveServerGroup(pair.Group);
            }
        }
        #endregion

        #region Update callbacks

        /// <summary>
        /// One throttle covers all groups: an update within 200 ms of the last forwarded one is
        /// dropped. If groups fire at 0, 250 and 300 ms, the updates at 0 and 250 are forwarded and
        /// the one at 300 is not. Each forwarded event passes the whole _globalTags array.
        /// </summary>
        private void iServerGroup_OnDataUpdate(IDataServerGroup group)
        {
            try
            {
                if (group == null || _globalTags == null)
                {
                    return;
                }

                var timeOfDataUpdate = DateTime.Now;

                lock (_lockObject)
                {
                    if ((timeOfDataUpdate - _lastDataUpdate).TotalMilliseconds < 200)
                    {
                        // Don't send on too frequent updates
                        return;
                    }

                    _lastDataUpdate = timeOfDataUpdate;
                }

                // Send all data updates occating within 200ms as one event
                if (OnDataUpdateCallback != null)
                {
                    OnDataUpdateCallback(_globalTags);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from subscribers end up here and are logged as a warning with only
                // their message.
                Internal.LogMessage(Severity.Warning, GlobalServerGroupName, "iServerGroup_OnDataUpdate() - {0}", ex.Message);
            }
        }

        /// <summary>
        /// Forwards server alarms to the log with the alarm's own severity and source.
        /// </summary>
        private void iServer_OnAlarmMessage(DateTime TimeStamp, IDataServer server, string Source, Severity Severity, string Message)
        {
            //Log. Typically internal error messages from metadataservice
            Internal.LogMessage(Severity, Source, Message);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns the file row of the first accepted server with that name, or -1.
        /// </summary>
        private int FindServerIndex(string serverName)
        {
            var serverObject = _serverObjects
                .Where(x => x.Name == serverName)
                .FirstOrDefault();

            if (serverObject != null)
            {
                return serverObject.Index;
            }

            return -1;
        }
        /// <summary>
        /// Exact, case-sensitive name match against the list built by the last CreateTaglist.
        /// </summary>
        private bool InServerExcludeList(string serverName)
        {
            return _serverExludeCheckErrorList
                .Where(x => x == serverName)
                .Any();
        }
        #endregion

        #region Private Methods create, validate global mapping

        /// <summary>
        /// Builds a sample mapping with two servers and four tags covering both update groups and
        /// passes it to Save, which writes the file and reloads the live tag list.
        /// </summary>
        private void CreateXmlFile()
        {
            //code to help user to create xml file
            var globalMapping = new GlobalMapping();

            globalMapping.ServerInfos.Add(new ServerInfo("R1MC", "RW6_10.47.89.218"));
            globalMapping.ServerInfos.Add(new ServerInfo("R1IPS", "IPS_10.47.89.219"));

            // Add all globalTags
            globalMapping.MappingTagInfos.Add(new MappingTagInfo("R1MC_A1Fluid", "IO.Analog.A1Fluid", "R1MC", UpdateGroupSlow));
            globalMapping.MappingTagInfos.Add(new MappingTagInfo("R1IPS_A1AtomIP", "ObjectModel.A1AtomIP.Signal.SetPoint", "R1IPS", UpdateGroupSlow));
            globalMapping.MappingTagInfos.Add(new MappingTagInfo("R1IPS_A1BrushTable", "ObjectModel.A1Brush.Signal.Table", "R1IPS", UpdateGroupSlow));
            globalMapping.MappingTagInfos.Add(new MappingTagInfo("R1IPS_SyncSignal", "ObjectModel.IntDigin5.Signal.Value", "R1IPS", UpdateGroupFast));
            Save(globalMapping);
        }

        /// <summary>
        /// Runs the full row checks into throwaway lists so that only the errors come out, leaving
        /// the live lists and bindings as they are. It does rebuild _serverExludeCheckErrorList,
        /// and tag rows resolve server names through the live _serverObjects.
        /// </summary>
        private void ValidateTaglist(GlobalMapping globalMapping)
        {
            if (globalMapping != null)
            {
                var serverObjects = new List<ServerObject>();
                var mappingTagObjects = new List<MappingTagObject>();

                CreateTaglist(globalMapping, serverObjects, mappingTagObjects);
            }
        }

        /// <summary>
        /// Replaces both lists, sizes _globalTags to the accepted mapping count, then announces the
        /// empty slots and queues the bind pass. _serverObjects is assigned before CreateTaglist
        /// because GetServerName reads that field while tag rows are processed. With no accepted
        /// mappings _globalTags keeps its previous value.
        /// </summary>
        private void ActivateTaglist(GlobalMapping globalMapping)
        {
            if (globalMapping != null)
            {
                _serverObjects = new List<ServerObject>();
                _mappingTagObjects = new List<MappingTagObject>();

                CreateTaglist(globalMapping, _serverObjects, _mappingTagObjects);

                //Create an tag array with the size of globalTags
                if (_mappingTagObjects != null && _mappingTagObjects.Any())
                {
                    _globalTags = new IDataServerTag[_mappingTagObjects.Count];
                }

                FireTagListChanged();

                // Attach to the data servers
                System.Threading.ThreadPool.QueueUserWorkItem(SetActiveGroupPairs);
            }
        }

        /// <summary>
        /// Server rows are processed before tag rows, since tag rows look up the servers accepted
        /// here. Both loops count every file row, accepted or not, so each object's Index is its
        /// file row. Any update group other than Slow is stored as Fast, which is what the
        /// CheckMappingTagInfo message announces.
        /// </summary>
        private void CreateTaglist(GlobalMapping globalMapping, List<ServerObject> serverObjects, List<MappingTagObject> mappingTagObjects)
        {
            if (globalMapping != null)
            {
                _serverExludeCheckErrorList = new List<string>();
                var index = 0;
                foreach (var serverInfo in globalMapping.ServerInfos)
                {
                    if (CheckValidServerInfo(serverObjects, serverInfo, index))
                    {
                        serverObjects.Add(new ServerObject(index, serverInfo.Id, serverInfo.Name));
                    }
                    index++;
                }

                index = 0;
                foreach (var mappingTagInfo in globalMapping.MappingTagInfos)
                {
                    if (CheckMappingTagInfo(serverObjects, mappingTagObjects, mappingTagInfo, index, globalMapping.ServerInfos))
                    {
                        mappingTagObjects.Add(new MappingTagObject(index, mappingTagInfo.Name, mappingTagInfo.Signal, GetServerName(mappingTagInfo.ServerId),
                            mappingTagInfo.UpdateGroup == UpdateGroupSlow ? UpdateGroupSlow : UpdateGroupFast));
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// Returns false only for a missing Id, a repeated Id or a missing name, and those rows are
        /// dropped. A server absent from the plant structure is kept with a warning and added to
        /// the exclude list, and a repeated name is kept with an error.
        /// </summary>
        private bool CheckValidServerInfo(List<ServerObject> serverObjects, ServerInfo serverInfo, int index)
        {
            if (string.IsNullOrWhiteSpace(serverInfo.Id))
            {
                ReportError(Severity.Warning, GlobalMappingTable.ServerInfo, index, "Server Id is missing");
                return false;
            }

            if (serverObjects.Where(x => x.Id == serverInfo.Id).Any())
            {
                ReportError(Severity.Warning, GlobalMappingTable.ServerInfo, index, string.Format("Server Id {0} is already defined", serverInfo.Id));
                return false;
            }

            if (string.IsNullOrWhiteSpace(serverInfo.Name))
            {
                ReportError(Severity.Warning, GlobalMappingTable.ServerInfo, index, string.Format("Server Name {0} is missing for Server Id {1}", serverInfo.Name, serverInfo.Id));
                return false;
            }

            //Verify if mapping server is created in plantstructure
            if (!PluginAPI.RobView.API.PlantStructure.GetAllElements<IDataServer>().Where(s => ((IMachineElement)s).Name == serverInfo.Name).Any())
            {
                ReportError(Severity.Warning, GlobalMappingTable.ServerInfo, index, string.Format("Server Name {0} for Server Id {1} is not defined in plantstructure", serverInfo.Name, serverInfo.Id));
                _serverExludeCheckErrorList.Add(serverInfo.Name);
            }

            if (serverObjects.Where(x => x.Name == serverInfo.Name).Any())
            {
                ReportError(Severity.Error, GlobalMappingTable.ServerInfo, index, string.Format("Server Name {0} for Server Id {1} is already defined", serverInfo.Name, serverInfo.Id));
            }

            return true;
        }

        /// <summary>
        /// Rejects a row with a missing name, an exactly repeated name, a missing signal or server
        /// Id, or an Id not found in the file's ServerInfos. An Id that passes here but matches no
        /// accepted server row gives an empty server name from GetServerName. An unknown
        /// plant-structure server, a signal repeated on the same server and a bad update group are
        /// reported while the row is kept.
        /// </summary>
        private bool CheckMappingTagInfo(List<ServerObject> serverObjects, List<MappingTagObject> mappingTagObjects, MappingTagInfo mappingTagInfo, int index, ServerInfos serverInfos)
        {
            if (string.IsNullOrWhiteSpace(mappingTagInfo.Name))
            {
                ReportError(Severity.Warning, GlobalMappingTable.MappingTagInfo, index, "Tag Name is missing");
                return false;
            }

            if (mappingTagObjects.Where(x => x.Name == mappingTagInfo.Name).Any())
            {
                ReportError(Severity.Warning, GlobalMappingTable.MappingTagInfo, index, string.Format("Tag Name {0} is already defined", mappingTagInfo.Name));
                return false;
            }

            if (string.IsNullOrWhiteSpace(mappingTagInfo.Signal))
            {
                ReportError(Severity.Warning, GlobalMappingTable.MappingTagInfo, index, string.Format("Signal is missing for tag {0}", mappingTagInfo.Name));
                return false;
            }

            if (string.IsNullOrWhiteSpace(mappingTagInfo.ServerId))
            {
                ReportError(Severity.Warning, GlobalMappingTable.MappingTagInfo, index, string.Format("Server Id is missing for tag {0}", mappingTagInfo.Name));
                return false;
            }

            if (!serverInfos.Where(x => x.Id == mappingTagInfo.ServerId).Any())
            {
                ReportError(Severity.Warning, GlobalMappingTable.MappingTagInfo, index, string.Format("Server Id {0} for tag {1} is not defined", mappingTagInfo.ServerId, mappingTagInfo.Name));
                return false;
            }

            //Verify if mapping server is created in plantstructure
            var serverName = GetServerName(mappingTagInfo.ServerId);
            if (!PluginAPI.RobView.API.PlantStructure.GetAllElements<IDataServer>().Where(s => ((IMachineElement)s).Name == serverName).Any())
            {
                ReportError(Severity.Warning, GlobalMappingTable.MappingTagInfo, index, string.Format("Server Id {0} for tag {1} is not defined in plantstructure. Can't verify signal",
                    mappingTagInfo.ServerId, mappingTagInfo.Name));
            }

            if (mappingTagObjects.Where(x => x.Signal == mappingTagInfo.Signal && x.ServerName == serverName).Any())
            {
                ReportError(Severity.Error, GlobalMappingTable.MappingTagInfo, index, string.Format("Signal {0} on Server Id {1} for tag {2} is already defined", mappingTagInfo.Signal,
                    mappingTagInfo.ServerId, mappingTagInfo.Name));
            }

            if (string.IsNullOrWhiteSpace(mappingTagInfo.UpdateGroup) || (mappingTagInfo.UpdateGroup != UpdateGroupFast && mappingTagInfo.UpdateGroup != UpdateGroupSlow))
            {
                ReportError(Severity.Error, GlobalMappingTable.MappingTagInfo, index, string.Format("Update Group is missing or illegal for tag {0}. Set to Fast", mappingTagInfo.Name));
            }

            return true;
        }

        /// <summary>
        /// The log text names the table and row, e.g. "Tag Name is missing. Global mapping in table
        /// MappingTagInfo on index 3"; the event gets the parts separately.
        /// </summary>
        private void ReportError(Severity severity, GlobalMappingTable table, int index, string description)
        {
            //Log
            Internal.LogMessage(severity, GlobalServerGroupName, string.Format("{0}. Global mapping in table {1} on index {2}", description, table, index));

            //Fire event to configuration tool
            if (OnGlobalMappingErrorCallback != null)
            {
                OnGlobalMappingErrorCallback(severity, table, index, description);
            }
        }

        /// <summary>
        /// Re-reads the file and reports its row errors without rebinding, then schedules the
        /// runtime check 1 s later since _startup is now false.
        /// </summary>
        internal void ValidateGlobalMapping()
        {
            _startup = false;

            var globalMappingData = Load();
            ValidateTaglist(globalMappingData);

            StartErrorReportTimer();
        }

        /// <summary>
        /// Says which file table a reported row index refers to.
        /// </summary>
        internal enum GlobalMappingTable
        {
            ServerInfo,
            MappingTagInfo,
            None
        }
        #endregion

        #region Helper function
        /// <summary>
        /// Reads the live _serverObjects rather than a list passed in, and returns an empty string
        /// for an Id with no accepted server.
        /// </summary>
        private string GetServerName(string serverId)
        {
            var serverObject = _serverObjects
                .Where(x => x.Id == serverId)
                .FirstOrDefault();

            if (serverObject != null)
            {
                return serverObject.Name;
            }

            return string.Empty;
        }

        #endregion

        #region Save/Load Configuration

        /// <summary>
        /// The file lives under DataPath, then the plant structure's Path, then this folder.
        /// </summary>
        private const string MappingFileName = "GlobalMapping.xml"; //File name of the configuration file. Should not be modified
        private const string MappingPath = "Cell"; //Sub folder. SHould not be modified
        /// <summary>
        /// Only these two update-group values are valid; both go into the pair key and the group
        /// name.
        /// </summary>
        internal const string UpdateGroupSlow = "Slow";
        internal const string UpdateGroupFast = "Fast";
        private const string GlobalServerGroupName = "GlobalServerGroup";

        #region Private Methods
        /// <summary>
        /// Create a valid filename with full path to the xml file
        /// </summary>
        /// <returns></returns>
        private string GetFileName()
        {
            //Create pathname
            string path = System.IO.Path.Combine(PluginAPI.RobView.API.DataPath, PluginAPI.RobView.API.PlantStructure.Path, MappingPath);

            //Make sure that folder exist - create it if not
            if (!System.IO.Directory.Exists(path))
            {
                // Creating the folder here lets Save write a first file; Load creates it too as a
                // side effect.
                System.IO.Directory.CreateDirectory(path);
            }

            //return full path to xml file
            return Path.Combine(path, MappingFileName);
        }
        #endregion

        #region Global Mapping internal methods (for config gui etc)

        /// <summary>
        /// Load Global Mapping from xml file
        /// </summary>
        /// <returns></returns>
        public GlobalMapping Load()
        {
            GlobalMapping globalMapping = null; //return null if any exception or if xml file is missing
            try
            {
                string fileName = GetFileName();
                // A missing file is not an error: null comes back and ActivateTaglist then binds
                // nothing.
                if (File.Exists(fileName))
                {
                    globalMapping = new GenericXmlSerializer<GlobalMapping>().Load(fileName);
                }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
            return globalMapping;
        }

        /// <summary>
        /// Save Global Mapping to xml file
        /// </summary>
        /// <param name="globalMapping"></param>
        public void Save(GlobalMapping globalMapping)
        {
            // The reload runs only after a successful write; if writing throws, the exception is
            // logged and the live list stays as it was.
            try
            {
                string fileName = GetFileName();
                GenericXmlSerializer<GlobalMapping> globalMappingSerializer = new GenericXmlSerializer<GlobalMapping>();
                globalMappingSerializer.Save(fileName, globalMapping);
                ReloadTaglist(globalMapping);
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Reload changes in taglist
        /// </summary>
        /// <param name="globalMapping"></param>
        private void ReloadTaglist(GlobalMapping globalMapping)
        {
            // After a reload the error-report delay is 1 s. Bindings are torn down before the new
            // mapping is activated, so Tags returns null in between.
            _startup = false;

            RemoveTaglist();
            ActivateTaglist(globalMapping);

            // The operator warning is shown only when something listens for tag list changes;
            // _firstUpdate is true for the first such warning only.
            if (OnTagListChangeCallback != null)
            {
                Operator.LogWarningMessage(_firstUpdate, Translation.GetString("tabControl1.tabGlobal", "Global mapping"), Translation.GetString("GlobalMappingUpdated",
                    "Global Mapping is updated. Reload User Screen to ensure correct values from Global Server Group"));
                _firstUpdate = false;
            }
        }

        /// <summary>
        /// Groups are removed and the list and array cleared under one lock, so Tags waits for the
        /// teardown and then returns null. Both timers are disposed; a later StartCallBackTimer or
        /// StartErrorReportTimer call creates new ones.
        /// </summary>
        private void RemoveTaglist()
        {
            lock (_serverGroupPairs)
            {
                foreach (var serverGroupPair in _serverGroupPairs)
                {
                    RemoveServerGroup(serverGroupPair);
                }

                _serverGroupPairs.Clear();
                _globalTags = null;
            }

            if (_setActiveGroupPairsTimer != null)
            {
                _setActiveGroupPairsTimer.Dispose();
                _setActiveGroupPairsTimer = null;
            }

            if (_checkErrorReportTimer != null)
            {
                _checkErrorReportTimer.Dispose();
                _checkErrorReportTimer = null;
            }
        }

        /// <summary>
        /// Dispose the taglist. 
        /// This will happens when plantstructure is changed or RobView is closed
        /// </summary>
        public void Dispose()
        {
            // _disposed is set first so a bind pass still running stops before adding pairs or
            // groups. Reusing plantStructure_ElementRemoved detaches every machine's handlers, and
            // _instance is cleared only if it still refers to this object, so a newer instance is
            // not dropped.
            _disposed = true;
            PluginAPI.RobView.API.PlantStructure.ElementCreated -= plantStructure_ElementCreated;
            PluginAPI.RobView.API.PlantStructure.ElementRemoved -= plantStructure_ElementRemoved;
            foreach (var machine in PluginAPI.RobView.API.PlantStructure.GetAllElements<IMachine>())
            {
                plantStructure_ElementRemoved(machine);
            }
            lock (_lockInstance)
            {
                if (_instance == this)
                {
                    _instance = null;
                }
            }
            RemoveTaglist();
        }

        #endregion
        #endregion
    }
}
