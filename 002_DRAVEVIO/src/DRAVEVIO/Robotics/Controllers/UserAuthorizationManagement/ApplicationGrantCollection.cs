/*
 * Keeps ApplicationGrantInfo entries in the base collection's List and matches them by Key, not by
 * reference. Every member that changes the list calls DemandWriteAccess first, so after Lock those
 * calls are refused while lookups still work.
 */
namespace DRAVEVIO.Robotics.Controllers.UserAuthorizationManagement
{
    public class ApplicationGrantCollection : UasCollectionBase<ApplicationGrantInfo>
    {
        public ApplicationGrantCollection()
        {
        }

        public ApplicationGrantInfo this[int index]
        {
            get { return (ApplicationGrantInfo)List[index]; }
            set
            {
                DemandWriteAccess();
                List[index] = value;
            }
        }

        /// <summary>
        /// The collection becomes read-only first, and then each grant's own Lock freezes its
        /// versions and list value as well.
        /// </summary>
        internal void Lock()
        {
            SetReadOnly();

            foreach (ApplicationGrantInfo grant in List)
            {
                grant.Lock();
            }
        }

        public int Add(ApplicationGrantInfo value)
        {
            DemandWriteAccess();
            return List.Add(value);
        }

        /// <summary>
        /// Returns the first entry whose Key equals value.Key by string equality; for example, keys
        /// ["a","b","b"] with Key "b" give 1. A null value or no match gives -1.
        /// </summary>
        public int IndexOf(ApplicationGrantInfo value)
        {
            int index = -1;

            if (value != null)
            {
                for (var i = 0; i < List.Count; i++)
                {
                    if (((ApplicationGrantInfo)List[i]).Key == value.Key)
                    {
                        index = i;
                        break;
                    }
                }
            }

            return index;
        }

        public void Insert(int index, ApplicationGrantInfo value)
        {
            DemandWriteAccess();
            List.Insert(index, value);
        }

        /// <summary>
        /// Only the first entry with a matching Key is removed, and when none matches the list is
        /// left unchanged without an error. The value must not be null because its Key is read.
        /// </summary>
        public void Remove(ApplicationGrantInfo value)
        {
            DemandWriteAccess();

            var index = -1;

            for (var i = 0; i < List.Count; i++)
            {
                if (((ApplicationGrantInfo)List[i]).Key == value.Key)
                {
                    index = i;
                    break;
                }
            }

            if (index >= 0)
            {
                List.RemoveAt(index);
            }
        }

        public void RemoveAt(int value)
        {
            DemandWriteAccess();
            List.RemoveAt(value);
        }

        public void Clear()
        {
            DemandWriteAccess();
            List.Clear();
        }

        /// <summary>
        /// Matches by Key like IndexOf, but value must not be null here because value.Key is read
        /// for each entry.
        /// </summary>
        public bool Contains(ApplicationGrantInfo value)
        {
            var contains = false;

            foreach (ApplicationGrantInfo test in List)
            {
                if (test.Key == value.Key)
                {
                    contains = true;
                }
            }

            return contains;
        }
    }
}
