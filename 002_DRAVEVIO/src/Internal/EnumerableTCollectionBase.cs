using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Internal
{
    public class EnumerableTCollectionBase<T> : CollectionBase, IEnumerable<T>
    {

        #region IEnumerable<T> Members

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            // Each stored item is cast to T as it is enumerated, so an item of another type throws
            // at that point.
            return InnerList.Cast<T>().GetEnumerator();
        }

        #endregion

    }
}
