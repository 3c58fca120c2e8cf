using DRAVEVIO.Robotics.Controllers;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Internal
{
    /// <summary>
    /// Represents a collection of IOSignal objects on the controller.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class IOSignalCollection : EnumerableTCollectionBase<IOSignal>
    {
        /// <summary>
        /// Creates an instance of the IOSignalCollection.
        /// </summary>
        public IOSignalCollection()
            : base()
        {
        }

        /// <summary>
        /// Indexer for the IOSignal object.
        /// </summary>
        public IOSignal this[int index]
        {
            get
            {
                return (IOSignal)List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        /// <summary>
        /// Appends a IOSignal object to the collection.
        /// </summary>
        /// <param name="value">The IOSignal object.</param>
        /// <returns>The index of the IOSignal object.</returns>
        public int Add(IOSignal value)
        {
            return List.Add(value);
        }

        /// <summary>
        /// Finds an IOSignal from its name.
        /// </summary>
        /// <param name="name">The name of the IOSignal object to find.</param>
        /// <returns>The IOSignal </returns>
        public IOSignal Find(string name)
        {
            // A linear scan that returns the first name match ignoring case, or null when nothing
            // matches. With duplicate names, the earliest index wins.
            for (int i = 0; i < List.Count; i++)
            {
                IOSignal signal = (IOSignal)List[i];
                if (0 == String.Compare(signal.Name, name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return signal;
                }
            }
            return null;
        }

        /// <summary>
        /// Retrieves the index of an IOSignal object. Returns -1 if it does not exist.
        /// </summary>
        /// <param name="value">The IOSignal object to retrieve the index for.</param>
        /// <returns>The index of the IOSignal object.</returns>
        public int IndexOf(IOSignal value)
        {
            // IndexOf, Remove and Contains go through IOSignal.Equals, so they match by name,
            // case-sensitive, not by reference.
            return List.IndexOf(value);
        }

        /// <summary>
        /// Inserts a IOSignal object to the collection at a specific index.
        /// </summary>
        /// <param name="index">The location to insert the IOSignal object.</param>
        /// <param name="value">The IOSignal object.</param>
        public void Insert(int index, IOSignal value)
        {
            List.Insert(index, value);
        }

        /// <summary>
        /// Removes a IOSignal object from the collection.
        /// </summary>
        /// <param name="value">The IOSignal object to remove.</param>
        public void Remove(IOSignal value)
        {
            List.Remove(value);
        }

        /// <summary>
        /// Checks if, the collection contains a particular,
        /// IOSignal.
        /// </summary>
        /// <param name="value">The IOSignal object to search for.</param>
        /// <returns>Whether or not the collection has the searched IOSignal.</returns>
        public bool Contains(IOSignal value)
        {
            return List.Contains(value);
        }
    }
}
