using System.Windows;
using System.Windows.Media;

namespace CcControl
{
    public static class UIHelper
    {
        /// <summary>
        /// Returns the nearest ancestor of type T, excluding the child itself. Returns null when
        /// the tree root is reached without a match.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject child)
            where T : DependencyObject
        {
            // get the parent
            var parentObject = VisualTreeHelper.GetParent(child);

            if (parentObject == null)
                return null;

            // check if the parent matches the type we're looking for
            T parent = parentObject as T;
            if (parent != null)
                return parent;
            
            return FindVisualParent<T>(parentObject);
        }
    }
}
