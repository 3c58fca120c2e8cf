using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.IPS.Base
{
    /// <summary>
    /// Utility object that can be used to get an object specified by a key-string
    /// </summary>
    public class KeyList<Value> : List<Value>
    {
        /// <summary>
        /// Set when the contents must be reloaded from the source; the copy constructor does not
        /// copy it.
        /// </summary>
        internal bool Dirty;

        /// <summary>
        /// The normal, deafult constructor
        /// </summary>
        public KeyList()
            : base()
        {
        }

        /// <summary>
        /// The copy constructor
        /// </summary>
        public KeyList(KeyList<Value> copy)
            : base(copy)
        {
        }

        /// <summary>
        /// returns true if this list contains the specified key
        /// </summary>
        public bool ContainsKey(string key)
        {
            // Keys are matched against ToString() with an exact, case-sensitive comparison. Each
            // lookup scans the whole list linearly.
            foreach (Value v in this)
                if (v.ToString() == key) return true;
            return false;
        }

        /// <summary>
        /// The actual search for a specified object specified by the key
        /// If not found; null will be retured
        /// </summary>
        /// <param name="key">The key-string to search for</param>
        /// <returns></returns>
        public Value this[string key]
        {
            get
            {
                // The first match wins when several items share a key. A missing key returns
                // default(Value), which is null for reference types.
                foreach (Value v in this)
                    if (v.ToString() == key) return v;
                return default(Value);
            }
        }
    }
}
