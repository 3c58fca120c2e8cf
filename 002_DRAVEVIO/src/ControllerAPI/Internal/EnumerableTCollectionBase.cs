/*
 * Adds a typed IEnumerable<T> view to a non-generic CollectionBase.
 */
using System.Linq;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    public class EnumerableTCollectionBase<T> : System.Collections.CollectionBase, System.Collections.Generic.IEnumerable<T>
    {
        #region IEnumerable<T> Members

        System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator()
        {
            // Cast<T> throws InvalidCastException during enumeration if a stored item is not a T.
            return this.InnerList.Cast<T>().GetEnumerator();
        }

        #endregion
    }
}
