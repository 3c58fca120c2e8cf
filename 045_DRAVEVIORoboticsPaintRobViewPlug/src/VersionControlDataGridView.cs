/*
 * A DataGridView for version-history rows that keeps rows 42 pixels high and fills the Source and
 * Restore image cells from each new row's User and Deleted values. Its owner can switch it between
 * a sortable layout and a fill-width layout. Header texts come from a name-to-text map set through
 * SetGridHeader and are applied when a column is added or when OnTranslation runs. The six icons
 * are static, loaded once and shared by all instances. When CustomVirtualMode is on, clicking a
 * sortable header marks a sort as in progress until OnSorted clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.VersionControlEditor
{
    /// <summary>
    /// Derived class from the dataGridView
    /// </summary>
    public class VersionControlDataGridView : DataGridView
    {
        #region Private fields
        /// <summary>
        /// These icons are shared by every instance and assigned only on the first construction.
        /// </summary>
        private static System.Drawing.Bitmap _undo;
        private static System.Drawing.Bitmap _save32;
        private static System.Drawing.Bitmap _robot;
        private static System.Drawing.Bitmap _question;
        private static System.Drawing.Bitmap _nonuser;
        private static System.Drawing.Bitmap _user;
        private object _lockObject = new object();
        private bool _customVirtualMode;
        /// <summary>
        /// Set by EnableRowSorting and cleared by DisableRowSorting.
        /// </summary>
        private bool _sortingEnabeld;
        private bool _sortingInProgress;
        /// <summary>
        /// Maps column Name to display header text; a column with no entry shows its Name.
        /// </summary>
        private Dictionary<string, string> _columnHeaders = new Dictionary<string, string>();
        #endregion //Private fields

        #region Constructor
        /// <summary>
        /// Create a new instance of VersionControlDataGridView
        /// </summary>
        public VersionControlDataGridView()
        {
            // All six icons are assigned together, so checking _undo alone is enough.
            if (_undo == null)
            {
                _undo = Properties.Resources.undo;
                _save32 = Properties.Resources.save32;
                _robot = Properties.Resources.Robot;
                _question = Properties.Resources.question32;
                _nonuser = Properties.Resources.nouser32;
                _user = Properties.Resources.user32;
            }
        }
        #endregion //Constructor

        #region Private methods

        /// <summary>
        /// override the column header mouse click method
        /// </summary>
        /// <param name="e">DataGridViewCellMouseEventArgs</param>
        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            // Indexes 0 and 5 are Source and Restore in the order CreateNewTableAndColumns adds
            // them; EnableRowSorting also leaves these image columns unsortable.
            if ((e.ColumnIndex != 0) && (e.ColumnIndex != 5) && _customVirtualMode)
            {
                if (_sortingEnabeld)
                {
                    _sortingInProgress = true;
                }
            }
            base.OnColumnHeaderMouseClick(e);
        }

        /// <summary>
        /// Override the sorted event
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnSorted(EventArgs e)
        {
            base.OnSorted(e);
            if (_customVirtualMode)
            {
                _sortingInProgress = false;
            }
        }

        protected override void InitLayout()
        {
            base.InitLayout();
            // Sets the template height for new rows; OnRowsAdded also sets a minimum height of 42
            // on the first added row.
            this.RowTemplate.Height = 42;
            
        }

        protected override void OnRowsAdded(DataGridViewRowsAddedEventArgs e)
        {
            base.OnRowsAdded(e);
            this.Rows[e.RowIndex].MinimumHeight = 42;
            
            // The loop runs from the first added row to the end of the grid, not only over the
            // e.RowCount new rows.
            for (int rText = e.RowIndex; rText < this.Rows.Count; rText++)
            {
                DataGridViewCellCollection rngCells = Rows[rText].Cells;
            
                foreach (DataGridViewCell temp in rngCells)
                {
                    if (temp.OwningColumn == this.Columns[DataSourceManager.RestoreColumnName])
                    {
                        // DataSourceManager writes Deleted as the string "True" or "False".
                        if (this.Rows[temp.RowIndex].Cells[DataSourceManager.DeletedColumnName].Value.ToString() == "True")
                        {
                            this.Rows[temp.RowIndex].Cells[DataSourceManager.RestoreColumnName].Value = _undo;
                        }
                        else
                        {
                            this.Rows[temp.RowIndex].Cells[DataSourceManager.RestoreColumnName].Value = _save32;
                        }
                    }
                    if (temp.OwningColumn == this.Columns[DataSourceManager.UserColumnName])
                    {
                        // This uses the same author-to-icon mapping as
                        // DataSourceManager.git_FoundFile, so rows beyond its 100-row image cap
                        // still get an icon here.
                        if (temp.Value.ToString() == "External" || temp.Value.ToString() == "Initial")
                        {
                            this.Rows[temp.RowIndex].Cells[DataSourceManager.SourceColumnName].Value = _robot;
                        }
                        else if (temp.Value.ToString() == "Unknown")
                        {
                            this.Rows[temp.RowIndex].Cells[DataSourceManager.SourceColumnName].Value = _question; 
                        }
                        else if (temp.Value.ToString() == "No User")
                        {
                            this.Rows[temp.RowIndex].Cells[DataSourceManager.SourceColumnName].Value = _nonuser; 
                        }
                        else
                        {
                            this.Rows[temp.RowIndex].Cells[DataSourceManager.SourceColumnName].Value = _user; 
                        }
                    }
                }
            }
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Enable sorting
        /// </summary>
        internal void EnableRowSorting()
        {
            // Frozen is cleared on every column, and all columns except the two image columns
            // become sortable; auto-fill is turned off so widths stay as sized.
            foreach (DataGridViewColumn column in this.Columns)
            {
                column.Frozen = false;
                if (column.Name != DataSourceManager.SourceColumnName && column.Name != DataSourceManager.RestoreColumnName)
                {
                    column.SortMode = DataGridViewColumnSortMode.Automatic;
                }
            }
            this.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            _sortingEnabeld = true;
        }

        /// <summary>
        /// Reverses EnableRowSorting for SortMode and sizing, but leaves Frozen as it is.
        /// </summary>
        internal void DisableRowSorting()
        {
            foreach (DataGridViewColumn column in this.Columns)
            {
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            this.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            _sortingEnabeld = false;
        }

        internal void SetGridHeader(string columnName, string columnHeader)
        {
            // A null, empty or whitespace header removes any mapping, so the column falls back to
            // its Name.
            if (String.IsNullOrWhiteSpace(columnHeader))
            {
                if (_columnHeaders.ContainsKey(columnName))
                {
                    _columnHeaders.Remove(columnName);
                }

                return;
            }

            // Inserts the header text or overwrites it, so repeated calls keep only the latest
            // text.
            if (_columnHeaders.ContainsKey(columnName))
            {
                _columnHeaders[columnName] = columnHeader;
            }
            else
            {
                _columnHeaders.Add(columnName, columnHeader);
            }
        }

        protected override void OnColumnAdded(DataGridViewColumnEventArgs e)
        {
            base.OnColumnAdded(e);
            // Headers set before a column is created apply automatically; columns that already
            // exist need OnTranslation.
            TranslateColumnHeaderText(e.Column);
        }

        private void TranslateColumnHeaderText(DataGridViewColumn column)
        {
            if (_columnHeaders.ContainsKey(column.Name))
            {
                column.HeaderText = _columnHeaders[column.Name];
            }
            else
            {
                column.HeaderText = column.Name;
            }
        }

        /// <summary>
        /// Reapplies the current header map to every existing column, for example after
        /// SetGridHeader calls that follow binding.
        /// </summary>
        public void OnTranslation()
        {
            for (int i = 0; i < this.Columns.Count; i++)
            {
                TranslateColumnHeaderText(this.Columns[i]);
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gates the sort-in-progress tracking in OnColumnHeaderMouseClick and OnSorted.
        /// </summary>
        internal bool CustomVirtualMode
        {
            get
            {
                return _customVirtualMode;
            }
            set
            {
                _customVirtualMode = value;
            }
        }
        #endregion
    }
}
