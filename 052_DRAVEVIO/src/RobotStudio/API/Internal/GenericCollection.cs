/*
 * Wraps a CmList<T> as a public collection that forwards reads unchanged and raises Changed after
 * each write. The event carries an index: the new item's position on Add, the removed slot on
 * Remove and RemoveAt, the written slot for the indexer, and 0 for Clear. Contains, CopyTo, Count
 * and enumeration go straight to the list and raise nothing.
 */
using DRAVEVIO.Robotics.RobotStudio;
using System;
using System.Collections;
using System.Collections.Generic;

namespace RobotStudio.API.Internal
{
    public class GenericCollection<T> : ICollection, ICollection<T>
    {
        protected ProjectObject InternalParent
        {
            get { return this._list.Parent; }
        }

        public ProjectObject Parent
        {
            get { return this._list.PublicParent; }
        }

        RobotStudio.API.Core.CmList<T> _list;

        internal GenericCollection(RobotStudio.API.Core.CmList<T> list)
        {
            this._list = list;
        }

        #region ICollection<T> Members

        public IEnumerator<T> GetEnumerator()
        {
            return this._list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this._list.GetEnumerator();
        }
        
        /// <summary>
        /// Count is read before adding, so it is the new item's index: a list of 3 reports 3.
        /// </summary>
        public void Add(T item)
        {
            int index = this._list.Count;
            this._list.Add(item);
            this.RaiseChanged(index);
        }

        /// <summary>
        /// Goes through RemoveAt, so one event is raised when the item is found and none when it is
        /// absent.
        /// </summary>
        public virtual bool Remove(T item)
        {
            int index = this._list.IndexOf(item);
            if (index != -1)
            {
                this.RemoveAt(index);
            }
            return index != -1;
        }
        public void RemoveAt(int index)
        {
            this._list.RemoveAt(index);
            this.RaiseChanged(index);
        }
        public void Clear()
        {
            this._list.Clear();
            this.RaiseChanged(0);
        }

        public bool Contains(T item)
        {
            return this._list.Contains(item);
        }

        public void CopyTo(T[] array, int index)
        {
            this._list.CopyTo(array, index);
        }

        public int Count
        {
            get { return this._list.Count; }
        }

        public bool IsReadOnly
        {
            get { return this._list.IsReadOnly; }
        }

        public T this[int index]
        {
            get
            {
                return this._list[index];
            }
            set
            {
                this._list[index] = value;
                this.RaiseChanged(index);
            }
        }

        #endregion

        #region ICollection Members

        public void CopyTo(Array array, int index)
        {
            ((ICollection)this._list.InternalList).CopyTo(array, index);
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            // Throws NotSupportedException, so callers cannot lock on this collection.
            get { throw new NotSupportedException(); }
        }

        public event CollectionChangedEventHandler Changed;

        private void RaiseChanged(int index)
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot leave it null.
            CollectionChangedEventHandler eh = this.Changed;
            if (eh != null)
                eh(this, new CollectionChangedEventArgs(index));
        }
        #endregion

    }
}
