/*
 * Keeps a list of items that each carry an edit state (New, Unchanged, Changed, Removed). Edits
 * are staged in the list, then committed with Save, undone with Restore, or merged with a fresh
 * list through Update. Removal only marks an item. The enumerator, Count, Contains and
 * GetObjectByKey skip marked items, and the int indexer maps a visible position onto the
 * underlying list. m_count caches the visible count; the add, remove, merge, restore and clear
 * methods reset it to -1 so the next Count read recounts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Collection
{
    public class ListWithState<T> : IEnumerable<T> where T : IListWithStateObject
    {
        /// <summary>
        /// Holds every item, including those marked Removed; RealList returns this same instance.
        /// </summary>
        protected List<T> m_list = new List<T>();
        /// <summary>
        /// -1 means the visible count must be recomputed; any other value is the cached number of
        /// items not marked Removed.
        /// </summary>
        private int m_count = -1;

        #region Implementation

            #region Event declarations

            public event CollectionChangeDelegate CollectionChanged;

            #endregion

            #region public properties

            // Return collection item which has the same key as paramater.
            public T this [IListWithStateObject key]
            {
                get
                {
                    // Compares each item with Equals against the key object itself, not its
                    // StateObjectKey, and also looks at Removed items; returns default(T) when
                    // nothing matches.
                    foreach (T item in m_list)
                    {
                        if (item.Equals(key))
                            return item;
                    }
                    return default(T);
                }
            }

        public T this[int index]
        {
            get
            {
                // Maps a visible index to a raw one: each Removed item at or before the current
                // position pushes index up by one, and because the loop bound grows with index,
                // later Removed items are counted too. Example: states [Removed, New, Removed,
                // Changed] and index 1 give index 2 at i=0 and index 3 at i=2, so the Changed item
                // at raw position 3 is returned.
                for (int i = 0; i <= index; i++)
                {
                    if (m_list[i].State == ListWithStateObjectStates.Removed)
                        index++;
                }
                return m_list[index];
            }
            set
            {
                // The setter uses the raw index, with no skipping of Removed items, and leaves the
                // count cache as it is.
                m_list[index] = value;
            }
        }

            // returns the number of committed elements in the list
            public int Count
            {
                get
                {
                    // Recounts only after a reset to -1; otherwise the cached value is returned.
                    if (m_count == -1)
                    {
                        m_count = 0;
                        foreach (T item in m_list)
                        {
                            if (item.State != ListWithStateObjectStates.Removed)
                                m_count++;
                        }
                    }

                    return (m_count != -1) ? m_count : 0;
                }
            }

            // returns the real list
            public List<T> RealList
            {
                get
                {
                    return m_list;
                }
            }
            #endregion
        #endregion

        #region Public Methods

            public virtual bool Contains(T value)
            {
                // Goes through the enumerator, so items marked Removed are never found.
                foreach (T item in this)
                {
                    if (item.Equals(value))
                        return true;
                }

                return false;
            }

            public virtual void AddUnchanged(T value)
            {
                // Keeps whatever state the item already has.
                m_list.Add(value);
                m_count = -1;
            }

            public virtual void AddNew(T value)
            {
                // Marking it New means Restore will drop it and Update will compare it with the
                // fresh list.
                value.SetState(ListWithStateObjectStates.New);
                m_list.Add(value);
                m_count = -1;
            }

            public virtual void Remove(T value)
            {
                foreach (T item in m_list)
                {
                    // Marks every item sharing the key, not just the first, and keeps them in the
                    // list so Restore can bring them back; object.Equals also matches two null
                    // keys.
                    if (object.Equals(item.StateObjectKey, value.StateObjectKey))
                        item.SetState(ListWithStateObjectStates.Removed);
                } 
                m_count = -1;
            }

            public void Update(ListWithState<T> newList)
            {
                // Merges a fresh list into this one by key; walking backwards lets RemoveAt drop
                // items without shifting those still to visit.
                for (int index = m_list.Count - 1; index >= 0; index--)
                {
                    IListWithStateObject oldItem = m_list[index];
                    // GetObjectByKey skips Removed items in newList, so such items count as
                    // missing here.
                    IListWithStateObject newItem = newList.GetObjectByKey(oldItem.StateObjectKey);

                    // A matched New item becomes Unchanged when its values equal the fresh ones
                    // and Changed otherwise; an unmatched New item stays New.
                    if (oldItem.State == ListWithStateObjectStates.New)
                    {
                        if (newItem != null)
                        {
                            if(newItem.CompareValues(oldItem))
                                oldItem.SetState(ListWithStateObjectStates.Unchanged);
                            else
                                oldItem.SetState(ListWithStateObjectStates.Changed);
                        }
                    }
                    else if (oldItem.State == ListWithStateObjectStates.Unchanged)
                    {
                        // An Unchanged item takes the fresh values, or is dropped when its key is
                        // gone.
                        if (newItem != null)
                            oldItem.SetValue(newItem);
                        else
                            m_list.RemoveAt(index);
                    }
                    else if (oldItem.State == ListWithStateObjectStates.Removed)
                    {
                        // A Removed item stays marked while its key still exists and is dropped
                        // once the fresh list lacks it.
                        if (newItem == null)
                            m_list.RemoveAt(index);
                    }
                    else if (oldItem.State == ListWithStateObjectStates.Changed)
                    {
                        // A Changed item whose values now match becomes Unchanged; if its key
                        // vanished it turns New, so a later Restore drops it.
                        if (newItem != null)
                        {
                            if(newItem.CompareValues(oldItem))
                                oldItem.SetState(ListWithStateObjectStates.Unchanged);
                        }
                        else
                        {
                            oldItem.SetState(ListWithStateObjectStates.New);
                        }
                    }
                }

                // Fresh items whose key has no match here, Removed items included, are appended
                // with the state they came with.
                foreach (T item in newList)
                {
                    IListWithStateObject newItem = item;
                    // FindAnyByKey, unlike GetObjectByKey, also matches Removed items, so a key
                    // kept here only as Removed is not added again.
                    IListWithStateObject oldItem = FindAnyByKey(newItem.StateObjectKey);

                    if (oldItem == null)
                        m_list.Add(item);
                }
                m_count = -1;
                // No other method in this class raises CollectionChanged.
                FireCollectionChange();
            }

            public T GetObjectByKey(object key)
            {
                // Returns the first visible item whose key equals the given one, or default(T);
                // Removed items are skipped.
                foreach (T item in this)
                {
                    if (item.StateObjectKey.Equals(key))
                        return item;
                }
                return default(T);
            }

            private T FindAnyByKey(object key)
            {
                foreach (T item in m_list)
                {
                    if (object.Equals(item.StateObjectKey, key))
                        return item;
                }
                return default(T);
            }

            public void Restore()
            {
                // Undoes staged edits: Removed items become Unchanged, Changed items restore their
                // own values, and New items are dropped; the backward walk keeps RemoveAt from
                // skipping items.
                for (int index = m_list.Count - 1; index >= 0; index--)
                {
                    T item = m_list[index];
                    
                    if (item.State == ListWithStateObjectStates.Removed)  
                       item.SetState(ListWithStateObjectStates.Unchanged);
                    
                    if (item.State == ListWithStateObjectStates.Changed)  
                        item.Restore();
                    
                    if (item.State == ListWithStateObjectStates.New)  
                        m_list.RemoveAt(index);
                }
                m_count = -1;
            }

            public void Clear()
            {
                m_list.Clear();
                m_count = -1;
            }

            public bool Save()
            {
                try
                {
                    // Commits edits: Removed items are dropped and every other item becomes
                    // Unchanged.
                    for (int index = m_list.Count - 1; index >= 0; index--)
                    {
                        T item = m_list[index];

                        if (item.State == ListWithStateObjectStates.Removed)
                            m_list.RemoveAt(index);
                        else
                            item.SetState(ListWithStateObjectStates.Unchanged);
                    }
                }
                catch (Exception e)
                {
                    // On an exception, items already processed keep their new state and the caller
                    // only sees false.
                    Logger.Internal.LogException(e);
                    return false;
                }

                return true;
            }

            #region IEnumerable Members

            public IEnumerator<T> GetEnumerator()
            {
                // Both enumerators skip Removed items, which is what hides marked items from
                // foreach.
                return new StateListEnumerator(m_list);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return new StateListEnumerator(m_list);
            }

            #endregion 
        #endregion

        #region Internal Methods

            #region Event handling
            // Fire event for collectoin change
            protected void FireCollectionChange()
            {
                // A null delegate means no subscribers, in which case nothing is raised.
                if (CollectionChanged != null)
                {
                    CollectionChanged(this, new EventArgs());
                }
            }
            #endregion
        #endregion

        #region Internal classes

        /// <summary>
        /// Delegate list enumerator
        /// </summary>
        internal class StateListEnumerator : IEnumerator<T>
        {
            List<T> list;
            int position = -1;

            public StateListEnumerator(List<T> list)
            {
                // Keeps the caller's list itself, so changes made to it during enumeration show
                // through.
                this.list = list;
            }

            #region IEnumerator<T> Members

            public T Current
            {
                get
                {
                    try
                    {
                        return list[position];
                    }

                    catch (IndexOutOfRangeException)
                    {
                        throw new InvalidOperationException();
                    }
                }
            }

            #endregion

            #region IEnumerator Members

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                // Advances past every Removed item; after reaching the end it keeps returning
                // false, since position only grows.
                while (true)
                {
                    position++;
                    if (position >= list.Count)
                    {
                        return false;
                    }

                    if (Current.State == ListWithStateObjectStates.Removed)
                    {
                        continue;
                    }

                    return true;
                }
            }

            public void Reset()
            {
                // Goes back before the first item, so the next MoveNext starts at index 0.
                position = -1;
            }

            #endregion

            #region IDisposable Members

            public void Dispose()
            {
                // Drops the list reference, so using Current or MoveNext afterwards will throw.
                list = null;
            }

            #endregion
        }

        #endregion
    }
}
