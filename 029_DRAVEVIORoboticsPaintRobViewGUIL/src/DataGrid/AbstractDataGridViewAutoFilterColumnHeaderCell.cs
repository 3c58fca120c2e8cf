using System;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.DataGrid
{
    /// <summary>
    /// Column header cell with a drop-down button that filters the rows of the grid's BindingSource
    /// by the values of its column (Excel-like auto filter). Clicking the header elsewhere sorts the
    /// column. Subclasses decide which choices the list offers (PopulateFilters, m_filters: shown key
    /// -> value to filter on; a null value for "(All)", "(Blanks)" and "(NonBlanks)").
    /// The filters of all columns are joined with AND in BindingSource.Filter.
    /// </summary>
    public abstract class AbstractDataGridViewAutoFilterColumnHeaderCell : DataGridViewColumnHeaderCell
    {
        private const string All = "(All)";
        private const string Blanks = "(Blanks)";
        private const string NonBlanks = "(NonBlanks)";
        private const string And = " AND ";

        /// <summary>
        /// The one drop-down list shared by every auto-filter header; a subclass may replace it.
        /// </summary>
        protected static ListBox m_dropDownListBox = new ListBox();

        /// <summary>Shown key -> filter value of the current drop-down list.</summary>
        protected OrderedDictionary m_filters = new OrderedDictionary();

        protected bool m_dropDownListBoxShowing;

        /// <summary>The right padding added to the cell style so the text leaves room for the button.</summary>
        protected int m_currentDropDownButtonPaddingOffset;

        private string m_selectedFilterValue = All;
        private string m_currentColumnFilter = string.Empty;
        private Rectangle m_dropDownButtonBounds = Rectangle.Empty;
        private bool m_filteringEnabled = true;
        private bool m_automaticSortingEnabled = true;
        private int m_dropDownListBoxMaxLines = 20;

        protected AbstractDataGridViewAutoFilterColumnHeaderCell()
        {
        }

        public bool FilteringEnabled
        {
            get { return m_filteringEnabled; }
            set
            {
                m_filteringEnabled = value;
                AdjustPadding(value ? DropDownButtonWidth : 0);
            }
        }

        public bool AutomaticSortingEnabled
        {
            get { return m_automaticSortingEnabled; }
            set { m_automaticSortingEnabled = value; }
        }

        public int DropDownListBoxMaxLines
        {
            get { return m_dropDownListBoxMaxLines; }
            set { m_dropDownListBoxMaxLines = value; }
        }

        /// <summary>
        /// Fills m_filters with the choices of the drop-down list.
        /// </summary>
        protected abstract void PopulateFilters();

        private BindingSource DataSource
        {
            get { return DataGridView == null ? null : DataGridView.DataSource as BindingSource; }
        }

        private int DropDownButtonWidth
        {
            get
            {
                int height = DataGridView != null ? DataGridView.ColumnHeadersHeight : 20;
                return Math.Max(10, Math.Min(height - 6, 17));
            }
        }

        private void AdjustPadding(int width)
        {
            if (width == m_currentDropDownButtonPaddingOffset)
            {
                return;
            }
            Padding padding = Style.Padding;
            padding.Right += width - m_currentDropDownButtonPaddingOffset;
            Style.Padding = padding;
            m_currentDropDownButtonPaddingOffset = width;
        }

        protected override void OnDataGridViewChanged()
        {
            base.OnDataGridViewChanged();
            if (DataGridView != null && m_filteringEnabled)
            {
                AdjustPadding(DropDownButtonWidth);
            }
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle,
            DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText,
                cellStyle, advancedBorderStyle, paintParts);

            if (!m_filteringEnabled || (paintParts & DataGridViewPaintParts.ContentBackground) == 0)
            {
                return;
            }
            int width = DropDownButtonWidth;
            m_dropDownButtonBounds = new Rectangle(cellBounds.Width - width - 3, (cellBounds.Height - width) / 2, width, width);
            Rectangle button = m_dropDownButtonBounds;
            button.Offset(cellBounds.Location);
            ControlPaint.DrawComboButton(graphics, button, m_dropDownListBoxShowing ? ButtonState.Pushed : ButtonState.Normal);
            // A set filter is marked with a dot under the button.
            if (!string.IsNullOrEmpty(m_currentColumnFilter))
            {
                graphics.FillRectangle(Brushes.Blue, button.X + width / 2 - 1, button.Bottom, 3, 2);
            }
        }

        protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
        {
            if (m_filteringEnabled && e.Button == MouseButtons.Left && m_dropDownButtonBounds.Contains(e.X, e.Y))
            {
                if (DataGridView.IsCurrentCellInEditMode)
                {
                    DataGridView.EndEdit();
                }
                ShowDropDownList();
                return;
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (!m_automaticSortingEnabled || e.Button != MouseButtons.Left || m_dropDownListBoxShowing
                || (m_filteringEnabled && m_dropDownButtonBounds.Contains(e.X, e.Y))
                || OwningColumn == null || OwningColumn.SortMode == DataGridViewColumnSortMode.NotSortable)
            {
                return;
            }
            System.ComponentModel.ListSortDirection direction =
                DataGridView.SortedColumn == OwningColumn && DataGridView.SortOrder == SortOrder.Ascending
                    ? System.ComponentModel.ListSortDirection.Descending
                    : System.ComponentModel.ListSortDirection.Ascending;
            DataGridView.Sort(OwningColumn, direction);
        }

        /// <summary>
        /// Fills the shared list with this column's choices and shows it under the header.
        /// </summary>
        public virtual void ShowDropDownList()
        {
            if (DataGridView.CurrentRow != null && DataGridView.CurrentRow.IsNewRow)
            {
                DataGridView.CurrentCell = null;
            }

            PopulateFilters();

            m_dropDownListBox.Items.Clear();
            foreach (object key in m_filters.Keys)
            {
                m_dropDownListBox.Items.Add(key);
            }
            m_dropDownListBox.SelectedItem = m_filters.Contains(m_selectedFilterValue) ? m_selectedFilterValue : All;

            HandleDropDownListBoxEvents();
            SetDropDownListBoxBounds();
            m_dropDownListBox.Visible = true;
            m_dropDownListBoxShowing = true;
            DataGridView.Controls.Add(m_dropDownListBox);
            m_dropDownListBox.Focus();
            DataGridView.InvalidateCell(this);
        }

        /// <summary>
        /// Closes the drop-down list without changing the filter.
        /// </summary>
        private void HideDropDownList()
        {
            m_dropDownListBoxShowing = false;
            m_dropDownListBox.Visible = false;
            UnhandleDropDownListBoxEvents();
            if (DataGridView != null)
            {
                DataGridView.Controls.Remove(m_dropDownListBox);
                DataGridView.InvalidateCell(this);
            }
        }

        protected void HandleDropDownListBoxEvents()
        {
            m_dropDownListBox.MouseClick += DropDownListBox_MouseClick;
            m_dropDownListBox.KeyDown += DropDownListBox_KeyDown;
            m_dropDownListBox.LostFocus += DropDownListBox_LostFocus;
        }

        private void UnhandleDropDownListBoxEvents()
        {
            m_dropDownListBox.MouseClick -= DropDownListBox_MouseClick;
            m_dropDownListBox.KeyDown -= DropDownListBox_KeyDown;
            m_dropDownListBox.LostFocus -= DropDownListBox_LostFocus;
        }

        private void DropDownListBox_MouseClick(object sender, MouseEventArgs e)
        {
            if (m_dropDownListBox.IndexFromPoint(e.Location) >= 0)
            {
                UpdateFilter();
                HideDropDownList();
            }
        }

        private void DropDownListBox_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Enter:
                    UpdateFilter();
                    HideDropDownList();
                    break;
                case Keys.Escape:
                    HideDropDownList();
                    break;
            }
        }

        private void DropDownListBox_LostFocus(object sender, EventArgs e)
        {
            if (m_dropDownListBoxShowing)
            {
                HideDropDownList();
            }
        }

        /// <summary>
        /// Places the list under the header: as wide as its longest entry (at least the column), at
        /// most DropDownListBoxMaxLines high, kept inside the grid.
        /// </summary>
        protected void SetDropDownListBoxBounds()
        {
            int lines = Math.Max(1, Math.Min(m_dropDownListBox.Items.Count, m_dropDownListBoxMaxLines));
            int height = lines * m_dropDownListBox.ItemHeight + 4;
            int width = 0;
            using (Graphics graphics = m_dropDownListBox.CreateGraphics())
            {
                foreach (object item in m_dropDownListBox.Items)
                {
                    width = Math.Max(width, TextRenderer.MeasureText(graphics, item.ToString(), m_dropDownListBox.Font).Width);
                }
            }
            width += SystemInformation.VerticalScrollBarWidth + 8;

            Rectangle cell = DataGridView.GetCellDisplayRectangle(ColumnIndex, -1, false);
            width = Math.Max(width, cell.Width);
            int left = cell.Left;
            int maxRight = DataGridView.ClientRectangle.Right;
            if (left + width > maxRight)
            {
                left = Math.Max(0, maxRight - width);
            }
            int maxHeight = DataGridView.ClientRectangle.Height - cell.Bottom;
            if (maxHeight > m_dropDownListBox.ItemHeight && height > maxHeight)
            {
                height = maxHeight;
            }
            m_dropDownListBox.IntegralHeight = false;
            m_dropDownListBox.Bounds = new Rectangle(left, cell.Bottom, width, height);
        }

        /// <summary>
        /// Applies the selected choice: this column's clause in BindingSource.Filter is replaced,
        /// the clauses of the other columns stay.
        /// </summary>
        private void UpdateFilter()
        {
            BindingSource data = DataSource;
            object selected = m_dropDownListBox.SelectedItem;
            if (data == null || selected == null)
            {
                return;
            }
            string key = selected.ToString();
            if (key == m_selectedFilterValue && (key == All || FilterContainsCurrentColumn(data.Filter)))
            {
                return;
            }

            string columnFilter = ColumnFilter(key);
            string otherFilters = FilterWithoutCurrentColumn(data.Filter);
            string newFilter;
            if (string.IsNullOrEmpty(columnFilter))
            {
                newFilter = otherFilters;
            }
            else if (string.IsNullOrEmpty(otherFilters))
            {
                newFilter = columnFilter;
            }
            else
            {
                newFilter = otherFilters + And + columnFilter;
            }

            data.Filter = newFilter;
            m_currentColumnFilter = columnFilter;
            m_selectedFilterValue = key;
        }

        private string ColumnFilter(string key)
        {
            string column = "CONVERT([" + OwningColumn.DataPropertyName.Replace("]", @"\]") + "], 'System.String')";
            switch (key)
            {
                case All:
                    return string.Empty;
                case Blanks:
                    return "(LEN(ISNULL(" + column + ", '')) = 0)";
                case NonBlanks:
                    return "(LEN(ISNULL(" + column + ", '')) > 0)";
            }
            object value = m_filters[key];
            string text = value == null ? key : value.ToString();
            return "(" + column + " = '" + text.Replace("'", "''") + "')";
        }

        private bool FilterContainsCurrentColumn(string filter)
        {
            return !string.IsNullOrEmpty(filter) && !string.IsNullOrEmpty(m_currentColumnFilter)
                && filter.Contains(m_currentColumnFilter);
        }

        /// <summary>
        /// The given filter without this column's clause.
        /// </summary>
        protected string FilterWithoutCurrentColumn(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                return string.Empty;
            }
            if (!FilterContainsCurrentColumn(filter))
            {
                return filter;
            }
            if (filter.Contains(m_currentColumnFilter + And))
            {
                return filter.Replace(m_currentColumnFilter + And, string.Empty);
            }
            if (filter.Contains(And + m_currentColumnFilter))
            {
                return filter.Replace(And + m_currentColumnFilter, string.Empty);
            }
            return filter.Replace(m_currentColumnFilter, string.Empty);
        }

        /// <summary>
        /// The value text the filter compares with: the value as CONVERT(..., 'System.String') gives
        /// it, in the culture of the bound table.
        /// </summary>
        protected string FilterText(object value)
        {
            IFormatProvider culture = CultureInfo.CurrentCulture;
            BindingSource data = DataSource;
            DataView view = data == null ? null : data.List as DataView;
            if (view != null && view.Table != null)
            {
                culture = view.Table.Locale;
            }
            return Convert.ToString(value, culture);
        }

        /// <summary>
        /// Removes every auto filter of the grid and shows all rows.
        /// </summary>
        public static void RemoveFilter(DataGridView dataGridView)
        {
            if (dataGridView == null)
            {
                throw new ArgumentNullException("dataGridView");
            }
            BindingSource data = dataGridView.DataSource as BindingSource;
            if (data == null || data.DataSource == null || !data.SupportsFiltering)
            {
                throw new ArgumentException("The DataSource property of the specified DataGridView is not set to a BindingSource with a SupportsFiltering property value of true.");
            }
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                AbstractDataGridViewAutoFilterColumnHeaderCell header = column.HeaderCell as AbstractDataGridViewAutoFilterColumnHeaderCell;
                if (header != null)
                {
                    header.m_currentColumnFilter = string.Empty;
                    header.m_selectedFilterValue = All;
                }
            }
            data.RemoveFilter();
        }

        /// <summary>
        /// "n of m records found" while a filter hides rows, else an empty string.
        /// </summary>
        public static string GetFilterStatus(DataGridView dataGridView)
        {
            if (dataGridView == null)
            {
                throw new ArgumentNullException("dataGridView");
            }
            BindingSource data = dataGridView.DataSource as BindingSource;
            if (data == null || string.IsNullOrEmpty(data.Filter) || data.DataSource == null || !data.SupportsFiltering)
            {
                return string.Empty;
            }
            int total;
            DataView view = data.List as DataView;
            if (view != null && view.Table != null)
            {
                total = view.Table.Rows.Count;
            }
            else
            {
                string filter = data.Filter;
                data.RaiseListChangedEvents = false;
                data.Filter = null;
                total = data.Count;
                data.Filter = filter;
                data.RaiseListChangedEvents = true;
            }
            if (data.Count == total)
            {
                return string.Empty;
            }
            return string.Format("{0} of {1} records found", data.Count, total);
        }
    }
}
