/*
 * Extends the WinForms DataGridView with a right-click menu for cut, copy, paste and a numeric
 * offset dialog, and with blue or black coloring of modified cells. Each menu handler writes cell
 * values directly. Before each write it sets LastChange to mark that write as a lone change or as
 * the start, middle or end of a multi-cell block. The undo and redo handlers replay UndoOperation
 * records from a ten-entry UndoBuffer onto the grid and tag LastChange with undo or redo states,
 * which LastChangeIsData reports as non-data. Cell lookups go through Cell, which returns null for
 * out-of-range positions, so writes past the grid edge are dropped.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;


using System.Data;								// Dataset classes.
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;		// log class.

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor
{
    internal class GridView : DataGridView
    {
        /// <summary>
        /// Single-write states are 1 to 3, and multi-cell states are grouped by tens: data blocks
        /// 11 to 13, undo block 21, redo block 31.
        /// </summary>
        private const int LASTCHANGE_NONE = 0;
        private const int LASTCHANGE_DATA_SINGLE = 1;
        private const int LASTCHANGE_UNDO_SINGLE = 2;
        private const int LASTCHANGE_REDO_SINGLE = 3;

        private const int LASTCHANGE_DATA_BLOCK_START = 11;
        private const int LASTCHANGE_DATA_BLOCK_IN_PROCESS = 12;
        private const int LASTCHANGE_DATA_BLOCK_END = 13;

        private const int LASTCHANGE_UNDO_BLOCK = 21;

        private const int LASTCHANGE_REDO_BLOCK = 31;

        /// <summary>
        /// Starts at LASTCHANGE_NONE (0) because int fields default to zero.
        /// </summary>
        private int m_nLastChange;

        /// <summary>
        /// Plain wrapper over m_nLastChange; handlers assign it just before each cell write, so the
        /// state describes the write in progress.
        /// </summary>
        private int LastChange
        {
            get
            {
                return m_nLastChange;
            }
            set
            {
                m_nLastChange = value;
            }
        }

        protected ContextMenu m_mnuContextMenu = new ContextMenu();
        private UndoBuffer m_undoBuffer = new UndoBuffer(10); // Initialise with 10 undo-buffers.

        private DataGridViewCellStyle m_CellStyleModified;	// this is the style that will be set when grid values are modified
        private DataGridViewCellStyle m_CellStyleOriginal;	// this is the style that will be set when grid values are modified and then set back to the original value

        private ToolStripMenuItem m_menuItemCut;
        private ToolStripMenuItem m_menuItemCopy;
        private ToolStripMenuItem m_menuItemPaste;
        private ToolStripMenuItem m_menuItemOffsetDlg;

        /// <summary>
        /// DefaultCellStyle is the black style, so cells render black until MarkModified gives them
        /// their own color.
        /// </summary>
        public GridView()
        {
            InitializeComponent();
            InitializeContextMenu();

            // Columns stretch to fill the control width instead of sizing to content.
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

            m_CellStyleModified = new DataGridViewCellStyle();
            m_CellStyleModified.ForeColor = System.Drawing.Color.Blue;

            m_CellStyleOriginal = new DataGridViewCellStyle();
            m_CellStyleOriginal.ForeColor = System.Drawing.Color.Black;

            this.DefaultCellStyle = m_CellStyleOriginal;

            // clean main menu
            this.m_mnuContextMenu = new ContextMenu();
        }

        /// <summary>
        /// Returns false only for the four undo and redo states and true for all others, including
        /// LASTCHANGE_NONE and every data state. This separates writes made by user edits from
        /// writes replayed by undo or redo.
        /// </summary>
        private bool LastChangeIsData()
        {
            if(m_nLastChange == LASTCHANGE_UNDO_SINGLE ||
                m_nLastChange == LASTCHANGE_REDO_SINGLE ||
                m_nLastChange == LASTCHANGE_UNDO_BLOCK ||
                m_nLastChange == LASTCHANGE_REDO_BLOCK )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Changes only the cell's own ForeColor, blue when modified and black otherwise; the
        /// cell's other style settings stay as they are.
        /// </summary>
        public void MarkModified(DataGridViewCell cell, bool modified)
        {
            cell.Style.ForeColor = modified ? m_CellStyleModified.ForeColor : m_CellStyleOriginal.ForeColor;
        }

        /// <summary>
        /// Visits every cell of every row, so the cost grows with rows times columns.
        /// </summary>
        public void MarkAllModified(bool modified)
        {
            foreach (DataGridViewRow row in Rows)
            {
                foreach (DataGridViewCell cell in row.Cells)
                {
                    MarkModified(cell, modified);
                }
            }
        }

        /// <summary>
        /// Returns null when col or row is at or past the column or row count; paste, undo and redo
        /// rely on this to skip positions beyond the grid.
        /// </summary>
        public DataGridViewCell Cell(int col, int row)
        {
            if (col < ColumnCount && row < RowCount)
            {
                return Rows[row].Cells[col];
            }
            else
            {
                return null;
            }
        }

        //
        // initialize context menu
        //
        private void InitializeContextMenu()
        {
            // Cut, Copy and Paste carry Ctrl+X, Ctrl+C and Ctrl+V as shortcut keys; the Offset
            // item has none.
            m_menuItemCut = new ToolStripMenuItem("Cut (Ctrl+X)", null, new EventHandler(ShortcutMenuClickCut), Keys.Control | Keys.X);
            m_menuItemCopy = new ToolStripMenuItem("Copy (Ctrl+C)", null, new EventHandler(ShortcutMenuClickCopy), Keys.Control | Keys.C);
            m_menuItemPaste = new ToolStripMenuItem("Paste (Ctrl+V)", null, new EventHandler(ShortcutMenuClickPaste), Keys.Control | Keys.V);
            m_menuItemOffsetDlg = new ToolStripMenuItem("Offset...", null, new EventHandler(ShortcutMenuClickOffsetDlg));

            m_menuItemCut.DisplayStyle = ToolStripItemDisplayStyle.Text;
            m_menuItemCopy.DisplayStyle = ToolStripItemDisplayStyle.Text;
            m_menuItemPaste.DisplayStyle = ToolStripItemDisplayStyle.Text;

            ContextMenuStrip cms = new ContextMenuStrip();
            cms.Items.Add(m_menuItemCut);
            cms.Items.Add(m_menuItemCopy);
            cms.Items.Add(m_menuItemPaste);
            cms.Items.Add(new ToolStripSeparator());
            cms.Items.Add(m_menuItemOffsetDlg);

            // Assigning the strip to ContextMenuStrip makes it appear on right-click over the
            // grid.
            ContextMenuStrip = cms;
        }

        /// <summary>
        /// Copies the selection to the clipboard first, then overwrites each selected cell with the
        /// text "0".
        /// </summary>
        private void ShortcutMenuClickCut(object sender, EventArgs e)
        {
            ShortcutMenuClickCopy(sender, e);
            // Three selected cells run through START, IN_PROCESS, END, and two run through START
            // then END. A single cell takes the else branch and leaves LastChange unchanged.
            if (SelectedCells.Count > 1)
            {
                for (int nSelectedCell = 0; nSelectedCell < SelectedCells.Count; ++nSelectedCell)
                {
                    // set 'LastChange' accordingly
                    if (nSelectedCell == 0)
                    {
                        LastChange = LASTCHANGE_DATA_BLOCK_START;
                    }
                    else if (nSelectedCell < SelectedCells.Count - 1)
                    {
                        LastChange = LASTCHANGE_DATA_BLOCK_IN_PROCESS;
                    }
                    else
                    {
                        LastChange = LASTCHANGE_DATA_BLOCK_END;
                    }

                    DataGridViewCell cell = SelectedCells[nSelectedCell];
                    if (cell != null)
                    {
                        cell.Value = "0";
                    }
                }
            }
            else if (SelectedCells.Count == 1)
            {
                DataGridViewCell cell = SelectedCells[0];
                if (cell != null)
                {
                    cell.Value = "0";
                }
            }
        }

        private void ShortcutMenuClickCopy(object sender, EventArgs e)
        {
            // Nothing is copied when no cell is selected.
            int nSelectedCells = GetCellCount(DataGridViewElementStates.Selected);
            if(nSelectedCells > 0)
            {
                try
                {
                    // only one cell is selected and being edited, set clipboard to its edited value
                    if (nSelectedCells == 1 && CurrentCell != null && CurrentCell.IsInEditMode)
                    {
                        // EditedFormattedValue holds the uncommitted text in the open editor,
                        // which the cell's committed Value does not yet include.
                        Clipboard.SetDataObject(CurrentCell.EditedFormattedValue);
                    }
                    else
                    {
                        // set clipboard to the matrix of cells
                        DataObject dataObject = GetClipboardContent();
                        // GetClipboardContent follows ClipboardCopyMode, which InitializeComponent
                        // sets to EnableWithoutHeaderText, so headers are left out. When it
                        // returns null, the clipboard is left unchanged.
                        if (dataObject != null)
                        {
                            Clipboard.SetDataObject(dataObject);
                        }
                    }
                }
                catch (ExternalException ex)
                {
                    // Clipboard access failures surface as ExternalException. Both catches only
                    // log, so a failed copy shows nothing to the user, and a cut still goes on to
                    // zero the cells.
                    Internal.LogException(ex);
                }
                catch (Exception ex)
                {
                    Internal.LogException(ex);
                }
            }
        }

        private void ShortcutMenuClickPaste(object sender, System.EventArgs e)
        {
            try
            {

                IDataObject dataObject =
                      Clipboard.GetDataObject();

                // Only text data is handled; any other clipboard content leaves the grid
                // unchanged.
                if (dataObject.GetDataPresent(DataFormats.Text))
                {
                    string str = dataObject.GetData(DataFormats.Text) as string;
                    if(str != null && str.Length > 0 && CurrentCell != null)
                    {
                        // Both start at 9999 and shrink to the smallest column and row index among
                        // the selected cells. The paste therefore anchors at the selection's
                        // top-left corner, even when that corner cell is not itself selected.
                        int x_min = 9999;
                        int y_min = 9999;
                        // search first cell
                        for (int i = 0; i < SelectedCells.Count; ++i)
                        {
                            if (SelectedCells[i].ColumnIndex < x_min)
                            {
                                x_min = SelectedCells[i].ColumnIndex;
                            }
                            if (SelectedCells[i].RowIndex < y_min)
                            {
                                y_min = SelectedCells[i].RowIndex;
                            }
                        }

                        // nColPos/nRowPos is where the current field goes. The _next pair advances
                        // during parsing: after a tab the following field lands one column right,
                        // and after a line break it lands at x_min on the next row.
                        int nColPos = x_min;
                        int nRowPos = y_min;

                        int nColPos_next = x_min;
                        int nRowPos_next = y_min;

                        bool moreText = true;
                        bool isSingleChange = true;

                        string strValue = "";
                        // A line break at the very end closes the last row and starts no new field.
                        if (str.EndsWith("\r\n", StringComparison.Ordinal))
                        {
                            str = str.Substring(0, str.Length - 2);
                        }
                        // Example: "1\t2\r\n3\t4" writes 1 at (x_min, y_min) and 2 one column
                        // right, then 3 and 4 on the next row, starting again at x_min.
                        while (moreText)
                        {
                            // search the str for \t and \r\n chars
                            int nTabLocation = str.IndexOf('\t');
                            int nEnterLocation = str.IndexOf("\r\n");
                            if ((nTabLocation != -1) || (nEnterLocation != -1))
                            {
                                // found one of then in the string
                                bool bTabFound = (nTabLocation != -1);
                                bool bEnterFound = (nEnterLocation != -1);

                                // check which one comes first
                                if (bTabFound && bEnterFound)
                                {
                                    // When both separators are present, the earlier one ends the
                                    // current field.
                                    bTabFound = nTabLocation < nEnterLocation;
                                }

                                if (bTabFound)
                                {
                                    strValue = str.Substring(0, nTabLocation);
                                    // A tab is one character and a line break two, hence +1 here
                                    // and +2 in the line-break branch.
                                    str = str.Substring(nTabLocation + 1);
                                    // isSingleChange stays true only when the text has no tab or
                                    // line break at all, that is, for one value.
                                    isSingleChange = false;
                                    ++nColPos_next;
                                }
                                else
                                {
                                    strValue = str.Substring(0, nEnterLocation);
                                    str = str.Substring(nEnterLocation + 2);
                                    isSingleChange = false;
                                    ++nRowPos_next;
                                    nColPos_next = x_min;
                                }


                            }
                            else
                            {
                                // this is the last field
                                strValue = str;

                                moreText = false;
                            }

                            DataGridViewCell cell = Cell(nColPos, nRowPos);

                            // A single value gives DATA_SINGLE. For several fields, the first
                            // write moves any state other than START or IN_PROCESS to START, later
                            // writes move to IN_PROCESS, and the last field sets END; four fields
                            // give START, IN_PROCESS, IN_PROCESS, END.
                            if (isSingleChange)
                            {
                                LastChange = LASTCHANGE_DATA_SINGLE;
                            }
                            else
                            {
                                if (!moreText)
                                {
                                    LastChange = LASTCHANGE_DATA_BLOCK_END;
                                }
                                else
                                {
                                    if (LastChange == LASTCHANGE_DATA_BLOCK_START)
                                    {
                                        LastChange = LASTCHANGE_DATA_BLOCK_IN_PROCESS;
                                    }
                                    else if (LastChange != LASTCHANGE_DATA_BLOCK_IN_PROCESS)
                                    {
                                        LastChange = LASTCHANGE_DATA_BLOCK_START;
                                    }
                                }
                            }
                            // Fields that fall outside the grid get a null cell and are skipped,
                            // so overflowing text is dropped and no rows or columns are added.
                            if (cell != null)
                            {
                                // show the value on the fields
                                cell.Value = strValue;

                                // if the cell is currently being edited update its content
                                if (cell.IsInEditMode)
                                {
                                    // RefreshEdit reloads the editing control from the new value,
                                    // so the open editor shows the pasted text.
                                    RefreshEdit();
                                }
                            }

                            nColPos = nColPos_next;
                            nRowPos = nRowPos_next;
                        }
                    }
                }
                // Reached only when the paste finishes without an exception; a thrown exception
                // skips this reset and leaves the last block state in place.
                LastChange = LASTCHANGE_NONE;
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
        }

        /// <summary>
        /// A single operation restores one cell. A block restores the cell carried by the operation
        /// itself, then each entry of its UndoOperations list, moving CurrentCell to each cell in
        /// turn.
        /// </summary>
        private void ShortcutMenuClickUndo(object sender, EventArgs e)
        {
            try
            {
                UndoOperation uo = this.m_undoBuffer.Undo();
                if (uo.Type == UndoOperation.UO_SINGLE_OPERATION)
                {
                    System.Windows.Forms.DataGridViewCell cell = Cell(uo.Col, uo.Row);
                    if (cell != null)
                    {
                        // In the single case LastChange is set only when the target cell exists;
                        // otherwise nothing is written.
                        LastChange = LASTCHANGE_UNDO_SINGLE;
                        CurrentCell = cell;
                        cell.Value = uo.Action;
                    }
                }
                else
                {
                    // Set before the first write, so LastChangeIsData reports false for every
                    // value replayed in the block.
                    LastChange = LASTCHANGE_UNDO_BLOCK;
                    System.Windows.Forms.DataGridViewCell cell = Cell(uo.Col, uo.Row);
                    if (cell != null)
                    {
                        CurrentCell = cell;
                        cell.Value = uo.Action;
                    }
                    UndoOperation current = null;
                    for (int i = 0; i < uo.UndoOperations.Count; i++)
                    {
                        current = (UndoOperation)uo.UndoOperations[i];
                        cell = Cell(current.Col, current.Row);
                        if (cell != null)
                        {
                            CurrentCell = cell;
                            cell.Value = current.Action;
                        }
                    }
                }

            }
            catch (System.Exception)
            {
                // Rethrows unchanged, so an exception also skips the reset of LastChange below.
                throw;
            }

            LastChange = LASTCHANGE_NONE;
        }

        /// <summary>
        /// Same flow as the undo handler, with the operation taken from UndoBuffer.Redo and REDO
        /// states written to LastChange.
        /// </summary>
        private void ShortcutMenuClickRedo(object sender, EventArgs e)
        {
            try
            {
                UndoOperation uo = this.m_undoBuffer.Redo();
                if (uo.Type == UndoOperation.UO_SINGLE_OPERATION)
                {
                    System.Windows.Forms.DataGridViewCell cell = Cell(uo.Col, uo.Row);
                    if (cell != null)
                    {
                        LastChange = LASTCHANGE_REDO_SINGLE;
                        CurrentCell = cell;
                        cell.Value = uo.Action;
                    }
                }
                else
                {
                    LastChange = LASTCHANGE_REDO_BLOCK;
                    System.Windows.Forms.DataGridViewCell cell = Cell(uo.Col, uo.Row);
                    if (cell != null)
                    {
                        CurrentCell = cell;
                        cell.Value = uo.Action;
                    }
                    UndoOperation current = null;
                    for (int i = 0; i < uo.UndoOperations.Count; i++)
                    {
                        current = (UndoOperation)uo.UndoOperations[i];
                        cell = Cell(current.Col, current.Row);
                        if (cell != null)
                        {
                            CurrentCell = cell;
                            cell.Value = current.Action;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            LastChange = LASTCHANGE_NONE;
        }

        /// <summary>
        /// Applies the dialog's number to every selected cell and tags the writes as a data block,
        /// in the same START, IN_PROCESS, END order that cut uses.
        /// </summary>
        private void ShortcutMenuClickOffsetDlg(object sender, EventArgs e)
        {
            try
            {
                DlgOffsetSelection dlg = new DlgOffsetSelection();

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    double offset = dlg.Value;

                    for (int nSelectedCell = 0; nSelectedCell < SelectedCells.Count; ++nSelectedCell)
                    {

                        // set 'LastChange' accordingly
                        if (nSelectedCell == 0)
                        {
                            LastChange = LASTCHANGE_DATA_BLOCK_START;
                        }
                        else if (nSelectedCell < SelectedCells.Count - 1)
                        {
                            LastChange = LASTCHANGE_DATA_BLOCK_IN_PROCESS;
                        }
                        else
                        {
                            LastChange = LASTCHANGE_DATA_BLOCK_END;
                        }

                        DataGridViewCell cell = SelectedCells[nSelectedCell];
                        double cell_value = 0;
                        try
                        {
                            cell_value = Convert.ToDouble(cell.Value);
                        }
                        catch (Exception ex)
                        {
                            // nothing to do, it is ok to have exception here
                            Internal.LogException(ex);
                        }


                        // Absolute mode adds the offset: 200 with 10 becomes 210. Percentage mode
                        // scales: 200 with 10 becomes 200 + 200*10/100 = 220, and with -50 becomes
                        // 100.
                        if (dlg.IsOffset)
                        {
                            cell_value += offset;
                        }
                        else
                        {
                            cell_value += cell_value * offset / 100.0;
                        }

                        if (cell != null)
                        {
                            // Written back as text through Convert.ToString, which formats with
                            // the current culture.
                            cell.Value = Convert.ToString(cell_value);
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
        }

        /// <summary>
        /// BeginInit/EndInit and SuspendLayout/ResumeLayout bracket the settings, so the grid
        /// applies them as one batch.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // GridView
            // 
            this.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.ShowEditingIcon = false;
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Empty override without a base call, so RowPostPaint event handlers attached to this grid
        /// are never raised.
        /// </summary>
        protected override void OnRowPostPaint(DataGridViewRowPostPaintEventArgs e)
        {
        }

        /// <summary>
        /// Sets only the row's inherited FormatProvider from the modified style. Because the base
        /// method is not called, RowPrePaint event handlers are not raised.
        /// </summary>
        protected override void OnRowPrePaint(DataGridViewRowPrePaintEventArgs e)
        {
            e.InheritedRowStyle.FormatProvider = m_CellStyleModified.FormatProvider;
        }
    }
}
