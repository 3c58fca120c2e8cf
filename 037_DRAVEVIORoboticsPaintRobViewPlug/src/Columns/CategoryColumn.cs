/*
 * Defines the grid column for event-log categories. It installs CategoryColumnHeader as its header
 * cell type and CategoryCell as its cell template, and it holds the gray-out switch that its cells
 * read while formatting. It also forwards the filter and sort settings to its header cell. Sorting
 * is left to code rather than to header clicks, and the two static helpers act on the filter of a
 * whole grid.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using System;
using System.Windows.Forms;
using System.ComponentModel;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.DataGrid;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogCommon.Columns
{
    public class CategoryColumn : DataGridViewTextBoxColumn
    {
        /// <summary>
        /// Defaults to true, the same fallback a CategoryCell uses when its owning column is not a
        /// CategoryColumn.
        /// </summary>
        private bool m_grayOutRows = true;

        public CategoryColumn() :
            base()
        {
            // Every cell cloned from the template formats its value through CategoryCell, and the
            // header is created as a CategoryColumnHeader, which supplies the filter drop-down.
            base.DefaultHeaderCellType = typeof(CategoryColumnHeader);
            this.CellTemplate = new CategoryCell();
            // Programmatic sorting stops header clicks from sorting the grid by themselves; the
            // SortMode setter below also refuses Automatic.
            base.SortMode = DataGridViewColumnSortMode.Programmatic;
            this.ValueType = typeof(System.Int32);
        }

        /// <summary>
        /// Set or get if the rows containing messages that has be acknowledged should be gray-out.
        /// </summary>
        public bool GrayOutRows
        {
            get
            {
                return this.m_grayOutRows;
            }
            set
            {
                // Read by each CategoryCell while it formats. It is set through
                // DravevioDataGridView.GrayOutRows.
                this.m_grayOutRows = value;
            }
        }

        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        EditorBrowsable(EditorBrowsableState.Never),
        Browsable(false)
        ]
        public System.Type DefaultHeaderCellType
        {
            get
            {
                return typeof(CategoryColumnHeader);
            }
        }

        [
            Browsable(false),
            DefaultValue(DataGridViewColumnSortMode.Programmatic),
            EditorBrowsable(EditorBrowsableState.Advanced)
        ]
        public new DataGridViewColumnSortMode SortMode
        {
            get
            {
                return base.SortMode;
            }
            set
            {
                // Automatic is rejected with an exception; None and Programmatic are passed
                // through to the base column.
                if (value == DataGridViewColumnSortMode.Automatic)
                {
                    throw new InvalidOperationException("A SortMode value of Automatic is incompatible with the DataGridViewAutoFilterColumnHeaderCell type. Use the AutomaticSortingEnabled property instead.");
                }

                base.SortMode = value;
            }
        }

        [DefaultValue(true)]
        public bool FilteringEnabled
        {
            get
            {
                // The three filter properties cast the header cell to
                // DataGridViewAutoFilterColumnHeaderCell and read or write its setting, so they
                // throw InvalidCastException if the header cell is of another type.
                return ((DataGridViewAutoFilterColumnHeaderCell)this.HeaderCell).FilteringEnabled;
            }
            set
            {
                ((DataGridViewAutoFilterColumnHeaderCell)this.HeaderCell).FilteringEnabled = value;
            }
        }

        [DefaultValue(true)]
        public bool AutomaticSortingEnabled
        {
            get
            {
                return ((DataGridViewAutoFilterColumnHeaderCell)this.HeaderCell).AutomaticSortingEnabled;
            }
            set
            {
                ((DataGridViewAutoFilterColumnHeaderCell)this.HeaderCell).AutomaticSortingEnabled = value;
            }
        }

        [DefaultValue(20)]
        public int DropDownListBoxMaxLines
        {
            get
            {
                return ((DataGridViewAutoFilterColumnHeaderCell)this.HeaderCell).DropDownListBoxMaxLines;
            }
            set
            {
                ((DataGridViewAutoFilterColumnHeaderCell)this.HeaderCell).DropDownListBoxMaxLines = value;
            }
        }

        public static void RemoveFilter(DataGridView dataGridView)
        {
            // Delegates to the shared header-cell helper, which acts on the whole grid rather than
            // on this column.
            AbstractDataGridViewAutoFilterColumnHeaderCell.RemoveFilter(dataGridView);
        }

        public static string GetFilterStatus(DataGridView dataGridView)
        {
            return AbstractDataGridViewAutoFilterColumnHeaderCell.GetFilterStatus(dataGridView);
        }
    }
}
