using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// Provides a wrapper for LinkedList that enumerates over LinkedListNodes instead of data objects
    /// </summary>
    /// <typeparam name="TValue">The type of value the nodes in the list contains.</typeparam>
    class NodeEnumerator<TValue> : IEnumerable<LinkedListNode<TValue>>
    {
        LinkedList<TValue> _list;

        public NodeEnumerator(LinkedList<TValue> list)
        {
            if (list == null)
            {
                throw new ArgumentNullException();
            }

            _list = list;
        }

        #region IEnumerable<LinkedListNode<TValue>> Members

        /// <summary>
        /// Nodes are yielded lazily, and Next is read after each yield, so removing the current
        /// node during enumeration ends the walk early.
        /// </summary>
        public IEnumerator<LinkedListNode<TValue>> GetEnumerator()
        {
            LinkedListNode<TValue> node = _list.First;

            while (node != null)
            {
                yield return node;
                node = node.Next;
            }
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
