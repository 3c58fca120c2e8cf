/*
 * Fixed-size most-recently-used cache kept as parallel key and object arrays, with index 0 holding
 * the newest entry. A hit is moved to the front, and each addition pushes every entry down one
 * slot, so the last entry falls off.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.Collections
{
    public class XXX_Cache<TKey, TObject>
        where TObject : class
    {
        private TKey[] m_CachedKeys;
        private TObject[] m_CachedObjects;

        public XXX_Cache(int size)
        {
            m_CachedKeys = new TKey[size];
            m_CachedObjects = new TObject[size];
        }

        public TObject GetElement(TKey key)
        {
            for (int i = 0; i < m_CachedKeys.Length; i++)
            {
                // A null object ends the scan, since entries are filled from index 0 onward.
                if (m_CachedObjects[i] == null)
                    break;
                else if (m_CachedKeys[i].Equals(key))
                {
                    TKey tmpKey = m_CachedKeys[i];
                    TObject tmpObject = m_CachedObjects[i];
                    for (int j = i; j > 0; j--)
                    {
                        m_CachedKeys[j] = m_CachedKeys[j - 1];
                        m_CachedObjects[j] = m_CachedObjects[j - 1];
                    }
                    m_CachedKeys[0] = tmpKey;
                    m_CachedObjects[0] = tmpObject;
                    return tmpObject;
                }
            }
            return null;
        }

        public void AddToCache(TKey key, TObject obj)
        {
            // Shifts from the end toward the front so no slot is overwritten before it is copied.
            // With size 3, [A,B,C] becomes [new,A,B].
            for (int i = m_CachedKeys.Length - 2; i >= 0; i--)
            {
                    m_CachedKeys[i + 1] = m_CachedKeys[i];
                    m_CachedObjects[i + 1] = m_CachedObjects[i];
            }
            m_CachedKeys[0] = key;
            m_CachedObjects[0] = obj;
        }
    }
}
