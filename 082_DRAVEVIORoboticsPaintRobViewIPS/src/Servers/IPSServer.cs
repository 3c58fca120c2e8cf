/*
 * Exposes an IPS/IC connection as a RobView data server whose groups poll their tags on a timer.
 * IPSServer owns the IPS connection and creates groups. It browses tags as
 * ObjectModel.<device>.Signal or .Param.<name> paths and resolves those paths to signals through a
 * cache shared by all its groups. Each IPSGroup runs a one-shot timer. While the group is active
 * and the IPS is connected, a pass either refreshes its tags or retries unresolved IPS tags, then
 * raises a group update and re-arms the timer. IPSTag resolves its signal at construction or from
 * its own retry timer and caches the latest value the signal pushes; SystemTag is the base for the
 * group's fixed tags, whose values are held locally unless a subclass overrides RefreshTag.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RV = DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.Logging;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS.Servers
{
    /// <summary>
    /// Groups tags under one update timer. TagList hands out a copy made under a lock on _taglist,
    /// the same lock held when tags are added, removed or cleared.
    /// </summary>
    internal sealed class IPSGroup : DataServerGroupBase
    {
        #region Variables

        private List<IDataServerTag> _taglist = new List<IDataServerTag>();
        private bool _active = false;
        /// <summary>
        /// Duration in milliseconds of the most recent WorkerThread pass, recorded even when the
        /// group was inactive and did no work.
        /// </summary>
        internal long _lastGroupRefreshTime = 0;

        private Timer _updateTimer;
        /// <summary>
        /// Starts true and is set false only by AddTag, when a tag reports Disconnected;
        /// WorkerThread sets it true again only after a pass in which no IPS tag fails to resolve.
        /// </summary>
        private bool _tagsConnected = true;


        private readonly string _name;

        internal readonly IPSServer _server;

        /// <summary>
        /// Checked by WorkerThread before and after a pass, so a pass finishing after Dispose does
        /// not try to re-arm the disposed timer; the catch there covers the remaining race.
        /// </summary>
        private bool disposed = false;
        #endregion

        public IPSGroup(IPSServer server, string name)
        {
            _name = name;
            _server = server;
            // The first pass runs one clamped interval after construction and the timer has no
            // period; each pass re-arms it, so passes are chained one after another rather than
            // driven by a fixed period.
            this._updateTimer = new Timer(new TimerCallback(this.WorkerThread), null, GetUpdateRate(), -1);
        }

        #region DataServerGroupBase implementation
        public override string Name
        {
            get { return _name; }
        }

        public override PluginAPI.Servers.IDataServerTag[] TagList
        {
            get
            {
                lock (this._taglist)
                {
                    return this._taglist.ToArray();
                }
            }
        }

        public override uint UpdateRate
        {
            get
            {
                return _updaterate;
            }
            set
            {
                _updaterate = value;
                // Due time 0 runs a pass at once with the new rate; that pass then re-arms the
                // timer as a one-shot, replacing the period given here.
                _updateTimer.Change(0, GetUpdateRate());
            }
        }

        public override bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;

                // When activated, the next pass is scheduled one interval out; when deactivated, a
                // due time of -1 stops the timer, so no pass runs until Active or UpdateRate is
                // set again.
                if (_active)
                    _updateTimer.Change(GetUpdateRate(), -1);
                else
                    _updateTimer.Change(-1, GetUpdateRate());
            }
        }

        /// <summary>
        /// Clamps the interval to at least 20 ms, e.g. a stored rate of 5 gives 20 and 250 stays
        /// 250, so a zero rate cannot make the timer fire back to back.
        /// </summary>
        private uint GetUpdateRate()
        {
            if (_updaterate < 20)
            {
                return 20;
            }
            else
            {
                return _updaterate;
            }
        }

        /// <summary>
        /// Timer callback for one poll pass. Work is done only when the group is active and the IPS
        /// reports connected; the elapsed time is recorded and the timer re-armed either way unless
        /// the group has been disposed.
        /// </summary>
        private void WorkerThread(object obj)
        {
            Stopwatch watch = new Stopwatch();

            if (!disposed)
            {
                watch.Reset();
                watch.Start();

                if (this._active)
                {
                    if (_server._ips.Connected)
                    {
                        if (_tagsConnected)
                        {
                            #region Tags already Initialized
                            // Normal path: each IPS tag copies its signal's current value and
                            // raises DataChanged, and system tags just raise DataChanged. An
                            // exception from one tag ends the loop for the remaining tags in this
                            // pass; it is logged and the group update below still fires.
                            try
                            {
                                foreach (IDataServerTag datatag in this._taglist)
                                {
                                    IPSTag tag = datatag as IPSTag;
                                    if (tag != null)
                                    {
                                        tag.RefreshTag();                                    
                                    }
                                    else if (datatag is SystemTag)
                                    {
                                        ((SystemTag)datatag).FireDataChanged();
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                Logger.Internal.LogException(e);
                            }
                            #endregion
                        }
                        else
                        {
                            #region Tags Should be Initialized
                            // Recovery path after a tag was added Disconnected: each IPS tag
                            // retries its signal lookup, and a single failure keeps the flag false
                            // so the next pass retries again. For example, with three IPS tags of
                            // which one is still unresolved, two refresh now and the third waits
                            // for the next pass. System tags are not refreshed on this path.
                            bool tagsConnected = true;
                            try
                            {

                                foreach (IDataServerTag datatag in this._taglist)
                                {
                                    IPSTag tag = datatag as IPSTag;
                                    if (tag != null)
                                    {
                                        if (!tag.Initialize())
                                        {
                                            tagsConnected = false;
                                        }
                                        else
                                        {
                                            tag.RefreshTag();                                        
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                Logger.Internal.LogException(e);
                            }
                            _tagsConnected = tagsConnected;
                            #endregion
                        }

                        // Raised after either path, so group listeners get one update per active
                        // pass while the IPS is connected.
                        FireOnGroupDataUpdate();
                    }
                }

                watch.Stop();
                _lastGroupRefreshTime = watch.ElapsedMilliseconds;

                if (!disposed)
                {
                    try
                    {
                        // One-shot re-arm; ObjectDisposedException is swallowed because Dispose
                        // can dispose the timer between the check above and this call.
                        _updateTimer.Change(GetUpdateRate(), -1);
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            }

        }

        /// <summary>
        /// Maps the four reserved names to system tags bound to this group and hands every other
        /// name to the server as an IPS tag. Each call builds a new tag object, so adding the same
        /// name twice gives two independent tags.
        /// </summary>
        internal IDataServerTag FindOrCreateTag(string name)
        {
            IDataServerTag tag = null;

            switch (name)
            {
                case "RefreshRate":
                    tag = new RefreshRateTag(this);
                    break;
                case "Version":
                    tag = new VersionTag(this);
                    break;
                case "Command":
                    tag = new CommandTag(this);
                    break;
                case "CommandResult":
                    tag = new CommandResultTag(this);
                    break;
                default:
                    tag = _server.CreateTag(name);
                    break;
            }

            return tag;
        }

        public override PluginAPI.Servers.IDataServerTag AddTag(string TagName)
        {
            // Null and empty names are both rejected with ArgumentNullException.
            if (string.IsNullOrEmpty(TagName))
            {
                throw new ArgumentNullException("TagName");
            }

            IDataServerTag tag = FindOrCreateTag(TagName);
            if (tag != null)
            {
                // Only a true flag is re-evaluated, so one Disconnected tag switches the group to
                // the recovery path in WorkerThread until a pass resolves every IPS tag.
                if (_tagsConnected)
                {
                    _tagsConnected = tag.Quality != TagQuality.Disconnected; // As IPS Tags can "find" the tag later, don't change to false, just because the tag can't be located.
                }
                lock (this._taglist)
                {
                    this._taglist.Add(tag);
                }
            }


            return tag;
        }

        public override string ToString()
        {
            return this.Name;
        }
        #endregion
        #region IDataServerGroup Members

        public override bool RemoveAllTags()
        {
            lock (this._taglist)
            {
                // The cast expects each listed tag to derive from ServerTagBase, as the system
                // tags and IPS tags this group creates do. The method returns true in every case.
                foreach (ServerTagBase tag in this._taglist)
                {
                    tag.Dispose();
                }
                this._taglist.Clear();
            }
            return true;
        }

        public override bool RemoveTag(PluginAPI.Servers.IDataServerTag Tag)
        {
            lock (this._taglist)
            {
                // The tag is disposed even when it was not in this group's list; the return value
                // only reports whether it was removed.
                bool removed = _taglist.Remove((ServerTagBase)Tag);
                ((ServerTagBase)Tag).Dispose();
                return removed;
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // The timer is disposed before the tags, so no new pass is scheduled against tags
                // being torn down.
                if (_updateTimer != null)
                {
                    _updateTimer.Dispose();
                }

                if (_taglist != null)
                {
                    lock (this._taglist)
                    {
                        foreach (IDataServerTag tag in _taglist)
                        {
                            tag.Dispose();
                        }
                        _taglist.Clear();
                    }
                }
            }

            // Set even when disposing is false, so a later Dispose call returns at once.
            disposed = true;
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Data server for one IPS/IC connection. Groups are kept in _groups under their own lock, and
    /// resolved signals are shared by all groups through the _signals cache.
    /// </summary>
    internal sealed class IPSServer : DataServerBase
    {
        internal IPS _ips;
        private bool _disposed = false;
        internal readonly List<IPSGroup> _groups = new List<IPSGroup>();

        public IPSServer(IPS ips) : base("IPS/IC", ips.Name, ips.IPAddress, "N/A", "N/A")
        {
            _ips = ips;
            // Every connection change becomes a server state event; Dispose removes the handler
            // with a new delegate of the same target and method, which delegate equality matches.
            ips.ConnectionChanged += new ConnectionChangedEventHandler(ips_ConnectionChanged);
        }

        #region public class members

        internal Version IPSVersion
        {
            get
            {
                return _ips.Version;
            }
        }
        #endregion

        #region IDataServer members

        public override RV.Servers.ServerState DataAccessStatus
        {
            get
            {
                // Both statuses follow only the IPS connection flag; there is no separate alarm
                // state.
                return _ips.Connected ? ServerState.Connected : ServerState.Disconnected;
            }
        }

        public override RV.Servers.ServerState AlarmStatus
        {
            get
            {
                return DataAccessStatus;
            }
        }

        private void FireAlarm(RV.Severity severity, string message)
        {
            FireOnAlarmMessage(DateTime.Now, Name, severity, message);
        }
        #endregion

        #region EventHandler
        private void ips_ConnectionChanged(IIPS ips, bool connected)
        {
            FireOnServerStateChanged(DataAccessStatus);
        }

        #endregion

        /// <summary>
        ///   Add a server group
        /// </summary>
        /// <param name = "groupName"></param>
        /// <returns>PluginAPI.Servers.IDataServerGroup</returns>
        public override RV.Servers.IDataServerGroup AddServerGroup(string groupName)
        {
            // Null and empty names throw; the duplicate check below does not.
            if (string.IsNullOrEmpty(groupName))
            {
                throw new ArgumentNullException("GroupName");
            }

            lock (_groups)
            {
                foreach (IPSGroup g in _groups)
                {
                    // A case-insensitive match, e.g. "Paint" against "PAINT", only logs a warning;
                    // the new group is still created and added, so group names are not unique.
                    if (string.Compare(g.Name, groupName, true) == 0)
                    {
                        Log.Msg(Log.Severity.Warning, this.Name, "Duplicated group name : {0}", groupName);
                        break;
                    }
                }
            }

            IPSGroup group = new IPSGroup(this, groupName);
            lock (this._groups)
            {
                this._groups.Add(group);
            }
            return group;
        }

        public override void BrowseTags(TagFound OnTagFound, TagSearchComplete OnTagSearchComplete)
        {
            List<TagMetadata> tagList;
            // Starts as NOT_CONNECTED and stays so only on the cached path below.
            var result = SearchResult.NOT_CONNECTED;
            if (_ips.Connected)
            {
                tagList = CreateTagList(this, OnTagFound);
                // Checked again after the list is built, so a connection lost while building
                // reports Failure rather than Success.
                result = _ips.Connected ? SearchResult.Success : SearchResult.Failure;
            }
            else
            {
                // Offline, the browse replays the tag metadata held in the IPS cache and reports
                // each entry through OnTagFound.
                tagList = _ips.Cache.DataAccessTags.ToList();
                if (OnTagFound != null)
                {
                    foreach (var tagMetadata in tagList)
                    {
                        OnTagFound(this, tagMetadata);
                    }
                }
            }

            if (OnTagSearchComplete != null)
            {
                // The complete list is reported once at the end, after every per-tag callback.
                OnTagSearchComplete(this, tagList.ToArray(), result);
            }
        }

        public override int GetNumberOfGroups(bool onlyActive)
        {
            lock (_groups)
            {
                if (!onlyActive)
                {
                    return _groups.Count;
                }
                else
                {
                    int count = 0;
                    foreach (IPSGroup g in this._groups)
                    {
                        if (g.Active)
                        {
                            count++;
                        }
                    }
                    return count;
                }
            }
        }

        /// <summary>
        /// Counts the tags of all groups or of active ones only; each TagList call copies a group's
        /// list under that group's lock, nested inside the _groups lock.
        /// </summary>
        public override int GetNumberOfTags(bool onlyActive)
        {
            int count = 0;
            lock (_groups)
            {
                foreach (IPSGroup g in this._groups)
                {
                    if (!onlyActive || g.Active)
                    {
                        count += g.TagList.Length;
                    }
                }
            }

            return count;
        }

        public override void RemoveServerGroup(RV.Servers.IDataServerGroup group)
        {
            if (group != null)
            {
                ((IPSGroup)group).Dispose();
                // The group is disposed before it leaves the list, which stops its timer and
                // disposes its tags; an object that is not an IPSGroup causes an
                // InvalidCastException.
                lock (_groups)
                {
                    _groups.Remove((IPSGroup)group);
                }
            }
        }

        public override void Dispose(bool disposing)
        {
            if (this._disposed)
                return;

            if (disposing)
            {
                // Detached first, so connection changes no longer raise state events for a server
                // being disposed.
                _ips.ConnectionChanged -= new ConnectionChangedEventHandler(ips_ConnectionChanged);

                lock (_groups)
                {
                    // Each group stops its timer and disposes its tags; the groups themselves stay
                    // in the list.
                    foreach (IPSGroup group in _groups)
                    {
                        group.Dispose();
                    }
                }
            }
            _disposed = true;
        }

        private static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.TagType GetSignalType(string unitType)
        {
            // Every unit type string maps to Unknown.
            return TagType.Unknown;
        }

        /// <summary>
        /// Maps a runtime type to a tag type: bool to Boolean, float to Double, long to UInt,
        /// anything else to Unknown.
        /// </summary>
        private static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.TagType GetSignalType(Type type)
        {
            if (type == typeof(bool))
                return TagType.Boolean;
            if (type == typeof(float))
                return TagType.Double;
            if (type == typeof(long))
                return TagType.UInt;

            return TagType.Unknown;
        }

        /// <summary>
        /// Builds the live browse list: the four system tag names first, then one path per device
        /// signal and parameter. For a device "Pump" with signal "Flow" the path is
        /// "ObjectModel.Pump.Signal.Flow", the format FindIPSSignal parses back.
        /// </summary>
        private List<TagMetadata> CreateTagList(IPSServer server, TagFound OnTagFound)
        {
            var result = new List<TagMetadata>();
            AddToTagList(server, "RefreshRate", result, TagType.Double, OnTagFound);
            AddToTagList(server, "Version", result, TagType.String, OnTagFound);
            AddToTagList(server, "Command", result, TagType.String, OnTagFound);
            AddToTagList(server, "CommandResult", result, TagType.String, OnTagFound);

            // ToArray takes a snapshot, so the loop walks a fixed set of devices.
            var devices = server._ips.Devices.ToArray();

            foreach (Device device in devices)
            {
                var deviceNamePreffix = "ObjectModel." + device.Name;
                foreach (IPSSignal signal in device.Signals)
                {
                    AddToTagList(server, deviceNamePreffix + ".Signal." + signal.Name, result,
                                 GetSignalType(signal.UnitType), OnTagFound);
                }
                foreach (Parameter parameter in device.Parameters)
                {
                    AddToTagList(server, deviceNamePreffix + ".Param." + parameter.Name, result,
                                 GetSignalType(parameter.UnitType), OnTagFound);
                }
            }
            return result;
        }

        private void AddToTagList(IPSServer server, string tag_path, List<TagMetadata> result, TagType type,
                                  TagFound OnTagFound)
        {
            // The list and the callback get separate TagMetadata instances with the same path and
            // type.
            result.Add(new TagMetadata(tag_path, type));
            if (OnTagFound != null)
            {
                OnTagFound(server, new TagMetadata(tag_path, type));
            }
        }

        /// <summary>
        /// Resolves a tag path to a signal or parameter, checking _signals first. Only successful
        /// lookups are cached, so an unresolved name is parsed and searched again on each call; the
        /// lock is not held during the device search.
        /// </summary>
        internal IPSSignal FindIPSSignal(string tagName)
        {
            lock (_signals)
            {
                if (_signals.ContainsKey(tagName))
                {
                    return _signals[tagName];
                }
            }
            IPSSignal signal = null;
            var paths = tagName.Split('.');
            // Needs at least four dot-separated parts starting with "ObjectModel" and a third part
            // of "Param" or "Signal"; anything else yields null.
            if (paths.Length >= 4 && paths[0] == "ObjectModel")
            {
                bool param = paths[2] == "Param";
                bool isSignal = paths[2] == "Signal";
                
                if (param || isSignal)
                {
                    try
                    {
                        var deviceName = paths[1];
                        var signalName = paths[3];
                        // Parts after the fourth are rejoined, so
                        // "ObjectModel.Pump.Param.Flow.Max" looks up parameter "Flow.Max" on
                        // device "Pump".
                        if (paths.Length > 4)
                        {
                            for (int i = 4; i < paths.Length; i++)
                            {
                                signalName = signalName + "." + paths[i];
                            }
                        }
                        // A missing device, or a found object that is not a Device, returns null
                        // without caching; a lookup that throws is logged and also yields null.
                        var device = _ips.FindDeviceByName(deviceName) as Device;
                        if (device == null)
                        {
                            return null;
                        }
                        if (isSignal)
                        {
                            signal = device.FindSignalByName(signalName) as IPSSignal;
                        }
                        else
                        {
                            // A parameter is used only if it is also an IPSSignal; otherwise the
                            // as-cast gives null.
                            signal = device.FindParameterByName(signalName) as IPSSignal;
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Internal.LogException(e);
                    }
                }
            }

            // Two threads can resolve the same name between the two locks; the later one
            // overwrites the cached entry.
            lock (_signals)
            {
                if (signal != null)
                {
                    _signals[tagName] = signal;
                }
            }

            return signal;
        }
        /// <summary>
        /// Resolved tag paths mapped to their signals; the dictionary is also the lock object for
        /// its own reads and writes.
        /// </summary>
        private Dictionary<string, IPSSignal> _signals = new Dictionary<string, IPSSignal>();

        internal IPSTag CreateTag(string tagName)
        {
            return new IPSTag(this, tagName);
        }
    }

    /// <summary>
    /// Tag bound to one IPS signal by path. The signal may not exist yet, so the tag retries from
    /// its own timer until it resolves and then receives value changes by event.
    /// </summary>
    internal class IPSTag : ServerTagBase
    {
        private IPSSignal _signal = null;
        private IPSServer _server;
        private System.Threading.Timer _timer = null;
        private bool _connectToBulkChange = false;
        int _setupSignalTries = 0;

        public IPSTag(IPSServer server, string name) : base(name)
        {
            _server = server;
            // Runs synchronously; if the lookup fails it starts the retry timer, so the
            // constructed tag can still be unresolved.
            SetupSignal(null);
        }

        #region IDataServerTag Members

        public override PluginAPI.Servers.TagQuality Quality
        {
            get
            {
                // Disconnected means the signal is unresolved; Bad means it is resolved but the
                // IPS is offline.
                if (_signal == null)
                {
                    return TagQuality.Disconnected;
                }
                if (_server._ips.Connected)
                {
                    return TagQuality.Good;
                }
                else
                {
                    return TagQuality.Bad;
                }
            }
        }

        public override string Unit
        {
            get
            {
                if (_signal != null)
                {
                    return _signal.Unit;
                }
                else
                {
                    return null;
                }
            }
        }

        public override object Value
        {
            get
            {
                return _value;
            }
            // The write goes to the signal; _value is not changed here but later, by the signal's
            // ValueChanged event or a group refresh, so the logged old value is the last cached
            // one. With no signal the write is dropped and a warning is logged.
            set
            {
                if (_signal != null)
                {
                    var oldValue = _value;
                    _signal.Value = value;
                    Logger.Change.LogDataChange(_server.Name + "@" + _server.ParentMachine.Name,
                                                Name, "Value was set by RobView", oldValue, value);
                }
                else
                {
                    Logger.Internal.LogWarningMessage("IPSTag", "Could not set Value as signal is null");
                }
            }
        }

        public override void SetValueNoChangeLogEntry(object value)
        {
            // Writes straight to the signal with no change log entry; it expects the signal to be
            // resolved.
            _signal.Value = value;
        }

        public override DateTime? TimeStamp
        {
            get
            {
                // Reading _signal once into a local keeps the check and the read on the same
                // object if Dispose clears the field meanwhile.
                var signal = _signal;
                return signal != null ? signal.Timestamp : (DateTime?)null;
            }
        }

        public override TimeSpan? Age
        {
            get
            {
                var signal = _signal;
                return signal != null ? signal.Age : (TimeSpan?)null;
            }
        }
        #endregion

        /// <summary>
        /// Returns whether a signal is resolved. It does not subscribe to events; SetupSignal does
        /// that on its next timer tick, when the lookup hits the server cache.
        /// </summary>
        public bool Initialize()
        {
            if (_signal == null)
            {
                _signal = _server.FindIPSSignal(this.Name);
            }

            return _signal != null;
        }

        /// <summary>
        /// Pulls the signal's current value, or null if unresolved, and raises DataChanged whether
        /// or not the value differs.
        /// </summary>
        internal void RefreshTag()
        {
            _value = _signal != null ? _signal.Value : null;
            FireDataChanged();
        }

        /// <summary>
        /// Reads the _signal field rather than the event argument.
        /// </summary>
        void _signal_ValueChanged(IIPSSignal signal)
        {
            _value = _signal != null ? _signal.Value : null;
            this.FireDataChanged();
        }

        void _signal_ValueBulkChanged(IIPSSignal signal, IList<RV.Servers.DataChange> changes)
        {
            this.FireDataBulkChanged(changes);
        }

        /// <summary>
        /// If the signal is not resolved yet, only the request is recorded under lock(this);
        /// SetupSignal reads the same flag under the same lock and subscribes once the signal is
        /// found.
        /// </summary>
        public override void SubscribeBulk()
        {
            lock(this)
            { 
                if( _signal == null )
                { 
                    _connectToBulkChange = true;
                    return; 
                }
            }
            _signal.ValueBulkChanged += new SignalBulkChangedDelegate(this._signal_ValueBulkChanged);
        }

        /// <summary>
        /// Mirror of SubscribeBulk: an unresolved tag just drops the pending request, and a
        /// resolved one detaches the bulk handler.
        /// </summary>
        public override void UnSubscribeBulk()
        {
            lock (this)
            { 
                if( _signal == null)
                { 
                    _connectToBulkChange = false;
                    return; 
                }
            }
            _signal.ValueBulkChanged -= new SignalBulkChangedDelegate(this._signal_ValueBulkChanged);
        }

        public override string ToString()
        {
            if (_value == null) return null;
            return _value.ToString();
        }

        #region IDisposable memebers
        private bool disposed = false;

        /// <summary>
        /// Stops the retry timer and detaches the ValueChanged handler before dropping the signal,
        /// so ValueChanged events no longer reach this tag.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                DisposeTimer();
                if (_signal != null)
                {
                    _signal.ValueChanged -= new SignalChangedDelegate(_signal_ValueChanged);
                    _signal = null;
                }
                disposed = true;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// First lookup and retry callback. While unresolved it re-arms its one-shot timer for 500
        /// ms when the server is connected or 10000 ms when not. A warning is logged every 120
        /// tries while connected or every 30 while not, roughly once a minute or once every five
        /// minutes; e.g. the 120th connected try gives 120 % 120 == 0.
        /// </summary>
        private void SetupSignal(object state)
        {
            // A tick that fires after Dispose only releases the timer.
            if (disposed)
            {
                DisposeTimer();
                return;
            }

            _signal = _server.FindIPSSignal(Name);
            if (_signal == null)
            {
                if (_timer == null)
                {
                    _timer = new System.Threading.Timer(SetupSignal, null, _server.DataAccessStatus != ServerState.Connected ? 10000 : 500, -1);
                }
                else
                {
                    _timer.Change(_server.DataAccessStatus != ServerState.Connected ? 10000 : 500, -1);
                }
                _setupSignalTries++;
                if ((_setupSignalTries % (_server.DataAccessStatus != ServerState.Connected ? 30 : 120)) == 0)
                {
                    Logger.Internal.LogWarningMessage(_server.Name, "Still trying after {0} attempts to setup signal {1}", _setupSignalTries, Name);
                }
            }
            else
            {
                // On success the timer is released before subscribing; the bulk handler is added
                // here only if SubscribeBulk asked for it while the signal was missing.
                DisposeTimer();
                _signal.ValueChanged += new SignalChangedDelegate(_signal_ValueChanged);
                lock(this)
                { 
                    if (_connectToBulkChange)
                    {
                        _signal.ValueBulkChanged += new SignalBulkChangedDelegate(_signal_ValueBulkChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Nulling the field lets SetupSignal create a fresh timer if it is needed again.
        /// </summary>
        private void DisposeTimer()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }
        #endregion
    }

    /// <summary>
    /// Base for the group's fixed tags. Quality is always Good and the unit is empty; values are
    /// held in the tag unless a subclass overrides RefreshTag or SetValue.
    /// </summary>
    public abstract class SystemTag : ServerTagBase
    {
        internal IPSGroup _group;

        internal SystemTag(IPSGroup group, string name) : base(name)
        {
            _group = group;
        }

        #region IDataServerTag Members

        public override PluginAPI.Servers.TagQuality Quality
        {
            get
            {
                return TagQuality.Good;
            }
        }

        public override string Unit
        {
            get { return ""; }
        }

        public override object Value
        {
            get
            {
                // Each read calls RefreshTag and stores its result, so subclasses can compute the
                // value on demand; the base version returns the stored value.
                return _value = this.RefreshTag();
            }
            set
            {
                SetValue(value);
            }
        }

        /// <summary>
        /// Stores the value and logs the change with a source built from the server address and
        /// machine name; a failure while logging is caught, so the value is still set.
        /// </summary>
        public virtual void SetValue(object value)
        {
            var oldValue = _value;
            _value = value;

            try
            {
                Logger.Change.LogDataChange("IPS_" + _group._server.IPAddress + "@" + _group._server.ParentMachine.Name,
                                            Name, "Value was set by RobView", oldValue, value);
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }
        #endregion

        /// <summary>
        /// Sets the value without create a change entry in the log.
        /// </summary>
        /// <param name="value">The value.</param>
        public override void SetValueNoChangeLogEntry(object value)
        {
            _value = value;
        }

        public virtual object RefreshTag()
        {
            return _value;
        }

        public override string ToString()
        {
            // Reads Value twice, so RefreshTag runs twice per call.
            if (this.Value == null) return null;
            return this.Value.ToString();
        }

    }

}
