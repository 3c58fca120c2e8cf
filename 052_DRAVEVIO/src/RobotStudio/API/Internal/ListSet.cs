/*
 * An insertion-ordered set of objects: a dictionary maps each object to its node in a doubly
 * linked list, so Add, Remove and Contains are dictionary lookups while enumeration and GetFirst
 * follow insertion order. The list has permanent head and tail sentinel nodes with null Data,
 * which ListSetEnumerator receives as its bounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace RobotStudio.API.Internal
{
    internal sealed class LinkedListItem
    {
        public Object Data;
        public LinkedListItem Prev;
        public LinkedListItem Next;
    }

    internal sealed class ListSet : IEnumerable<Object>
    {
        public ListSet()
        {
            // The sentinels are never removed, so every real node has non-null Prev and Next and
            // linking needs no null checks.
            _lastItem = new LinkedListItem();
            _firstItem = new LinkedListItem();

            _lastItem.Data = null;
            _lastItem.Next = null;
            _lastItem.Prev = _firstItem;

            _firstItem.Data = null;
            _firstItem.Next = _lastItem;
            _firstItem.Prev = null;
        }

        public IEnumerator GetEnumerator()
        {
            return new ListSetEnumerator(_firstItem, _lastItem);
        }

        IEnumerator<Object> IEnumerable<Object>.GetEnumerator()
        {
            return new ListSetEnumerator(_firstItem, _lastItem);
        }

        public void Add(Object obj)
        {
            // Adding an object already present does nothing and keeps its original position.
            if (_items.ContainsKey(obj))
            {
                return;
            }

            LinkedListItem item = new LinkedListItem();
            item.Data = obj;
            item.Next = _lastItem;
            item.Prev = _lastItem.Prev;
            _lastItem.Prev.Next = item;
            _lastItem.Prev = item;

            _items.Add(obj, item);
        }

        public void Remove(Object obj)
        {
            if (!_items.ContainsKey(obj))
            {
                return;
            }

            LinkedListItem item = _items[obj];
            // Unlinks the node from its neighbours; removing an object not in the set is ignored.
            item.Prev.Next = item.Next;
            item.Next.Prev = item.Prev;

            _items.Remove(obj);
        }

        public bool Contains(Object obj)
        {
            return _items.ContainsKey(obj);
        }

        public void Clear()
        {
            _firstItem.Next = _lastItem;
            _lastItem.Prev = _firstItem;
            _items.Clear();
        }

        public int Count
        {
            get { return _items.Count; }
        }

        /// <summary>
        /// Returns the earliest added object still present, or null when empty.
        /// </summary>
        public object GetFirst()
        {
            if (_firstItem.Next == _lastItem)
                return null;
            return _firstItem.Next.Data;
        }

        Dictionary<Object, LinkedListItem> _items = new Dictionary<object, LinkedListItem>();
        LinkedListItem _firstItem;
        LinkedListItem _lastItem;
    }
}
