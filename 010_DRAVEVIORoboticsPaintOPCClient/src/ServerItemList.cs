/*
 * Holds the ServerItem objects of one ServerGroup. Add, Remove and Clear change the list under a
 * lock on the list itself and set mModified. After the lock is released, they call the group's
 * KickBackGroundUpdate. Removed and cleared items have their mGroup set to null.
 */
using System.Collections;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.OPC.Client
{
    public sealed class ServerItemList : CollectionBase
    {
        /// <summary>
        /// Set on every add, remove or clear; this class never resets it.
        /// </summary>
        internal bool mModified;
        private readonly ServerGroup mGroup;

        public ServerItem Add(string path)
        {
            return Add(path, null);
        }

        public ServerItem Add(string path, object tag)
        {
            // An empty path is rejected with ArgumentNullException, just as null is.
            if (string.IsNullOrEmpty(path))
                throw new System.ArgumentNullException();
            var item = new ServerItem(mGroup, path, tag);
            lock (this)
            {
                InnerList.Add(item);
                mModified = true;
            }
            mGroup.KickBackGroundUpdate();
            return item;
        }

        public void Remove(ServerItem item)
        {
            lock (this)
            {
                // The item's mGroup is cleared and the list marked modified even if the item was
                // not in the list.
                item.mGroup = null;
                InnerList.Remove(item);
                mModified = true;
            }
            mGroup.KickBackGroundUpdate();
        }

        /// <summary>
        /// CollectionBase.Clear calls this hook before it clears the list itself.
        /// </summary>
        protected override void OnClear()
        {
            lock (this)
            {
                foreach (ServerItem item in this)
                    item.mGroup = null;
                InnerList.Clear();
                mModified = true;
            }
            mGroup.KickBackGroundUpdate();
        }

        internal ServerItemList(ServerGroup group)
        {
            mGroup = group;
        }

        public ServerItem this[int index]
        {
            get { return (ServerItem)InnerList[index]; }
        }

        public int IndexOf(ServerItem item)
        {
            // Returns -1 when the item is absent.
            return InnerList.IndexOf(item);
        }

        public bool Contains(ServerItem item)
        {
            return InnerList.Contains(item);
        }
    }
}
