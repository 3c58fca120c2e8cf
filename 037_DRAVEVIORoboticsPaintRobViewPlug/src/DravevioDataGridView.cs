/*
 * Presents event-log message rows in a read-only, single-selection grid. Its fixed set of nine
 * columns is created in code rather than generated from the data source. Severity and category use
 * the custom image and category columns, and four other visible columns use auto-filter text
 * columns. The id, body and status columns stay bound but hidden. Cell formatting, the gray-out
 * rule and the selected-row getters all cast each row to a DataRowView over
 * EventLogTDS.EventLogMessageRow. GrayOutRows keeps this grid and the category column in step.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.DataGrid;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogCommon.Columns;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogCommon
{
    public class DravevioDataGridView : DataGridView
    {
        /// <summary>
        /// The columns are kept as fields so GrayOutRows and SetSortOnTimestamp can reach them
        /// after construction.
        /// </summary>
        private DataGridViewAutoFilterTextBoxColumn sourceDataGridViewTextBoxColumn;
        private DataGridViewAutoFilterTextBoxColumn titleDataGridViewTextBoxColumn;
        private DataGridViewAutoFilterTextBoxColumn numberDataGridViewTextBoxColumn;
        private DataGridViewAutoFilterTextBoxColumn timeStampDataGridViewTextBoxColumn;
        private SeverityImageColumn severityDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn eventLogMessageIdDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn bodyDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn statusDataGridViewTextBoxColumn;
        private CategoryColumn categoryDataGridViewTextBoxColumn;
        /// <summary>
        /// Defaults to true, the same as CategoryColumn's own flag.
        /// </summary>
        private bool m_grayOutRows = true;

        public DravevioDataGridView()
        {
            // This one style object is used only by the time stamp column.
            DataGridViewCellStyle dataGridViewCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            // The columns are created first, then the grid is configured and the columns are
            // added, and only then are each column's binding and captions set.
            this.severityDataGridViewTextBoxColumn = new DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogCommon.Columns.SeverityImageColumn();
            this.timeStampDataGridViewTextBoxColumn = new DRAVEVIO.Robotics.Paint.RobView.GUILibrary.DataGrid.DataGridViewAutoFilterTextBoxColumn();
            this.numberDataGridViewTextBoxColumn = new DRAVEVIO.Robotics.Paint.RobView.GUILibrary.DataGrid.DataGridViewAutoFilterTextBoxColumn();
            this.titleDataGridViewTextBoxColumn = new DRAVEVIO.Robotics.Paint.RobView.GUILibrary.DataGrid.DataGridViewAutoFilterTextBoxColumn();
            this.sourceDataGridViewTextBoxColumn = new DRAVEVIO.Robotics.Paint.RobView.GUILibrary.DataGrid.DataGridViewAutoFilterTextBoxColumn();
            this.categoryDataGridViewTextBoxColumn = new DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogCommon.Columns.CategoryColumn();
            this.eventLogMessageIdDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.bodyDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.statusDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();

            // Users cannot add, delete or resize rows, and with no new-row placeholder every row
            // is bound to a data record.
            this.AllowUserToAddRows = false;
            this.AllowUserToDeleteRows = false;
            this.AllowUserToResizeRows = false;
            // Turning off auto-generation keeps the grid to the columns added below, whatever
            // properties the bound rows expose.
            this.AutoGenerateColumns = false;
            // Fill stretches the visible columns across the whole width of the grid.
            this.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            // The array order is the display order: severity, time stamp, number, title, source
            // and category, then the three hidden columns.
            this.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.severityDataGridViewTextBoxColumn,
            this.timeStampDataGridViewTextBoxColumn,
            this.numberDataGridViewTextBoxColumn,
            this.titleDataGridViewTextBoxColumn,
            this.sourceDataGridViewTextBoxColumn,
            this.categoryDataGridViewTextBoxColumn,
            this.eventLogMessageIdDataGridViewTextBoxColumn,
            this.bodyDataGridViewTextBoxColumn,
            this.statusDataGridViewTextBoxColumn});
            // Editing can only be started from code, and ReadOnly below blocks it for every cell
            // as well.
            this.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.Location = new System.Drawing.Point(0, 25);
            // Only one full row is selected at a time, so SelectedRows holds at most one row,
            // which the selected-row getters read at index 0.
            this.MultiSelect = false;
            this.ReadOnly = true;
            // Without row headers, the severity icon is the leftmost column.
            this.RowHeadersVisible = false;
            this.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.Size = new System.Drawing.Size(800, 600);
            this.TabIndex = 1;
            // 
            // severityDataGridViewTextBoxColumn
            // 
            this.severityDataGridViewTextBoxColumn.DataPropertyName = "Severity";
            this.severityDataGridViewTextBoxColumn.HeaderText = "Severity";
            this.severityDataGridViewTextBoxColumn.Name = "severityDataGridViewTextBoxColumn";
            this.severityDataGridViewTextBoxColumn.ReadOnly = true;
            this.severityDataGridViewTextBoxColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // Starts narrow because the column shows only an icon.
            this.severityDataGridViewTextBoxColumn.Width = 32;
            // 
            // timeStampDataGridViewTextBoxColumn
            // 
            this.timeStampDataGridViewTextBoxColumn.DataPropertyName = "TimeStamp";
            // "G" formats the time stamp as a general date with long time, and a null NullValue
            // leaves a missing time stamp blank.
            dataGridViewCellStyle.Format = "G";
            dataGridViewCellStyle.NullValue = null;
            this.timeStampDataGridViewTextBoxColumn.DefaultCellStyle = dataGridViewCellStyle;
            this.timeStampDataGridViewTextBoxColumn.HeaderText = "TimeStamp";
            this.timeStampDataGridViewTextBoxColumn.Name = "timeStampDataGridViewTextBoxColumn";
            this.timeStampDataGridViewTextBoxColumn.ReadOnly = true;
            this.timeStampDataGridViewTextBoxColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // numberDataGridViewTextBoxColumn
            // 
            this.numberDataGridViewTextBoxColumn.DataPropertyName = "Number";
            this.numberDataGridViewTextBoxColumn.HeaderText = "Number";
            this.numberDataGridViewTextBoxColumn.Name = "numberDataGridViewTextBoxColumn";
            this.numberDataGridViewTextBoxColumn.ReadOnly = true;
            this.numberDataGridViewTextBoxColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // titleDataGridViewTextBoxColumn
            // 
            this.titleDataGridViewTextBoxColumn.DataPropertyName = "Title";
            this.titleDataGridViewTextBoxColumn.HeaderText = "Title";
            this.titleDataGridViewTextBoxColumn.Name = "titleDataGridViewTextBoxColumn";
            this.titleDataGridViewTextBoxColumn.ReadOnly = true;
            this.titleDataGridViewTextBoxColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // sourceDataGridViewTextBoxColumn
            // 
            this.sourceDataGridViewTextBoxColumn.DataPropertyName = "Source";
            this.sourceDataGridViewTextBoxColumn.HeaderText = "Source";
            this.sourceDataGridViewTextBoxColumn.Name = "sourceDataGridViewTextBoxColumn";
            this.sourceDataGridViewTextBoxColumn.ReadOnly = true;
            this.sourceDataGridViewTextBoxColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // categoryDataGridViewTextBoxColumn
            // 
            this.categoryDataGridViewTextBoxColumn.DataPropertyName = "Category";
            this.categoryDataGridViewTextBoxColumn.HeaderText = "Category";
            this.categoryDataGridViewTextBoxColumn.Name = "categoryDataGridViewTextBoxColumn";
            this.categoryDataGridViewTextBoxColumn.ReadOnly = true;
            this.categoryDataGridViewTextBoxColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // eventLogMessageIdDataGridViewTextBoxColumn
            // 
            this.eventLogMessageIdDataGridViewTextBoxColumn.DataPropertyName = "EventLogMessageId";
            this.eventLogMessageIdDataGridViewTextBoxColumn.HeaderText = "EventLogMessageId";
            this.eventLogMessageIdDataGridViewTextBoxColumn.Name = "eventLogMessageIdDataGridViewTextBoxColumn";
            this.eventLogMessageIdDataGridViewTextBoxColumn.ReadOnly = true;
            // Stays bound but is not displayed, like the body and status columns below.
            this.eventLogMessageIdDataGridViewTextBoxColumn.Visible = false;
            // 
            // bodyDataGridViewTextBoxColumn
            // 
            this.bodyDataGridViewTextBoxColumn.DataPropertyName = "Body";
            this.bodyDataGridViewTextBoxColumn.HeaderText = "Body";
            this.bodyDataGridViewTextBoxColumn.Name = "bodyDataGridViewTextBoxColumn";
            this.bodyDataGridViewTextBoxColumn.ReadOnly = true;
            this.bodyDataGridViewTextBoxColumn.Visible = false;
            // 
            // statusDataGridViewTextBoxColumn
            // 
            this.statusDataGridViewTextBoxColumn.DataPropertyName = "Status";
            this.statusDataGridViewTextBoxColumn.HeaderText = "Status";
            this.statusDataGridViewTextBoxColumn.Name = "statusDataGridViewTextBoxColumn";
            this.statusDataGridViewTextBoxColumn.ReadOnly = true;
            this.statusDataGridViewTextBoxColumn.Visible = false;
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
                // Passes the flag on to the category column, whose cells apply it while formatting
                // themselves.
                this.m_grayOutRows = value;
                this.categoryDataGridViewTextBoxColumn.GrayOutRows = value;
            }
        }

        /// <summary>
        /// Handle the change to colour even rows the lightest shade of yellow and
        /// messages that have been acknowledged as gray.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            // Negative indexes belong to the header row, which keeps its default formatting.
            if (e.RowIndex < 0 || this.Rows.Count < e.RowIndex)
            {
                return;
            }
            else
            {
                // Colour every second row the lightest shade of yellow
                // and any acknowledged message gray.
                if (e.RowIndex % 2 == 0)
                {
                    // Zero-based even rows, that is the first, third and fifth rows on screen, get
                    // the yellow background.
                    e.CellStyle.BackColor = Color.LightYellow;
                }
                // The bound item must be a DataRowView over an EventLogMessageRow. When the flag
                // is on and its Status equals the Read state of EventLogMessageState, the text is
                // grayed.
                if (this.m_grayOutRows && ((EventLogTDS.EventLogMessageRow)(((DataRowView)this.Rows[e.RowIndex].DataBoundItem).Row)).Status == (int)EventLogMessageState.Read)
                {
                    e.CellStyle.ForeColor = Color.Gray;
                }
            }
        }

        public int GetSelectedRowsNumber()
        {
            try
            {
                // With no selection, SelectedRows[0] throws; the exception is logged and 0 is
                // returned, so 0 also stands for no selected row.
                return ((EventLogTDS.EventLogMessageRow)(((DataRowView)this.SelectedRows[0].DataBoundItem).Row)).Number;
            }
            catch (Exception e)
            {
                RobView.PluginAPI.Logger.Internal.LogException(e);
                return 0;
            }
        }


        public string GetSelectedRowsBody()
        {
            try
            {
                // Uses the same lookup as GetSelectedRowsNumber; on failure the exception is
                // logged and an empty string is returned.
                return ((EventLogTDS.EventLogMessageRow)(((DataRowView)this.SelectedRows[0].DataBoundItem).Row)).Body;
            }
            catch (Exception e)
            {
                RobView.PluginAPI.Logger.Internal.LogException(e);
                return "";
            }
        }

        public void SetSortOnTimestamp()
        {
            // Descending order puts the latest time stamps first.
            this.Sort(this.timeStampDataGridViewTextBoxColumn, System.ComponentModel.ListSortDirection.Descending);
        }
    }
}
