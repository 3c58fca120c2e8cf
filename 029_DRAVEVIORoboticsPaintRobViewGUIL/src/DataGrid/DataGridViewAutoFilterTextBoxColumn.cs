using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.DataGrid
{
    /// <summary>
    /// Text column with an auto-filter header (DataGridViewAutoFilterColumnHeaderCell). Sorting goes
    /// through the header, so SortMode is Programmatic.
    /// </summary>
    public class DataGridViewAutoFilterTextBoxColumn : DataGridViewTextBoxColumn
    {
        public DataGridViewAutoFilterTextBoxColumn()
        {
            DefaultHeaderCellType = typeof(DataGridViewAutoFilterColumnHeaderCell);
            HeaderCell = new DataGridViewAutoFilterColumnHeaderCell();
            SortMode = DataGridViewColumnSortMode.Programmatic;
        }
    }
}
