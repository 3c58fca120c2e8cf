/*
 * Supplies the filter drop-down for the category column by building its list of choices from the
 * rows the grid is bound to. PopulateFilters briefly lifts this column's own filter and gathers
 * the distinct category values from the rows that remain. It sorts them and keys each one by its
 * Category enum name, with the numeric value as the filter text. It then restores the filter and
 * adds the (All) entry, plus (Blanks) and (NonBlanks) when the rows hold both kinds. The copy
 * constructor carries the header settings across clones.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Reflection;
using System.ComponentModel;
using System.Globalization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using EventLog = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.DataGrid;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogCommon.Columns
{
    public class CategoryColumnHeader : AbstractDataGridViewAutoFilterColumnHeaderCell
    {
        /// <summary>
        /// Copies the common header-cell properties from the cell being replaced. The filter
        /// settings and the drop-down padding offset are copied only when that cell is itself a
        /// CategoryColumnHeader.
        /// </summary>
        public CategoryColumnHeader(DataGridViewColumnHeaderCell oldHeaderCell)
            : base()
        {
            this.ContextMenuStrip = oldHeaderCell.ContextMenuStrip;
            this.ErrorText = oldHeaderCell.ErrorText;
            this.Tag = oldHeaderCell.Tag;
            this.ToolTipText = oldHeaderCell.ToolTipText;
            this.Value = oldHeaderCell.Value;
            this.ValueType = oldHeaderCell.ValueType;
            if (oldHeaderCell.HasStyle)
            {
                this.Style = oldHeaderCell.Style;
            }

            CategoryColumnHeader me = oldHeaderCell as CategoryColumnHeader;

            if (me != null)
            {
                this.FilteringEnabled = me.FilteringEnabled;
                this.AutomaticSortingEnabled = me.AutomaticSortingEnabled;
                this.DropDownListBoxMaxLines = me.DropDownListBoxMaxLines;
                m_currentDropDownButtonPaddingOffset = me.m_currentDropDownButtonPaddingOffset;
            }
        }

        public CategoryColumnHeader()
            : base()
        {
            // Allow parameterless constructor to enable cloning.
        }

        public override object Clone()
        {
            return new CategoryColumnHeader(this);
        }

        protected override void PopulateFilters()
        {
            if (this.DataGridView == null)
            {
                return;
            }

            // The grid's DataSource must be a BindingSource. List-changed events are switched off
            // while its filter is altered so the grid does not refresh during the scan.
            BindingSource dataSource = this.DataGridView.DataSource as BindingSource;

            dataSource.RaiseListChangedEvents = false;

            string filter = dataSource.Filter;
            // Dropping this column's own condition lets the list offer every category still
            // present under the filters of the other columns.
            dataSource.Filter = this.FilterWithoutCurrentColumn(filter);

            m_filters.Clear();

            bool blankFilter = false;
            bool nonBlankFilter = false;
            ArrayList filterList = new ArrayList(dataSource.Count);

            foreach (object item in dataSource)
            {
                // Determine the filter value
                object filterValue = null;
                // The value is found by matching the column's DataPropertyName without regard to
                // case. The type descriptor is used when the item supplies one, as a DataRowView
                // does, and public instance properties are used otherwise.
                ICustomTypeDescriptor icsProperties = item as ICustomTypeDescriptor;

                if (icsProperties != null)
                {
                    PropertyDescriptorCollection properties = icsProperties.GetProperties();

                    foreach (PropertyDescriptor property in properties)
                    {
                        if (string.Compare(this.OwningColumn.DataPropertyName, property.Name, true, CultureInfo.InvariantCulture) == 0)
                        {
                            filterValue = property.GetValue(item);
                            break;
                        }
                    }
                }
                else
                {
                    PropertyInfo[] properties = item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

                    foreach (PropertyInfo property in properties)
                    {
                        if (string.Compare(this.OwningColumn.DataPropertyName, property.Name, true, CultureInfo.InvariantCulture) == 0)
                        {
                            filterValue = property.GetValue(item, null);
                            break;
                        }
                    }
                }

                // Null and DBNull only record that blank values exist; every other value is kept
                // once.
                if (filterValue == null || filterValue == DBNull.Value)
                {
                    blankFilter = true;
                }
                else
                {
                    if (!filterList.Contains(filterValue))
                    {
                        filterList.Add(filterValue);
                    }
                }
            }

            // Sorts the boxed values by their own ordering, so integer categories are listed in
            // numeric order.
            filterList.Sort();

            foreach (object item in filterList)
            {
                string itemString = null;

                // Each value is shown by its Category name and filtered by its numeric text; for
                // example, a value of 3 is stored with filter text "3" under the name that the
                // enum gives to 3.
                itemString = ((EventLog.Category)item).ToString();

                if (string.IsNullOrEmpty(itemString))
                {
                    blankFilter = true;
                }
                else if (!m_filters.Contains(itemString))
                {
                    nonBlankFilter = true;
                    m_filters.Add(itemString, item.ToString());
                }
            }

            // Puts back the filter that was active before the scan.
            if (filter != null)
            {
                dataSource.Filter = filter;
            }

            dataSource.RaiseListChangedEvents = true;
            // Insert at the very beginning so that this will overwrite
            // any value of (All) in the underlying collection.
            m_filters.Insert(0, "(All)", null);

            // (Blanks) and (NonBlanks) are offered only when the rows hold both blank and
            // non-blank categories.
            if (blankFilter)
            {
                if (nonBlankFilter)
                {
                    m_filters.Add("(Blanks)", null);
                    m_filters.Add("(NonBlanks)", null);
                }
            }
        }
    }
}
