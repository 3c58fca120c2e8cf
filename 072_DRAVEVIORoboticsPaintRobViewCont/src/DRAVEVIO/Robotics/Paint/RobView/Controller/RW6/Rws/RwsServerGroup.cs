/*
 * Keeps a named group of RWS tags and raises a group data update on a one-shot timer that re-arms
 * itself after each run. The constructor starts the timer, and WorkerThread refreshes only while
 * Active is true. An exception during a refresh turns the group inactive but leaves the timer
 * ticking. The tag list is guarded by locking _tags, which is also the lock Dispose uses to stop
 * the timer.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.RW6.Rws
{
    internal sealed class RwsServerGroup : DataServerGroupBase
    {
        private string _name;
        internal RwsServer _server;
        internal List<RwsServerTag> _tags = new List<RwsServerTag>();
        private bool _active;
        private int _exceptionCount;
        private Timer _updateTimer;
        private bool disposed;

        public RwsServerGroup(RwsServer server, string name)
        {
            _server = server;
            _name = name;

            // The period is Timeout.Infinite, so each tick fires once and WorkerThread schedules
            // the next one. The first tick comes one update interval after construction, even
            // before the group is activated.
            _updateTimer = new Timer(WorkerThread, null, GetUpdateRate(), Timeout.Infinite);
        }

        /// <summary>
        /// Sets a floor of 100 ms on the interval. For example, an _updaterate of 50 gives 100, and
        /// 250 stays 250.
        /// </summary>
        private uint GetUpdateRate()
        {
            if (_updaterate < 100) return 100;
            else return _updaterate;
        }

        private void WorkerThread(object obj)
        {
            // A tick already queued when Dispose ran exits here without touching the disposed tags
            // or timer.
            if (disposed)
                return;
            try
            {
                if (_active)
                {
                    RefreshTags();
                }
            }
            catch (Exception x)
            {
                // The group is deactivated so that a failing refresh is not retried and logged on
                // every tick until something sets Active again.
                Logger.Internal.LogException(x);
                _active = false;
                Operator.LogWarningMessage(this.GetType().Name, String.Format("Signal group: {0} was set to inactive after a exception. See internal log for more details", this.Name));
            }
            // Re-armed even when inactive, so the group keeps ticking at the update rate and
            // simply skips refreshing. Dispose takes the same lock, so a group removed during this
            // run is not re-armed.
            lock (_tags)
                _updateTimer?.Change(GetUpdateRate(), Timeout.Infinite);
        }

        private void RefreshTags()
        {
            lock (_tags)
            {
                foreach (RwsServerTag tag in _tags)
                {
                }
            }
            this.FireOnGroupDataUpdate();
        }

        public override bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                if (_active)
                {
                    // Restarts the countdown, so the next refresh comes one full interval after
                    // activation.
                    _updateTimer.Change(this.GetUpdateRate(), Timeout.Infinite);
                }
                else
                {
                    _updateTimer.Change(Timeout.Infinite, this.GetUpdateRate());
                }
            }
        }

        public override IDataServerTag AddTag(string TagName)
        {
            // Locks are taken in the order _server, then _tags.
            lock (_server)
            {
                RwsServerTag newTag = _server.CreateTag(TagName);
                if (newTag == null)
                {
                    // This placeholder is not added to _tags, so RemoveTag returns false for it
                    // and it never appears in TagList.
                    return new NonExistentServerTag(TagName);
                }

                lock (_tags)
                {
                    _tags.Add(newTag);
                }

                return newTag;
            }
        }

        public override string Name
        {
            get { return _name; }
        }

        public override bool RemoveAllTags()
        {
            lock (_tags)
            {
                // Walking backwards means each removal only shifts entries that have already been
                // visited.
                for (int i = _tags.Count - 1; i >= 0; i--)
                {
                    var tag = _tags[i];

                    _tags.Remove(tag);
                    tag.Dispose();
                }
                _tags.Clear();
                return true;
            }
        }

        public override bool RemoveTag(IDataServerTag Tag)
        {
            lock (_tags)
            {
                RwsServerTag rsTag = Tag as RwsServerTag;
                // Tags that belong to another group or are of another type are left alone and give
                // false.
                if (rsTag != null && _tags.Contains(rsTag))
                {
                    _tags.Remove(rsTag);
                    rsTag.Dispose();
                    return true;
                }
            }
            return false;
        }

        public override IDataServerTag[] TagList
        {
            get
            {
                lock (_tags)
                {
                    // Returns a copy, so callers can enumerate it without holding the lock while
                    // other threads add or remove tags.
                    return _tags.ToArray();
                }
            }
        }

        public override uint UpdateRate
        {
            get { return _updaterate; }
            // The new value is not applied to the running timer; it takes effect the next time the
            // timer is re-armed.
            set { _updaterate = value; }
        }
        /// <summary>
        /// Dispose worker
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;
            if (disposing)
            {
                _active = false;                
                RemoveAllTags();
                lock (_tags)
                {
                    _updateTimer?.Dispose();
                    _updateTimer = null;
                }
            }
            // A second call returns at the top, so the tags and the timer are released only once.
            disposed = true;

            base.Dispose(disposing);
        }
    }
}
