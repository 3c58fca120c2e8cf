/*
 * Typed wrapper over CollectionBase that stores IOUnit objects and adds lookup by name.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using System;
    using System.Collections;
    using System.ComponentModel;

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class IOUnitCollection : CollectionBase
    {
        public IOUnitCollection()
        {
        }

        public int Add(IOUnit value)
        {
            return base.List.Add(value);
        }

        public bool Contains(IOUnit value)
        {
            return base.List.Contains(value);
        }

        /// <summary>
        /// Linear scan returning the first unit whose Name equals the argument under ordinal,
        /// case-sensitive comparison, or null if none does. Add does not reject duplicate names, so
        /// later units with the same name are never returned.
        /// </summary>
        public IOUnit Find(string name)
        {
            for (int num = 0; num < base.List.Count; num++)
            {
                IOUnit unit = (IOUnit) base.List[num];
                if (unit.Name == name)
                {
                    return unit;
                }
            }
            return null;
        }

        public int IndexOf(IOUnit value)
        {
            return base.List.IndexOf(value);
        }

        public void Insert(int index, IOUnit value)
        {
            base.List.Insert(index, value);
        }

        public void Remove(IOUnit value)
        {
            base.List.Remove(value);
        }

        public IOUnit this[int index]
        {
            get
            {
                // Casts the stored item to IOUnit; an item of another type placed through the
                // untyped list would make this throw InvalidCastException.
                return (IOUnit) base.List[index];
            }
            set
            {
                base.List[index] = value;
            }
        }
    }
}
