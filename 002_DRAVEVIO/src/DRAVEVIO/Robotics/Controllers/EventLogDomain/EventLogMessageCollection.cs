/*
 * Read-only public view over a linked list of event log messages that is filled only through the
 * internal Add. New messages go at the front, so enumeration and the indexer run from the most
 * recently added back to the oldest. The collection reports itself as not synchronized and creates
 * its SyncRoot lock object on first request.
 */
namespace DRAVEVIO.Robotics.Controllers.EventLogDomain
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public sealed class EventLogMessageCollection : IEnumerable<EventLogMessage>, IEnumerable, ICollection
    {
        private LinkedList<EventLogMessage> _list = new LinkedList<EventLogMessage>();
        private object _sync;

        internal EventLogMessageCollection()
        {
        }

        internal void Add(EventLogMessage msg)
        {
            // AddFirst, not AddLast, keeps the newest-first order that the indexer and enumerators
            // depend on.
            this._list.AddFirst(msg);
        }

        internal void Clear()
        {
            this._list.Clear();
        }

        public void CopyTo(Array array, int index)
        {
            ((ICollection)this._list).CopyTo(array, index);
        }

        public void CopyTo(EventLogMessage[] array, int index)
        {
            this._list.CopyTo(array, index);
        }

        /// <summary>
        /// Enumerates the live list. If messages are added during enumeration, as reading
        /// EventLogCategory.Messages does, the LinkedList enumerator throws
        /// InvalidOperationException.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            foreach (EventLogMessage item in _list)
            {
                yield return item;
            }
        }

        /// <summary>
        /// Hands out the live list itself, so the category's update step can see what is already
        /// held; changes made through it show here at once.
        /// </summary>
        internal LinkedList<EventLogMessage> GetInternalList()
        {
            return this._list;
        }

        IEnumerator<EventLogMessage> IEnumerable<EventLogMessage>.GetEnumerator()
        {
            foreach (EventLogMessage item in _list)
            {
                yield return item;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public EventLogMessage this[int index]
        {
            get
            {
                // Position counts from the front, so index 0 is the most recently added message.
                return LinkedListUtility.GetAt<EventLogMessage>(this._list, index);
            }
        }

        public int Count
        {
            get
            {
                return this._list.Count;
            }
        }

        public object SyncRoot
        {
            get
            {
                if (this._sync == null)
                {
                    this._sync = new object();
                }
                return this._sync;
            }
        }
    }
}
