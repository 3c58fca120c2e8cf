/*
 * Keeps a list of ServerGroup objects made for one owning Server, and reports each add, remove and
 * clear to that server after the list changes; the lock guards only the list change.
 */
using System.Collections;

namespace DRAVEVIO.Robotics.Paint.OPC.Client
{
    public sealed class ServerGroupList : CollectionBase
    {
        private readonly Server mOwner;
        internal ServerGroupList(Server owner)
        {
            mOwner = owner;
        }

        public ServerGroup Add(string name)
        {
            var group = new ServerGroup(name, mOwner);
            lock (InnerList.SyncRoot)
            {
                InnerList.Add(group);
            }
            // The owner is told only after the lock is released, so its handling does not run
            // while the list's lock is held.
            mOwner.AddServerGroup(group);
            return group;
        }

        public void Remove(ServerGroup group)
        {
            lock (InnerList.SyncRoot)
            {
                InnerList.Remove(group);
            }
            mOwner.RemoveServerGroup(group);
        }

        /// <summary>
        /// The new modifier hides CollectionBase.Clear, so a call made through a CollectionBase
        /// reference skips the report to the owner.
        /// </summary>
        public new void Clear()
        {
            lock (InnerList.SyncRoot)
            {
                InnerList.Clear();
            }
            // One call with a null group stands for the whole clear, not one call per removed
            // group.
            mOwner.RemoveServerGroup(null);
        }

        /// <summary>
        /// This is the same lock object that Add, Remove and Clear take, so other code in the
        /// assembly can synchronize with them.
        /// </summary>
        internal object SyncRoot
        {
            get { return InnerList.SyncRoot; }
        }

        public ServerGroup this[int index]
        {
            get { return (ServerGroup)InnerList[index]; }
        }

        public int IndexOf(ServerGroup group)
        {
            return InnerList.IndexOf(group);
        }
        public bool Contains(ServerGroup group)
        {
            return InnerList.Contains(group);
        }
    }
}
