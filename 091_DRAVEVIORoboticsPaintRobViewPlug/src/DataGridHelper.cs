/*
 * Finds the generated row and cell containers of a WPF DataGrid by index. GetCell first gets the
 * row through GetRow, then searches the row's visual tree for its cells presenter and asks its
 * generator for the column's container. Virtualized rows and cells may have no container yet, so
 * each lookup that returns null scrolls the item into view and tries once more. Calls can
 * therefore move the grid's scroll position.
 */
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    internal static class DataGridHelper
    {
        public static DataGridCell GetCell(DataGrid dg, int row, int column)
        {
            var rowContainer = GetRow(dg, row);

            //try to get cell
            if (rowContainer != null)
            {
                // The first DataGridCellsPresenter found in a depth-first search is used.
                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(rowContainer);

                //try to get the cell but it may possibly be virtualized
                var cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                // This is the second attempt, made after ScrollIntoView. If the cell is still not
                // generated, null is returned.
                if (cell == null)
                {
                    //now try to bring into view and retreive the cell
                    dg.ScrollIntoView(dg.Items[row], dg.Columns[column]);
                    cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                }
                return cell;
            }
            return null;
        }

        public static DataGridRow GetRow(DataGrid dg, int index)
        {

            //try to get the row
            var row = (DataGridRow)dg.ItemContainerGenerator.ContainerFromIndex(index);
            // Null here means the row is not realized. After the scroll the retry can still give
            // null, which the caller receives.
            if (row == null)
            {
                //may be virtualized, bring into view and try again
                dg.ScrollIntoView(dg.Items[index]);
                row = (DataGridRow)dg.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;

        }

        /// <summary>
        /// Depth-first search: each child is tested, then its whole subtree, before the next
        /// sibling. The parent itself is never tested, and default (null) is returned when no
        /// descendant matches.
        /// </summary>
        static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                var v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

    }
}
