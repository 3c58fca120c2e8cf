/*
 * Shows internal log messages in a filterable, auto-colored grid with a toolbar. LogMessages is
 * the entry point: from any thread it posts a copy of the batch, and on the form's own thread it
 * trims and appends rows to a DataTable. A BindingSource sits between that table and the grid, so
 * the debug toggle only changes the BindingSource filter and never deletes rows. The message
 * counter and the optional scroll-to-bottom run after each change to the rows or the filter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.DataGrid;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using System.Runtime.InteropServices;
using Logging = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.Logging;

namespace DRAVEVIO.Robotics.Paint.RobView.InternalPlugins
{
    [PluginInfo("Internal Log 2", "System Tools",
        "Resources.Bitmap.InternalLog48.png",
        "Resources.Bitmap.control_panel.png",
        Vendors.None, CreationData.BuiltIn)]
    public partial class InternalLogGridForm : PluginBase
    {
        #region Fields

        private const int WM_VSCROLL = 0x115;

        /// <summary>
        /// Holds every row ever logged, up to the trim limit, including rows the filter hides; save
        /// and clear act on this table.
        /// </summary>
        private DataTable internalLogTable;
        private BindingSource bindingSource = new BindingSource();
        private bool showLastMessage = false;
        /// <summary>
        /// Sent as the scroll request code with WM_VSCROLL so the grid moves to its last row.
        /// </summary>
        private IntPtr SB_BOTTOM = new IntPtr(7);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        #endregion

        #region Constructor
        public InternalLogGridForm()
        {
            // Needed by the designer.
            InitializeComponent();
            
            // This line forces the window to create the underlying handle,
            // which prevents InvokeRequired from returning false when called
            // from a different thread.
            IntPtr handle = Handle;

            // Create the data table and initial values.
            this.internalLogTable = InternalLogGridController.CreateTable();
            this.bindingSource.DataSource = this.internalLogTable;
            dgvInternalLog.AlternatingRowsDefaultCellStyle.BackColor = Color.Beige;
            dgvInternalLog.CellFormatting += new DataGridViewCellFormattingEventHandler(dgvInternalLog_CellFormatting);
            // Binding goes through bindingSource rather than the table directly, so that setting
            // Filter in chkShowDebugMsg_click changes which rows the grid shows.
            dgvInternalLog.DataSource = this.bindingSource;

            //Improve performance
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            this.DoubleBuffered = true;

            // Starts the label at zero before any message arrives.
            DisplayMessageCounter(0);
        }
        #endregion

        #region Properties
        protected bool ShowDebugMessages
        {
            get
            {
                return this.chkShowDebugMsg.Checked;
            }
        }
        #endregion Properties

        protected override void OnPluginInit()
        {
            Plugin.Menu = toolStrip;
            // Runs the toggle handler once so the initial unchecked state takes effect: rows with
            // severity 8 are filtered out from the start.
            chkShowDebugMsg_click(this, null);
        }

        void dgvInternalLog_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Negative RowIndex means a header cell, and an empty severity cell has nothing to
            // match, so both keep the default style.
            if (e.RowIndex < 0 || dgvInternalLog[0, e.RowIndex].Value == null)
                return;
            // Column 0 is the Severity column, and it is read for every cell of the row, so the
            // whole row gets one color. For example, severity 4 turns all four cells DarkRed, and
            // any value not listed keeps the default color.
            int severity = (int)dgvInternalLog[0, e.RowIndex].Value;
            switch (severity)
            {
                case 8:
                    e.CellStyle.ForeColor = Color.Green;
                    break;
                case 1:
                    e.CellStyle.ForeColor = Color.Blue;
                    break;
                case 2:
                    e.CellStyle.ForeColor = Color.LightSalmon;
                    break;
                case 4:
                    e.CellStyle.ForeColor = Color.DarkRed;
                    break;
            }
        }

        /// <summary>
        /// This method is called by events to write information in the InternalLogSeverityGrid object. 
        /// </summary>
        /// <param name="messages">Data to display.</param>
        public void LogMessages(List<MsgType> messages)
        {
            if (this.InvokeRequired)
            {
                // The batch is copied before it is queued, so a caller that reuses or clears its
                // list after this call returns does not change what gets logged.
                List<MsgType> pending = new List<MsgType>(messages);
                this.BeginInvokeCheckDisposed(() => LogMessages(pending));
                return;
            }

            DataRow[] oldestRows = null;
            int rowIndex = 0;

            if (this.internalLogTable != null)
            {
                // Trimming runs before the new batch is added. For example, with 2501 rows the 500
                // oldest by TimeStamp are removed, leaving 2001, and then the batch is appended,
                // so the table can briefly hold more than 2500 rows.
                if (this.internalLogTable.Rows.Count > 2500)
                {
                    oldestRows = this.internalLogTable.Select(null, "TimeStamp ASC");
                    for (rowIndex = 0; rowIndex < 500; rowIndex++)
                        this.internalLogTable.Rows.Remove(oldestRows[rowIndex]);
                }

                foreach (var msg in messages)
                    this.internalLogTable.Rows.Add(new object[] { msg.severity, msg.timestamp, msg.source, msg.message });

                // Counts the grid's rows, which are the rows left after the filter, not the
                // table's total.
                DisplayMessageCounter(this.dgvInternalLog.Rows.Count);

                if (this.showLastMessage)
                    this.dgvInternalLog.BeginInvokeCheckDisposed(() =>
                    {
                        // The scroll is queued, so the grid may have been disposed by the time it
                        // runs.
                        if (!this.dgvInternalLog.IsDisposed)
                        {
                            DoAutoScroll();
                            this.dgvInternalLog.Refresh();
                        }
                    });
            }
        }

        /// <summary>
        /// This method displays the number of message entries in the data table that 
        /// is assigned to the InternalLogSeverityGrid object. The value is displayed on the "# Message" label. 
        /// </summary>
        /// <param name="numberOfMessages">the number of messages</param>
        private void DisplayMessageCounter(int numberOfMessages)
        {
            this.BeginInvokeCheckDisposed(() =>
                this.lblNumberOfMessages.Text = "# Messages = " + numberOfMessages.ToString());
        }

        /// <summary>
        /// This Method scrolls the data grid to the last message of the data table.
        /// </summary>
        private void DoAutoScroll()
        {
            //Scroll in log to the last message. Get the scroll bar sontrol out of the data grid
            //and pass it scroll to end messages
            try
            {
                // Checks every child control, because the grid exposes its vertical scrollbar only
                // as one of its children.
                for (int control = 0; control < this.dgvInternalLog.Controls.Count; control++)
                {
                    if (this.dgvInternalLog.Controls[control] is VScrollBar)
                    {
                        SendMessage(this.dgvInternalLog.Handle, WM_VSCROLL, SB_BOTTOM, this.dgvInternalLog.Controls[control].Handle);
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                //Do not use this Exception since it never happens
            }
        }

        private void btnSaveLog_Click(object sender, EventArgs e)
        {
            InternalLogGridController.SaveLog(internalLogTable);
        }

        private void btnShowLastMessage_Click(object sender, EventArgs e)
        {
            // CheckOnClick has already flipped Checked by the time this runs, so the flag follows
            // the button's new state.
            this.showLastMessage = this.btnShowLastMessage.Checked;

            if (this.showLastMessage == true)
                DoAutoScroll();
        }

        private void btnClearLog_Click(object sender, EventArgs e)
        {
            // Only the table is emptied; the counter label keeps its old value until the next
            // batch or the next toggle.
            this.internalLogTable.Clear();
        }

        private void chkShowDebugMsg_click(object sender, EventArgs e)
        {
            try
            {
                if (this.ShowDebugMessages)
                {
                    if (this.bindingSource.Filter != null)
                    {
                        // Showing debug messages removes the severity-8 clause from the filter
                        // text, which may leave an empty filter string.
                        this.bindingSource.Filter = this.bindingSource.Filter.Replace("[Severity]<>'8'", "");
                    }
                }
                else
                {
                    // Hiding debug messages replaces the whole filter with the single clause,
                    // unless the clause is already present.
                    if (this.bindingSource.Filter == null || !this.bindingSource.Filter.Contains("[Severity]<>'8'"))
                    {
                        this.bindingSource.Filter = "[Severity]<>'8'";
                    }
                }
                DisplayMessageCounter(this.dgvInternalLog.Rows.Count);

                if (this.showLastMessage == true)
                    DoAutoScroll();
            }
            catch (InvalidOperationException ex)
            {
                // Errors from applying the filter are logged and the grid keeps its previous view.
                Logger.Internal.LogException(ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components is only disposed when it was created; the designer code leaves it null.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
