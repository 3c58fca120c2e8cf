namespace DRAVEVIO.Robotics.Controllers
{
    using System.Collections.Generic;

    using DRAVEVIO.Robotics;

    /// <summary>
    /// Provides index capabilities to the <see cref="LinkedList&lt;TValue&gt;"/>.
    /// </summary>
    public class LinkedListIndex<TValue> where TValue : class
    {
        LinkedList<TValue> _list;

        /// <summary>
        /// Constructs a LinkedListIndex.
        /// </summary>
        /// <param name="list">The list to index.</param>
        public LinkedListIndex(LinkedList<TValue> list)
        {
            _list = list;
        }

        /// <summary>
        /// Gets the item at a certain index.
        /// </summary>
        /// <param name="index">The index at which to find the value.</param>
        /// <returns>The item requested or null if no item exist.</returns>
        public TValue GetAt(int index)
        {
            // Out-of-range indexes throw IndexOutOfRangeException and do not return null.
            return LinkedListUtility.GetAt<TValue>(_list, index);
        }
    }
}
