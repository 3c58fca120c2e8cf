/*
 * Typed list of IOBus objects over CollectionBase, with an added lookup by name.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /// <summary>
    /// An <see cref="IOBusCollection"/> is a collection of <see cref="IOBus"/> instances.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    class IOBusCollection : System.Collections.CollectionBase
    {
        public IOBusCollection()
        {
        }

        public IOBus this[int index]
        {
            get
            {
                // The cast assumes every item is an IOBus, which holds as long as items go in
                // through these typed members.
                return ((IOBus)(List[index]));
            }
            set
            {
                List[index] = value;
            }
        }


        public int Add(IOBus value)
        {
            return List.Add(value);
        }

        public IOBus Find(string name)
        {
            // Linear search comparing Name with ==; the first matching bus wins, and null means
            // none matched.
            foreach (IOBus bus in List)
            {
                if (bus.Name == name)
                {
                    return bus;
                }
            }
            return null;
        }


        public int IndexOf(IOBus value)
        {
            return List.IndexOf(value);
        }

        public void Insert(int index, IOBus value)
        {
            List.Insert(index, value);
        }

        public void Remove(IOBus value)
        {
            // CollectionBase throws ArgumentException when the bus is not in the list.
            List.Remove(value);
        }

        public bool Contains(IOBus value)
        {
            return List.Contains(value);
        }
    }
}
