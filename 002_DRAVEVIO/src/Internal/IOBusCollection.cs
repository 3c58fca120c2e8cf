using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using System.ComponentModel;
namespace Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class IOBusCollection : EnumerableTCollectionBase<Bus>
    {
        public IOBusCollection()
        {
        }

        public IOBus this[int index]
        {
            get
            {
                return (IOBus)List[index];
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
            // This is a linear search with a case-sensitive name match, and the first match wins
            // when names repeat.
            for (int count = 0; count < List.Count; count++)
            {
                IOBus bus = (IOBus)List[count];
                if (bus.Name == name)
                    return bus;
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
            List.Remove(value);
        }

        public bool Contains(IOBus value)
        {
            return List.Contains(value);
        }
    }
}
