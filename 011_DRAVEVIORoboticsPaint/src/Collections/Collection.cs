/*
 * Read-only view over a List<T> supplied by the caller and held by reference, so later changes to
 * that list show through. Besides positional access it offers a name lookup that matches a key
 * against each item's ToString() text, scanning linearly and returning the first match.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.Collections
{
    public class Collection<T> : IEnumerable<T>, IEnumerable
    {
        private List<T> m_lstInner;

        public Collection(List<T> inner)
        {
            m_lstInner = inner;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return (IEnumerator<T>)m_lstInner.GetEnumerator();
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return m_lstInner.GetEnumerator();
        }

        public int Count
        {
            get
            {
                return m_lstInner.Count;
            }
        }
        public T this[int index]
        {
            get
            {
                return (T)m_lstInner[index];
            }
        }
        /// <summary>
        /// Scans in list order, and the first item whose ToString() equals the key wins, so later
        /// items with the same text are unreachable by key. The comparison is ordinal in both
        /// modes. When nothing matches, an exception is thrown rather than returning default(T).
        /// </summary>
        public T GetValue(string key, bool caseSensitive)
        {
            if (caseSensitive)
            {
                foreach (T t in m_lstInner)
                    if (t.ToString().Equals(key))
                        return t;
            }
            else
            {
                foreach (T t in m_lstInner)
                    if (t.ToString().Equals(key, StringComparison.OrdinalIgnoreCase))
                        return t;
            }
            throw new Exception("key not found in list");
        }
        /// <summary>
        /// The string indexer is case-insensitive: with an item whose text is "Speed",
        /// this["speed"] returns that item.
        /// </summary>
        public T this[string key]
        {
            get
            {
                return GetValue(key, false);
            }
        }
        public bool ContainsKey(string key, bool caseSensitive)
        {
            if (caseSensitive)
            {
                foreach (T t in m_lstInner)
                    if (t.ToString().Equals(key))
                        return true;
            }
            else
            {
                foreach (T t in m_lstInner)
                    if (t.ToString().Equals(key, StringComparison.OrdinalIgnoreCase))
                        return true;
            }
            return false;
        }
        public bool ContainsKey(string key)
        {
            return ContainsKey(key, false);
        }

        public int IndexOf(T value)
        {
            return m_lstInner.IndexOf(value);
        }
    }
}
