using System;
using System.Collections;

namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// Base class for collection classes in the Uas package.
    /// Class has a read/write flag, and throws an exception
    /// if a write operation is attempted on a locked object.
    /// </summary>
    public class UasCollectionBase<T> : CollectionBase
    {
        /// <summary>
        /// Once true, no member here sets it back to false.
        /// </summary>
        bool _readOnly; // may only be changed to true

        /// <summary>
        /// Creates a new, writeable <see cref="UasCollectionBase"/> object.
        /// </summary>
        public UasCollectionBase() : this(false) { }

        /// <summary>
        /// Creates a new <see cref="UasCollectionBase"/> object.
        /// </summary>
        /// <param name="isReadonly"><b>true</b> if the new object should be read-only, <b>false</b> otherwise.</param>
        protected UasCollectionBase(bool isReadonly)
        {
            _readOnly = isReadonly;
        }

        /// <summary>
        /// Returns <b>true</b> if the collection is read-only, <b>false</b> otherwise.
        /// </summary>
        public bool IsReadOnly
        {
            get { return _readOnly; }
        }

        /// <summary>
        /// Makes the collection read-only.
        /// There is no method to make a read-only collection writeable.
        /// </summary>
        internal void SetReadOnly()
        {
            _readOnly = true;
        }

        /// <summary>
        /// Write members call this first. It throws InvalidOperationException, with no message, on
        /// a read-only collection.
        /// </summary>
        internal void DemandWriteAccess()
        {
            if (_readOnly)
            {
                throw new InvalidOperationException();
            }
        }
    }
}
