/*
 * Wraps a non-generic System.Collections.ArrayList behind a typed interface and raises an event
 * after each add, clear or indexed replacement, so listeners can mirror changes. Items are stored
 * as object and cast back to T on read.
 */
using System.Collections;

namespace DRAVEVIO.Robotics.Paint.Collections
{
    public class ArrayList<T>
    {
        public delegate void ArrayList_Added(T value);
        public event ArrayList_Added OnAdded;
        public delegate void ArrayList_Cleared();
        public event ArrayList_Cleared OnCleared;
        public delegate void ArrayList_Mofified(int index, T valueNew, T valueOld);
        public event ArrayList_Mofified OnModified;

        protected System.Collections.ArrayList m_lstItems;

        public ArrayList()
        {
            m_lstItems = new System.Collections.ArrayList();
        }

        public T this[int index]
        {
            set
            {
                // The old value is read before the write so OnModified can report both, and an
                // out-of-range index throws here, before the list changes or any event fires.
                T valueOld = (T)m_lstItems[index];
                m_lstItems[index] = value;
                if (OnModified != null)
                    OnModified(index, value, valueOld);
            }
            get
            {
                return (T)m_lstItems[index];
            }
        }

        public int Count
        {
            get { return m_lstItems.Count; }
        }

        public void Add(T value)
        {
            m_lstItems.Add(value);
            if (OnAdded != null)
                OnAdded(value);
        }

        public void Clear()
        {
            m_lstItems.Clear();
            if (OnCleared != null)
                OnCleared();
        }
    }
}
