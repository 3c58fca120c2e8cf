/*
 * Typed list of IO units kept in the untyped List of its base class; each member casts to or
 * passes IOUnitInternal, and Find looks a unit up by name.
 */
using System.ComponentModel;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]

    internal class IOUnitCollection : EnumerableTCollectionBase<IOUnitInternal>
    {
        public IOUnitInternal this[int index]
        {
            get
            {
                return (IOUnitInternal)this.List[index];
            }
            set
            {
                this.List[index] = value;
            }
        }

        public int Add(IOUnitInternal value)
        {
            return this.List.Add(value);
        }

        /// <summary>
        /// Linear scan using ordinal string equality; with duplicate names the first one in list
        /// order wins, and no match returns null rather than throwing.
        /// </summary>
        public IOUnitInternal Find(string name)
        {
            for (int index = 0; index < this.List.Count; ++index)
            {
                IOUnitInternal unit = (IOUnitInternal)this.List[index];
                if (unit.Name == name)
                    return unit;
            }
            return null;
        }

        public int IndexOf(IOUnitInternal value)
        {
            return this.List.IndexOf(value);
        }

        public void Insert(int index, IOUnitInternal value)
        {
            this.List.Insert(index, value);
        }

        public void Remove(IOUnitInternal value)
        {
            this.List.Remove(value);
        }

        public bool Contains(IOUnitInternal value)
        {
            return this.List.Contains(value);
        }
    }
}
