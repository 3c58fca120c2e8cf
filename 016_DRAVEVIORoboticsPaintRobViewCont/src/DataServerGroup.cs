/*
 * Binds a set of signals, given as "tag@server" strings in a GroupDescriptor, to data-server
 * groups so that updates arrive only for the servers those signals name, and turns the groups off
 * while the hosting view is hidden unless AlwaysActive is set. Setting GroupDescriptor sizes the
 * tag array and queues SetActiveGroupPairs on the thread pool. That method looks up each named
 * server in the plant structure, retries every 500 ms while any server is missing, and calls
 * AddServerGroup, which creates one group per server under one randomized group name and fills the
 * tag array at the descriptor's positions. Group callbacks raise OnDataUpdate with that array and
 * then drain the GUI queue. _serverGroupPairs is also the lock for the pair list, for reads of the
 * tag array and for the retry timer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using System.Threading;
using Internal = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.DataServerGroup
{
    /// <summary>
    /// This is a UI element that implements a method for sorting out which DataServers to update
    /// (at the moment of changing time) so that it updates only the views of the RWS-servers that are displayed.
    /// </summary>
    [System.Drawing.ToolboxBitmap(typeof(DataServerGroup), "data_refresh.png")]
    [ControlInfo("DRAVEVIO DataServerGroup", "Data Binding", "DRAVEVIO AS, Robotics")]
    public partial class DataServerGroup : ComponentBase, IDataSource
    {
        /// <summary>
        /// Shared by all instances and used only to append a number from 0 to 99999 to the group
        /// name, so same-named components are likely to get different group names.
        /// </summary>
        private static Random _rnd = new Random();

        /// <summary>
        /// Holds one entry per distinct server name found in the active tags, and is also the lock
        /// object for this class.
        /// </summary>
        private List<ServerGroupPair> _serverGroupPairs = new List<ServerGroupPair>();
        /// <summary>
        /// Index i holds the tag created for GroupDescriptor.ActiveTags[i]; an entry stays null
        /// until the group for that tag's server has been set up.
        /// </summary>
        private IDataServerTag[] _activeTags;
        private GroupDescriptor _groupDescriptor;

        /// <summary>
        /// Holds "(null)" before a descriptor is set, then the component Name, then the tag array
        /// once updates start arriving.
        /// </summary>
        private System.Object _value;

        /// <summary>
        /// One-shot retry timer for SetActiveGroupPairs; at most one is pending, because each pass
        /// disposes the previous timer first.
        /// </summary>
        private Timer _timer;
        private Boolean _alwaysActive = false;
        /// <summary>
        /// Built once per instance and reused, so later passes recognise groups they already
        /// created by this name.
        /// </summary>
        private string _serverGroupName;

        private GUIQueue _guiQueue;

        /// <summary>
        /// Links a server name taken from a tag suffix to the resolved server and its group; Server
        /// and Group stay null until they are found or created.
        /// </summary>
        private class ServerGroupPair
        {
            private string m_ServerName;
            private IDataServer m_Server;
            private IDataServerGroup m_ServerGroup;
            
            public string ServerName
            {
                get { return m_ServerName; }
                set { m_ServerName = value; }
            }
                        
            public IDataServer Server
            {
                get { return m_Server; }
                set { m_Server = value; }
            }

            public IDataServerGroup Group
            {
                get { return m_ServerGroup; }
                set { m_ServerGroup = value; }
            }

            public ServerGroupPair(string serverName)
            {
                m_ServerName = serverName;
            }

            public ServerGroupPair(string serverName,
                IDataServer server,
                IDataServerGroup group)
            {
                m_ServerName = serverName;
                m_Server = server;
                m_ServerGroup = group;
            }
        }

        public DataServerGroup()
        {
            InitializeComponent();
            _guiQueue = new GUIQueue();
        }

        [Category("Data")]
        [DesignerVisible(true)]
        [Description("Set this to false if data updates should be deactivated when the view is not visible (recommended).\nSet to true if should remain active when view is hidden.")]
        public bool AlwaysActive { get { return _alwaysActive; } set { _alwaysActive = value; } }

        public bool Ready { get { return true; } }

        [Category("Data")]
        [DesignerVisible(true)]
        [Editor(typeof(GroupDescriptorEditor), typeof(UITypeEditor))]
        [Description("Setup subscription to signals.")]
        public GroupDescriptor GroupDescriptor
        {
            get { return _groupDescriptor; }
            // ActiveTags null leaves the previous tag array in place. The listeners are notified
            // with an array of nulls, and the pairs are built on a worker thread, so the setter
            // returns before any group exists.
            set
            {
                _groupDescriptor = value;
                if (_groupDescriptor != null)
                {
                    if (_groupDescriptor.ActiveTags != null)
                        _activeTags = new IDataServerTag[_groupDescriptor.ActiveTags.Count];
                }
                
                FireTagListChanged();
                ThreadPool.QueueUserWorkItem(SetActiveGroupPairs);
            }
        }

        protected override void OnInitComponent()
        {
            base.OnInitComponent();
        }

        /// <summary>
        /// Returns a task that completes once after the given time; the callback captures the timer
        /// variable so that it can dispose its own timer. GetTag blocks on it with Wait.
        /// </summary>
        private static Task Delay(int milliseconds)
        {
            var tcs = new TaskCompletionSource<object>();
            Timer timer = null;
            timer = new Timer(_ => { tcs.SetResult(null); timer.Dispose(); });
            timer.Change(milliseconds, Timeout.Infinite);
            return tcs.Task;
        }

        /// <summary>
        /// Creates the component and adds it to the given container.
        /// </summary>
        /// <param name="container"></param>
        public DataServerGroup(IContainer container)
        {
            // The component joins the container before its own components are created.
            container.Add(this);
            InitializeComponent();
            _guiQueue = new GUIQueue();
        }

        /// <summary>
        /// Occurs when the data of the subscribed signals has been updated.
        /// </summary>
        public event DataUpdateEventHandler OnDataUpdate;
        public event TagListChangeEventHandler OnTagListChanged;

        /// <summary>
        /// Raised from the descriptor setter and from AddServerGroup whenever new tags are placed
        /// in the array, always passing the shared array itself.
        /// </summary>
        private void FireTagListChanged()
        {
            if (OnTagListChanged != null)
                OnTagListChanged(this, _activeTags);
        }

        /// <summary>
        /// "Speed@Rob1" gives "Rob1"; with no '@', IndexOf returns -1 and the whole string is taken
        /// as the server name.
        /// </summary>
        private string GetServerNameFromTag(string tag)
        {
            return tag.Substring(tag.IndexOf('@') + 1);
        }

        /// <summary>
        /// "Speed@Rob1" gives "Speed"; the tag must contain '@', or Substring receives a length of
        /// -1 and throws.
        /// </summary>
        private string GetTagNameFromTag(string tag)
        {
            return tag.Substring(0, tag.IndexOf('@'));
        }

        /// <summary>
        /// Exact, case-sensitive match on the name; the pair is returned after the lock is
        /// released.
        /// </summary>
        private ServerGroupPair FindServerGroupPair(string serverNameMatch)
        {
            lock (_serverGroupPairs)
            {
                foreach (ServerGroupPair pair in _serverGroupPairs)
                {
                    if (pair.ServerName == serverNameMatch)
                    {
                        return pair;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Runs on the thread pool after the descriptor changes and again from the retry timer, so
        /// it must tolerate being run repeatedly over pairs that are already set up.
        /// </summary>
        private void SetActiveGroupPairs(object state)
        {
            try
            {
                // This happens when the component is not fully loaded.
                if (GroupDescriptor == null)
                {
                    _value = "(null)";
                    return;
                }

                _value = Name;

                // Don't bother if we are in the designer.
                if (DesignMode)
                    return;

                // First pass: a pair is created for each new server name. A server is only
                // searched for while Server is null, so the alarm handler is attached once per
                // resolved server.
                foreach(string activeTag in GroupDescriptor.ActiveTags)
                {
                    string serverName = GetServerNameFromTag(activeTag);

                    ServerGroupPair pair = FindServerGroupPair(serverName);
                    if (pair == null)
                    {
                        pair = new ServerGroupPair(serverName);
                        lock (_serverGroupPairs) _serverGroupPairs.Add(pair);
                    }

                    if (pair.Server == null)
                    {
                        // The first server whose Name equals the tag suffix exactly is used.
                        IList<IDataServer> dataServers = API.PlantStructure.GetAllElements<IDataServer>();
                        foreach(IDataServer dataServer in dataServers)
                        {
                            if (dataServer.Name == serverName)
                            {
                                pair.Server = dataServer;
                                pair.Server.OnAlarmMessage += new AlarmMessageCallback(m_iServer_OnAlarmMessage);
                                break;
                            }
                        }
                    }
                }

                // Second pass, under the lock: every pair with a server gets its group set up, and
                // every pair without one causes a retry.
                lock (_serverGroupPairs)
                {
                    bool retry = false;
                    foreach(ServerGroupPair pair in _serverGroupPairs)
                    {
                        // server is null
                        if ((pair.Server == null) || (Name == null))
                        {
                            // Set up a reinitialize
                            retry = true;
                        }
                        else
                        {
                            // Example: Name "View1" might give "View1(4711)"; the name is created
                            // the first time any server has been found.
                            if (String.IsNullOrEmpty(_serverGroupName))
                            {
                                _serverGroupName = Name + "(" + _rnd.Next(0, 100000) + ")";
                            }

                            // Pairs that were set up earlier go through here again on each pass;
                            // AddServerGroup keeps their group because its name already matches.
                            AddServerGroup(pair);
                        }
                    }

                    // The pending retry timer is dropped, and a single new one is set up only
                    // if any pair is still missing its server.
                    if (_timer != null)
                    {
                        _timer.Dispose();
                        _timer = null;
                    }

                    if (retry)
                    {
                        // The timer callback repeats the whole method after 500 ms, once, and the
                        // next pass decides whether to schedule another retry.
                        _timer = new Timer(SetActiveGroupPairs);
                        _timer.Change(500, Timeout.Infinite);
                    }
                }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Gets or creates this pair's group, adds that server's tags to the shared array, then
        /// applies the update rate, the update handler and the activation state.
        /// </summary>
        private void AddServerGroup(ServerGroupPair pair)
        {
            try
            {
                bool newGroup = true;
                // Already added
                if (pair.Group != null)
                {
                    // A group under a different name is removed, together with its tags and the
                    // server's alarm handler, and a new group is then created under the current
                    // name.
                    if (pair.Group.Name != _serverGroupName)
                        RemoveServerGroup(pair);
                    else
                        newGroup = false;
                }

                if (newGroup)
                    pair.Group = pair.Server.AddServerGroup(_serverGroupName);

                bool fireTagListChanged = false;

                // Only tags whose server is this pair's server are added. Example: for ["A@R1",
                // "B@R2", "C@R1"] the R1 pass fills indices 0 and 2, and entries that are already
                // set are skipped on later passes.
                foreach (string activeTag in GroupDescriptor.ActiveTags)
                {
                    string serverName = GetServerNameFromTag(activeTag);

                    ServerGroupPair usePair = FindServerGroupPair(serverName);

                    if (_activeTags != null && usePair != null && usePair.Group != null &&
                        usePair.ServerName == pair.ServerName)
                    {
                        string tagName = GetTagNameFromTag(activeTag);
                        // IndexOf returns the first match, so if the same tag string appears
                        // twice, only its first index is filled and the later one stays null.
                        int idx = GroupDescriptor.ActiveTags.IndexOf(activeTag);

                        if (_activeTags[idx] == null)
                        {
                            _activeTags[GroupDescriptor.ActiveTags.IndexOf(activeTag)] = usePair.Group.AddTag(tagName);
                            fireTagListChanged = true;
                        }
                    }
                }

                if (fireTagListChanged)
                    FireTagListChanged();

                // The group runs at GroupUpdateRate, which is not the UpdateRate value reported by
                // the UpdateRate property.
                pair.Group.UpdateRate = (uint)GroupDescriptor.GroupUpdateRate;
                // The handler is attached only to newly created groups, so a reused group does not
                // receive it twice.
                if (newGroup)
                    pair.Group.OnGroupUpdate += new GroupUpdateCallback(m_iServerGroup_OnDataUpdate);

                // Force an update.
                pair.Group.Active = _alwaysActive || m_ParentVisible;
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Detaches both handlers, then deactivates the group, removes its tags and removes it from
        /// the server; pair.Group itself is not cleared.
        /// </summary>
        private void RemoveServerGroup(ServerGroupPair pair)
        {
            // Nothing to dispose
            if (pair.Group == null)
                return;

            pair.Server.OnAlarmMessage -= new AlarmMessageCallback(m_iServer_OnAlarmMessage);
            pair.Group.OnGroupUpdate -= new GroupUpdateCallback(m_iServerGroup_OnDataUpdate);
            pair.Group.Active = false;
            pair.Group.RemoveAllTags();
			pair.Server.RemoveServerGroup(pair.Group);
        }

        /// <summary>
        /// When an update has occured
        /// </summary>
        /// <param name="group"></param>
        private void m_iServerGroup_OnDataUpdate(IDataServerGroup group)
        {
            // Raised by any of the server groups; every group reports the same combined tag array
            // rather than only its own tags.
            try
            {
                // Don't bother if we are in the designer.
                if (DesignMode)
                    return;

                // Not right instance
                if (group == null || _activeTags == null)
                    return;

                // Passes the shared array itself, not a copy, to the subscribers.
                _value = _activeTags;

                if (OnDataUpdate != null)
                {
                    OnDataUpdate(this, _value as IDataServerTag[]);
                    // Queued GUI work runs only here, and only when OnDataUpdate has a subscriber.
                    _guiQueue.ProcessQueue();
                }
            }
            // During execution the controller might simply hang when a event is recieved,
            // so it gets an ObjectHasBeenDisposed-exception when an update occurs while or
            // after this instance is disposed.
            catch(Exception ex)
            {
                // We might as well inform the user about this event...
                Internal.LogMessage(Severity.Warning, "ServerGroup", "m_iServerGroup_OnDataUpdate() - {0}", ex.Message);
            }
        }

        /// <summary>
        /// Forwards server alarms to the logger; the time stamp and the server are not used.
        /// </summary>
        private void m_iServer_OnAlarmMessage(DateTime TimeStamp, IDataServer server, string Source, Severity Severity, string Message)
        {
            Internal.LogMessage(Severity, Source, Message);
        }

        /// <summary>
        /// Last visibility reported by the parent; AddServerGroup reads it to decide whether a new
        /// group starts active.
        /// </summary>
        bool m_ParentVisible = false;
        /// <summary>
        /// Called when the visibility of a control/parent has changed.
        /// If the parent goes invisible we want to deactivate the subscription.
        /// </summary>
        /// <param name="visible"></param>
        protected override void OnParentVisibleChanged(bool visible)
        {
            // Stored before the AlwaysActive check so that groups created later still start with
            // the current visibility.
            m_ParentVisible = visible;

            if (_alwaysActive)
                return;

            // Runs with the list lock, like the other code that walks _serverGroupPairs.
            lock (_serverGroupPairs)
            {
                foreach (ServerGroupPair pair in _serverGroupPairs)
                {
                    if (pair.Group != null)
                        pair.Group.Active = visible;
                }
            }
        }

        /// <summary>
        /// Retreive the meta object instance.
        /// </summary>
        public IGroupDescriptor MetaData
        {
            get { return _groupDescriptor; }
        }

        /// <summary>
        /// Retrieve the tags array that is being updated. The index of each tag is that of it's position in
        /// the Control.GroupDescriptor.ActiveTags.
        /// </summary>
        public IDataServerTag[] Tags
        {
            get
            {
                IDataServerTag[] tags;
                // The lock only makes the read of the reference consistent; callers get the live
                // array, which can still change or be set to null by Dispose.
                lock (_serverGroupPairs) tags = _activeTags;
                return tags;
            }
        }

        /// <summary>
        /// The update rate of the data in this control.
        /// </summary>
        public uint UpdateRate
        {
            get
            {
                // 250 is returned while no descriptor is set.
                if (_groupDescriptor == null)
                    return 250;

                return (uint)_groupDescriptor.UpdateRate;
            }
        }

        public IDataServerTag GetTag(string name)
        {
            return GetTag(name, CancellationToken.None);
        }

        /// <summary>
        /// Polls for a tag named "tag@server" among the tags of that server's group, waiting for
        /// the background setup to finish; it returns null in the designer, for a null name, on
        /// cancellation or after all tries.
        /// </summary>
        public IDataServerTag GetTag(string name, CancellationToken token)
        {
            if (DesignMode || name == null)
                return null;

            string serverName = null;
            ServerGroupPair pair = null;

            // "Speed@Rob1" searches the Rob1 group for "Speed". With no '@', serverName stays
            // null, and no pair has a null name, so every try fails and null is returned.
            if (name.Contains("@"))
            {
                serverName = name.Substring(name.IndexOf("@") + 1);
                name = name.Substring(0, name.IndexOf("@"));
            }
            else
            {
                Internal.LogMessage(Severity.Warning, Name, "Unable to parse servername in {0}", name);
            }
            int tries = 0;
            // Up to 10 tries with a 200 ms wait after each one, so a missing tag blocks the caller
            // for about 2 s; cancellation is checked on both sides of each wait.
            while (tries < 10)
            {
                pair = FindServerGroupPair(serverName);
                if (pair != null && pair.Group != null && pair.Group.TagList != null)
                {
                    foreach (IDataServerTag tag in pair.Group.TagList)
                    {
                        if (tag != null && tag.Name == name)
                            return tag;
                    }
                }
                tries++;
                if (token.IsCancellationRequested == true)
                    return null;
                Delay(200).Wait();
                if (token.IsCancellationRequested == true)
                    return null;
            }

            return null;
        }

        /// <summary>
        /// Push work to the GuiQueue that will be executed at BeginInvokeOnGui time
        /// </summary>
        /// <param name="work"></param>
        public void QueueGuiWork(Action work)
        {
            // The work runs the next time a group update is handled with an OnDataUpdate
            // subscriber present.
            _guiQueue.QueueGuiWork(work);
        }

        /// <summary>
        /// Removes every group from its server and clears the pair list and the tag array under the
        /// lock, so later group callbacks find no tags and return.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            lock (_serverGroupPairs)
            {
                foreach (ServerGroupPair pair in _serverGroupPairs)
                {
                    RemoveServerGroup(pair);
                }
                _serverGroupPairs.Clear();
                
                // This will ensure that no old events are recieved afterwards.
                _activeTags = null;
            }

            // The retry timer is disposed only after the groups have been removed.
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Explicit interface implementation that returns the component Name.
        /// </summary>
        string IDataSource.Name
        {
            get { return Name; }
        }
    }
}
