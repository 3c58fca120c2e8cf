/*
 * Pairs a RobView data-server group with an OPC `ServerGroup` of the same name that is added to
 * the server connection. The OPC group's data-update events and a self-rearming one-shot timer
 * both raise `FireOnGroupDataUpdate`; the timer refreshes only while the group is active. Tags
 * created through `AddTag` each register an item on the `ServerGroup`. Disposing deactivates the
 * group and stops the timer, but leaves its tags and the connection's group entry in place.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.OPC.Client;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;

namespace DRAVEVIO.Robotics.Paint.RobView.Communication.DataServers
{
    internal sealed class OPCServerGroup : DataServerGroupBase
    {
        private string _name;
        private OPCServer _server;
        private ServerGroup _serverGroup;
        private List<OPCServerTag> _tags = new List<OPCServerTag>();
        /// <summary>
        /// A one-shot timer (period Infinite) that `WorkerThread` re-arms after each run, so ticks
        /// never overlap.
        /// </summary>
        private Timer _updateTimer;
        private bool _disposed;

        public OPCServerGroup(OPCServer server, string name)
            : base()
        {
            _server = server;
            _name = name;
            // Requires the server's connection to still exist; after the server is disposed,
            // `ServerConnection` is null.
            _serverGroup = server.ServerConnection.Groups.Add(name);
            _serverGroup.OnDataUpdate += new ServerGroup.DataUpdateDelegate(m_ServerGroup_OnDataUpdate);
            
            // The first tick comes after `GetUpdateRate()`, so it is never sooner than 100 ms.
            _updateTimer = new Timer(WorkerThread, null, GetUpdateRate(), Timeout.Infinite);
        }

        
        public override bool Active
        {
            get
            {
                return _serverGroup.Active;
            }
            set
            {
                _serverGroup.Active = value;
            }
        }

        /// <summary>
        /// The getter returns the OPC group's rate, while the timer uses the clamped `_updaterate`;
        /// a new value reaches the timer at its next re-arm.
        /// </summary>
        public override uint UpdateRate
        {
            get
            {
                return _serverGroup.UpdateRate;
            }
            set
            {
                _serverGroup.UpdateRate = value;
                _updaterate = value;
            }
        }

       

        public override string Name
        {
            get {
                return _name;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. An exception deactivates the group, so later ticks skip
        /// the refresh, but the timer keeps re-arming.
        /// </summary>
        private void WorkerThread(object obj)
        {
            if (!_disposed)
            {
                try
                {
                    if (_serverGroup.Active)
                    {
                        RefreshTags();
                    }
                }
                catch (Exception ex)
                {
                    Internal.LogException(ex);
                    _serverGroup.Active = false;
                    Operator.LogWarningMessage("IRC5 server", string.Format("Signal group: {0} was set to inactive after a exception. See internal log for more details", Name));
                }

                //restart timer
                Timer timer = _updateTimer;
                // The field is copied to a local because `Dispose` can null it meanwhile; an
                // `ObjectDisposedException` from that race is ignored.
                if (timer != null && !_disposed)
                {
                    try
                    {
                        timer.Change(GetUpdateRate(), Timeout.Infinite);
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            }
        }

        private uint GetUpdateRate()
        {
            // Clamps the timer interval, e.g. 50 becomes 100 and 250 stays 250.
            if (_updaterate < 100)
                return 100;
            return _updaterate;
        }

        private void RefreshTags()
        {
            FireOnGroupDataUpdate();
        }

        /// <summary>
        /// There is no duplicate check, so adding the same name twice creates two tags, each with
        /// its own item.
        /// </summary>
        public override IDataServerTag AddTag(string TagName)
        {
            OPCServerTag tag = new OPCServerTag(TagName, _server, this);
            _tags.Add(tag);
            return tag;
        }

        public override bool RemoveTag(IDataServerTag Tag)
        {
            // Non-`OPCServerTag` arguments throw on the cast; unknown tags return false. Disposing
            // the tag removes its item from the OPC group.
            OPCServerTag tag = (OPCServerTag)Tag;
            if (_tags.Contains(tag))
            {
                tag.Dispose();
                _tags.Remove(tag);
                return true;
            }
            return false;
        }

        public ServerGroup ServerGroup
        {
            get
            {
                return _serverGroup;
            }
            set
            {
                _serverGroup = value;
            }
        }

        public override IDataServerTag[] TagList
        {
            get {
                return _tags.ToArray();
            }
        }

        public override bool RemoveAllTags()
        {
            // The loop runs backwards because `RemoveTag` shrinks `_tags`; the method always
            // returns true.
            for (int i = _tags.Count - 1; i >= 0; --i)
                RemoveTag(_tags[i]);

            return true;
        }

        private void m_ServerGroup_OnDataUpdate(ServerGroup group)
        {
            try
            {
                // Subscriber exceptions are logged here rather than propagated into the OPC
                // client's callback.
                FireOnGroupDataUpdate();
            }
            catch (Exception ex)
            {
                Internal.LogMessage(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity.Error, "OPCServerGroup", "ex - {0}", ex.Message);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {

                // Deactivating stops both the OPC updates and the timer refresh before the timer
                // is disposed.
                _serverGroup.Active = false;

                if (_updateTimer != null)
                {
                    _updateTimer.Dispose();
                    _updateTimer = null;
                }
            }
            _disposed = true;
            base.Dispose(disposing);
        }
    }
}
