using System.Xml.Serialization;

namespace DRAVEVIO.Robotics.Controllers.UserAuthorizationManagement
{
    /// <summary>
    /// Collection for method grants.
    /// </summary>
    public class GrantCollection : UasCollectionBase<GrantInfo>
    {
        /// <summary>
        ///	Constructor
        /// </summary>
        public GrantCollection()
        {
        }

        /// <summary>
        /// Gets or sets the member at the specified index.
        /// </summary>
        public GrantInfo this[int index]
        {
            get { return (GrantInfo)List[index]; }
            set
            {
                DemandWriteAccess();
                List[index] = value;
            }
        }

        #region internals

        /// <summary>
        /// Locks the collection, then each GrantInfo along with its versions.
        /// </summary>
        internal void Lock()
        {
            SetReadOnly();

            foreach (GrantInfo grant in List)
            {
                grant.Lock();
            }
        }

        #endregion

        /// <summary>
        /// Adds a grant to the collection.
        /// </summary>
        /// <param name="value">The grant to be added.</param>
        /// <returns>The position in which the grant was added.</returns>
        public int Add(GrantInfo value)
        {
            DemandWriteAccess();
            return List.Add(value);
        }

        /// <summary>
        /// Finds the index of the grant.
        /// </summary>
        /// <param name="value">The grant to find the index for.</param>
        /// <returns>The index of the grant, -1 if not found.</returns>
        public int IndexOf(GrantInfo value)
        {
            var index = -1;

            if (value != null)
            {
                for (var i = 0; i < List.Count; i++)
                {
                    // Grants are identified by Name, so two different objects with the same name
                    // count as equal.
                    if (((GrantInfo)List[i]).Name == value.Name)
                    {
                        index = i;
                        break;
                    }
                }
            }

            return index;
        }

        /// <summary>
        /// Inserts a grant at the specified position.
        /// </summary>
        /// <param name="index">The position to insert.</param>
        /// <param name="value">The grant to insert.</param>
        public void Insert(int index, GrantInfo value)
        {
            DemandWriteAccess();
            List.Insert(index, value);
        }

        /// <summary>
        /// Removes the specified grant from the collection.
        /// </summary>
        /// <param name="value">The grant to remove.</param>
        public void Remove(GrantInfo value)
        {
            // A null value throws before the search.
            DemandWriteAccess();

            var index = -1;

            for (var i = 0; i < List.Count; i++)
            {
                if (((GrantInfo)List[i]).Name == value.Name)
                {
                    index = i;
                    break;
                }
            }

            // When no grant matches, index stays -1 and RemoveAt(-1) throws instead of being
            // ignored as in the application grant collection.
            List.RemoveAt(index);
        }

        /// <summary>
        /// Removes the grant at the specified position.
        /// </summary>
        /// <param name="value">The position to remove.</param>
        public void RemoveAt(int value)
        {
            DemandWriteAccess();
            List.RemoveAt(value);
        }

        /// <summary>
        /// Clears the collection.
        /// </summary>
        public void Clear()
        {
            DemandWriteAccess();
            List.Clear();
        }

        /// <summary>
        /// Determins if the collection contains the specified grant.
        /// </summary>
        /// <param name="value">The grant to test for existence.</param>
        /// <returns>True if the grant exists in the collection, otherwise false.</returns>
        public bool Contains(GrantInfo value)
        {
            var contains = false;

            foreach (GrantInfo test in List)
            {
                // A null value throws; the loop keeps scanning after a match.
                if (test.Name == value.Name)
                {
                    contains = true;
                }
            }

            return contains;
        }
    }
}
