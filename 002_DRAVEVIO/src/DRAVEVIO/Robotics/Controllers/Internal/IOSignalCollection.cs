/*
 * Typed list of IOSignal objects built on CollectionBase, with a lookup by name added.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class IOSignalCollection : CollectionBase
    {
        #region Constructor
        public IOSignalCollection()
        {
        }
        #endregion

        /// <summary>
        /// Gets or sets the IO Signal at the specified index.
        /// </summary>
        public IOSignal this[int index]
        {
            get { return ((IOSignal)List[index]); }
            set { List[index] = value; }
        }

        public int Add(IOSignal value)
        {
            return List.Add(value);
        }

        /// <summary>
        /// Linear scan that returns the first signal whose name matches, ignoring case, or null
        /// when none does.
        /// </summary>
        public IOSignal Find(string name)
        {
            for (int i = 0; i < List.Count; i++)
            {
                IOSignal signal = ((IOSignal)List[i]);
                if (String.Equals(signal.Name, name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return signal;
                }
            }
            return null;
        }

        /// <summary>
        /// IndexOf, Remove and Contains rely on the list's Equals checks, and IOSignal.Equals
        /// compares names case-sensitively. So a different object with the same name counts as a
        /// match.
        /// </summary>
        public int IndexOf(IOSignal value)
        {
            return (List.IndexOf(value));
        }

        public void Insert(int index, IOSignal value)
        {
            List.Insert(index, value);
        }

        public void Remove(IOSignal value)
        {
            List.Remove(value);
        }

        public bool Contains(IOSignal value)
        {
            return (List.Contains(value));
        }
    }
}
