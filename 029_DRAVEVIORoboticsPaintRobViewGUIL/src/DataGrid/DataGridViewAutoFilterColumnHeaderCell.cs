using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.DataGrid
{
    /// <summary>
    /// Auto-filter header whose choices are the distinct values of its column, as the cells show
    /// them, among the rows that the other columns' filters let through.
    /// </summary>
    public class DataGridViewAutoFilterColumnHeaderCell : AbstractDataGridViewAutoFilterColumnHeaderCell
    {
        public DataGridViewAutoFilterColumnHeaderCell()
        {
        }

        public override object Clone()
        {
            DataGridViewAutoFilterColumnHeaderCell clone = (DataGridViewAutoFilterColumnHeaderCell)base.Clone();
            clone.FilteringEnabled = FilteringEnabled;
            clone.AutomaticSortingEnabled = AutomaticSortingEnabled;
            clone.DropDownListBoxMaxLines = DropDownListBoxMaxLines;
            return clone;
        }

        protected override void PopulateFilters()
        {
            m_filters.Clear();
            BindingSource data = DataGridView == null ? null : DataGridView.DataSource as BindingSource;
            if (data == null)
            {
                return;
            }

            data.RaiseListChangedEvents = false;
            string filter = data.Filter;
            data.Filter = FilterWithoutCurrentColumn(filter);

            bool blanks = false;
            ArrayList values = new ArrayList();
            foreach (object item in data)
            {
                PropertyDescriptor property = TypeDescriptor.GetProperties(item).Find(OwningColumn.DataPropertyName, true);
                object value = property == null ? null : property.GetValue(item);
                if (value == null || value == DBNull.Value || value.ToString().Length == 0)
                {
                    blanks = true;
                }
                else if (!values.Contains(value))
                {
                    values.Add(value);
                }
            }

            data.Filter = filter;
            data.RaiseListChangedEvents = true;

            values.Sort();
            string format = OwningColumn.DefaultCellStyle.Format;
            foreach (object value in values)
            {
                IFormattable formattable = value as IFormattable;
                string key = !string.IsNullOrEmpty(format) && formattable != null
                    ? formattable.ToString(format, null)
                    : value.ToString();
                if (!m_filters.Contains(key))
                {
                    m_filters.Add(key, FilterText(value));
                }
            }

            m_filters.Insert(0, "(All)", null);
            if (blanks && values.Count > 0)
            {
                m_filters.Add("(Blanks)", null);
                m_filters.Add("(NonBlanks)", null);
            }
        }
    }
}
