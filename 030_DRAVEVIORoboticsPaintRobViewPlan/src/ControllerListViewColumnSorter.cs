using System;
using System.Collections;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructure.GUI
{
    /// <summary>
    /// Sorts list view rows by the text of one column; choosing the same column again reverses
    /// the order.
    /// </summary>
    public class ControllerListViewColumnSorter : IComparer
    {
        private int _column;
        private SortOrder _order = SortOrder.Ascending;

        public int SortColumn
        {
            get { return _column; }
        }

        public SortOrder Order
        {
            get { return _order; }
        }

        public void SetColumn(int column)
        {
            if (column == _column)
            {
                _order = _order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            }
            else
            {
                _column = column;
                _order = SortOrder.Ascending;
            }
        }

        public int Compare(object x, object y)
        {
            int result = string.Compare(Text(x as ListViewItem), Text(y as ListViewItem), StringComparison.CurrentCultureIgnoreCase);
            return _order == SortOrder.Descending ? -result : result;
        }

        private string Text(ListViewItem item)
        {
            if (item == null || _column >= item.SubItems.Count)
                return "";
            return item.SubItems[_column].Text;
        }
    }
}
