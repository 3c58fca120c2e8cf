namespace DRAVEVIO.Robotics.Controllers
{
    using System;
    using System.Collections.Generic;
    using DRAVEVIO.Robotics.Controllers.Properties;
    using DRAVEVIO.Robotics;

    /// <summary>
    /// Utility class for LinkedList.
    /// </summary>
    public static class LinkedListUtility
    {
        /// <summary>
        /// Gets the item at a certain index.
        /// </summary>
        /// <param name="list">The list from which to fetch the index.</param>
        /// <param name="index">The index at which to find the value.</param>
        /// <returns>The item requested or null if no item exist.</returns>
        public static TValue GetAt<TValue>(LinkedList<TValue> list, int index)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }

            // Out-of-range indexes throw before the walk, so node.Next is never null inside the
            // loop. For example, index 2 on a list of 3 takes two steps from First.
            if (index >= list.Count || index < 0)
            {
                throw new IndexOutOfRangeException();
            }

            LinkedListNode<TValue> node = list.First;

            for (int i = 0; i < index; i++)
            {
                node = node.Next;
            }

            return node.Value;
        }
    }
}
