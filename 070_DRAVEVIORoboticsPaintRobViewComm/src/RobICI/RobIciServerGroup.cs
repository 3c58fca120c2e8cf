/*
 * Holds a named set of tags that share the server's connection and, while active, tells listeners
 * every 100 ms that group data has updated. A one-shot timer runs WorkerThread, which fires the
 * event and then rearms itself, so ticks never overlap. Tags are looked up by path in the server's
 * cached signal list, and removing them disposes each tag object. Changing Active makes the server
 * re-check whether any group is active.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using RobICI.NET;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.Communication.RobICI
{
	public class RobIciServerGroup : DataServerGroupBase
	{
        private string groupName;
        private RobIciServer robIciServer;
        private RobIciConnection _robIciConnection;
        private bool _active;
        public RobIciServerGroup(string groupName, RobIciServer robIciServer, RobIciConnection robIciConnection)
        {
            this.groupName = groupName;
            this.robIciServer = robIciServer;
            this._robIciConnection = robIciConnection;
            // One-shot timer rearmed after each tick, as the RW6 group does.
            _updateTimer = new System.Threading.Timer(WorkerThread, null, UpdateRate, System.Threading.Timeout.Infinite);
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
                // The server inspects every group, so this call comes after the new value is
                // stored.
                robIciServer.SetActive();
            }
        }

        public override string Name
        {
            get
            {
                return groupName;
            }
        }

        public override IDataServerTag[] TagList
        {
            get
            {
                return _tags.ToArray();
            }
        }

        public override uint UpdateRate
        {
            get
            {
                // Fixed period in milliseconds, used for the first tick and each rearm; values
                // passed to the setter are not kept.
                return 100;
            }

            set
            {
            }
        }

        List<IDataServerTag> _tags = new List<IDataServerTag>();
        public override IDataServerTag AddTag(string TagName)
        {
            RobIciServerTag robIciServerTag = null;
            var signals = robIciServer.GetSignals();
            if (signals != null)
            {
                // Match is by exact, case-sensitive path; an unknown name returns null, and adding
                // the same name twice creates two separate tags.
                var signal = signals.FirstOrDefault(x => x.Path == TagName);
                if (signal == null)
                    return null;
                robIciServerTag = new RobIciServerTag(signal, this, _robIciConnection);
                _tags.Add(robIciServerTag);
            }
            return robIciServerTag;
        }

        public override bool RemoveAllTags()
        {
            lock (_tags)
            {
                foreach (var tag in _tags)
                    ((ServerTagBase)tag).Dispose();
                _tags.Clear();
            }
            return true;
        }

        public override bool RemoveTag(IDataServerTag Tag)
        {
            lock (_tags)
            {
                // A tag not in this group returns false and is not disposed; disposal happens
                // outside the lock.
                if (!_tags.Remove(Tag))
                    return false;
            }
            ((ServerTagBase)Tag).Dispose();
            return true;
        }

        private System.Threading.Timer _updateTimer;
        private bool _disposed;

        private void WorkerThread(object state)
        {
            if (_disposed)
                return;
            // The tags follow their signals by subscription; the group tells its listeners each period.
            if (_active)
                FireOnGroupDataUpdate();
            // After Dispose the field is null, so a tick already running does not rearm.
            _updateTimer?.Change(UpdateRate, System.Threading.Timeout.Infinite);
        }

        protected override void Dispose(bool disposing)
        {
            if (_disposed) return;
            if (disposing)
            {
                // Clearing Active first keeps a later tick from firing the update event while tags
                // are being disposed.
                _active = false;
                RemoveAllTags();
                _updateTimer?.Dispose();
                _updateTimer = null;
            }
            _disposed = true;
            base.Dispose(disposing);
        }
    }
}
