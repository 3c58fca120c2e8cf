/*
 * Lays out one tile per machine of the active cell on a rows-by-columns grid, with an optional
 * vertical name strip on the left, and lets tiles be dragged into empty slots. SetActiveCell swaps
 * the cell and its layout-change subscription, then UpdateCell rebuilds every tile from the
 * layout's stored machine locations. CalculateCellSize derives the cell size from the control size
 * and moves existing tiles. It runs on resize and whenever rows, columns or the name strip change.
 * Tile clicks reach OnMachineSelectedChange only for tiles added while Selectable was true. A
 * successful drop writes the new column and row into the machine's location entry and raises
 * OnRelocated.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

namespace DRAVEVIO.Robotics.Paint.RobView.DefaultSelectors.Machine
{
	public class GridPanel : UserControl
	{
        public delegate void RelocateDelegate();
        public event RelocateDelegate OnRelocated;
        public event MachineSelectedChangeDelegate OnMachineSelectedChange;

        /// <summary>
        /// Pixel width of the name strip; it shifts every grid and tile x coordinate, but only
        /// while m_showName is true.
        /// </summary>
        int m_NamePanelWidth = 15;
        int m_rows = 4;
        int m_columns = 4;

        /// <summary>
        /// Pixel size of one grid cell; the 100x100 start value holds only until the first
        /// CalculateCellSize.
        /// </summary>
        Size m_cellSize = new Size(100, 100);

        private ICell m_ActiveCell;       

        bool m_showGrid = true;
        bool m_showName = true;
        string m_panelText = "GridPanel";
                
        Pen m_GridLinePen = Pens.DarkGray;

        /// <summary>
        /// MachineGUI reads this on mouse down to decide whether pressing on a tile may start a
        /// drag.
        /// </summary>
        bool m_AllowRelocate;
        public bool AllowRelocate
        {
            get { return m_AllowRelocate; }
            set { m_AllowRelocate = value; }
        }

        /// <summary>
        /// Read when tiles are added, removed or cleared, so changing it does not rewire handlers
        /// on tiles that already exist.
        /// </summary>
        bool m_Selectable;

        public bool Selectable
        {
            get { return m_Selectable; }
            set { m_Selectable = value; }
        }

        public GridPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Caps each side at 48 and subtracts 2; for example, a 100x30 cell gives 46x28.
        /// </summary>
        private Size ControlSize
        {
            get
            {
                Size s = new Size(m_cellSize.Width >= 48 ? 48 : m_cellSize.Width, m_cellSize.Height >= 48 ? 48 : m_cellSize.Height);
                s.Width -= 2;
                s.Height -= 2;
                return s;
            }
        }

        /// <summary>
        /// Sets the active cell
        /// </summary>
        /// <param name="activeCell">The active cell</param>
        public void SetActiveCell(ICell activeCell)
        {
            // Setting the same cell again returns early, so there is no rebuild and no second
            // layout subscription.
            if (m_ActiveCell == activeCell)
                return;
            // The old cell's layout is unhooked before the switch so that it stops resizing this
            // panel.
            if (m_ActiveCell != null)
                m_ActiveCell.Layout.OnLayoutChanged -= Layout_OnLayoutChanged;
            m_ActiveCell = activeCell;
            UpdateCell();
            if(m_ActiveCell != null)
                m_ActiveCell.Layout.OnLayoutChanged += Layout_OnLayoutChanged;
        }

        /// <summary>
        /// update the active cell controls
        /// </summary>
        public void UpdateCell()
        {
            // The whole rebuild is passed as a delegate to InvokeIfNeeded: old tiles are disposed,
            // remaining handlers are unhooked, then rows and columns come from the layout before
            // tiles are placed, so AddControl's bounds check and cell size use the new counts.
            this.InvokeIfNeeded(delegate
            {
                // Disposing a child removes it from Controls, so the children are walked from a
                // copy.
                foreach (Control c in this.Controls.Cast<Control>().ToList())
                {
                    c.Dispose();
                }
                Clear();
                if (m_ActiveCell != null)
                {
                    PanelText = m_ActiveCell.Name;
                    // Each of these setters recalculates the cell size and invalidates.
                    Rows = m_ActiveCell.Layout.Rows;
                    Columns = m_ActiveCell.Layout.Columns;

                    int col, row;
                    foreach (IMachine machine in m_ActiveCell.Machines)
                    {
                        // A machine with no stored location is placed at column 0, row 0.
                        GetMachineLocation(machine, out col, out row);
                        CreateMachineGUI(machine, row, col);
                    }
                }
                else
                    Logger.Internal.LogWarningMessage("PlantStructure", "No active cell has been set");
            });
        }

        /// <summary>
        /// Raised by the active cell's layout; unlike UpdateCell it creates no tiles and only
        /// resizes the grid and moves existing tiles to their stored slots.
        /// </summary>
        private void Layout_OnLayoutChanged()
        {
            Columns = m_ActiveCell.Layout.Columns;
            Rows = m_ActiveCell.Layout.Rows;           
            CalculateCellSize();
            Invalidate();
        }

        /// <summary>
        /// A missing dictionary entry gives 0 for both outputs.
        /// </summary>
        private void GetMachineLocation(IMachine machine, out int col, out int row)
        {
            col = m_ActiveCell.Layout.MachineLocations.ContainsKey(machine) ? m_ActiveCell.Layout.MachineLocations[machine].Column : 0;
            row = m_ActiveCell.Layout.MachineLocations.ContainsKey(machine) ? m_ActiveCell.Layout.MachineLocations[machine].Row : 0;
        }

        private void CreateMachineGUI(IMachine machine, int row, int col)
        {
            MachineGUI control = new MachineGUI(machine);
            // The selection gradient is drawn only on panels that were selectable when the tile
            // was created.
            control.DrawSelected = Selectable;
            AddControl(control, row, col);
        }

        private void AddControl(MachineGUI control, int row, int column)
        {
            // Only the upper bounds are checked; for example, row 5 in a 4-row grid is moved to
            // (0,0), even if another tile already sits there.
            if (row >= m_rows || column >= m_columns)
            {
                Logger.Internal.LogWarningMessage("GridPanel", "Invalid column or Row (Machine: {0}, row = {1}, column = {2})\nRepositioned to (0,0)", control.Machine.Name, row.ToString(), column.ToString());
                row = 0;
                column = 0;
            }
            // SetControlLocation, called next, replaces this size with the cell size minus 6.
            control.Size = ControlSize;
            control.BackgroundImageLayout = this.BackgroundImageLayout;
            SetControlLocation(control, row, column);

            Controls.Add(control);
            // The forwarding handler is attached only while the panel is selectable.
            if(m_Selectable)
            {
                control.MachineSelectedChange += new MachineSelectedChangeDelegate(control_MachineSelectedChange);
            }
        }

        void control_MachineSelectedChange(object sender, IMachine machine)
        {
            if (OnMachineSelectedChange != null)
            {
                OnMachineSelectedChange(sender, machine);
            }
        }

        /// <summary>
        /// Example: with a 100x100 cell the tile is 94x94 and x = y = 3, so column 1, row 2 with a
        /// 15-pixel name strip lands at (100+3+2+15, 200+3+2) = (120, 205).
        /// </summary>
        private void SetControlLocation(MachineGUI control, int row, int column)
        {
            control.Size = new Size(m_cellSize.Width - 6, m_cellSize.Height - 6);

            int y = (m_cellSize.Height - control.Height) / 2;
            int x = (m_cellSize.Width - control.Width) / 2;

            control.Location = new Point((column * m_cellSize.Width) + x + 2 + (m_showName ? m_NamePanelWidth : 0), (row * m_cellSize.Height) + y + 2);
        }


        /// <summary>
        /// Inverse of the placement above: X = 120 with a 15-pixel strip gives (120-2-15)/100 = 1.
        /// A point inside the strip, such as X = 10, gives -7/100, which C# truncates to column 0.
        /// </summary>
        private void CalculateMachineLocationFromPoint(Point point, out int col, out int row)
        {
            col = (point.X - 2 - (m_showName ? m_NamePanelWidth : 0)) / m_cellSize.Width;
            row = (point.Y - 2) / m_cellSize.Height;
        }


        /// <summary>
        /// The tile is removed and unhooked but not disposed.
        /// </summary>
        private void RemoveControl(MachineGUI control)
        {
            Controls.Remove(control);
            if (m_Selectable)
            {
                control.MachineSelectedChange -= new MachineSelectedChangeDelegate(control_MachineSelectedChange);
            }
        }

        #region Properties

        /// <summary>
        /// Each set creates a new Pen; the getter reads the color of whichever pen is current.
        /// </summary>
        public Color GridLineColor
        {
            get
            {
                return m_GridLinePen.Color;
            }
            set
            {
                m_GridLinePen = new Pen(value);
                Invalidate();
            }
        }

        public string PanelText
        {
            get
            {
                return m_panelText;
            }
            set
            {
                m_panelText = value;
                Invalidate();
            }
        }

        public int NamePanelWidth
        {
            get
            {
                return m_NamePanelWidth;
            }
            set
            {
                m_NamePanelWidth = value;
                CalculateCellSize();
                Invalidate();
            }
        }

        public bool ShowName
        {
            get
            {
                return m_showName;
            }
            set
            {
                m_showName = value;
                CalculateCellSize();
                Invalidate();
            }
        }

        /// <summary>
        /// Values of zero or below become 1, which also keeps the divisions in CalculateCellSize
        /// off zero.
        /// </summary>
        public int Rows
        {
            get
            {
                return m_rows;
            }
            set
            {
                if (value <= 0)
                    m_rows = 1;
                else
                    m_rows = value;

                CalculateCellSize();               
                Invalidate();
            }
        }

        /// <summary>
        /// Same clamping as Rows; for example, 0 or -3 columns become 1.
        /// </summary>
        public int Columns
        {
            get
            {
                return m_columns;
            }
            set
            {
                if (value <= 0)
                    m_columns = 1;
                else
                    m_columns = value;
                CalculateCellSize();
                Invalidate();
            }
        }

        #endregion Properties

        #region Drawing

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // The strip covers the full control height, and the text runs vertically from the
            // top-left corner.
            if (m_showName)
            {
                StringFormat format = new StringFormat();
                format.FormatFlags = StringFormatFlags.DirectionVertical;

                e.Graphics.FillRectangle(Brushes.WhiteSmoke, 0, 0, m_NamePanelWidth, Height);
                e.Graphics.DrawString(m_panelText, Font, Brushes.DarkGray, 0, 0, format);
            }

            if (m_showGrid)
            {
                // Here x counts rows and y counts columns; each outline is one pixel smaller than
                // the cell, so it stays inside its own cell.
                for (int x = 0; x < Rows; x++)
                {
                    for (int y = 0; y < Columns; y++)
                    {
                        e.Graphics.DrawRectangle(m_GridLinePen, m_cellSize.Width * y + (m_showName ? m_NamePanelWidth : 0), m_cellSize.Height * x, m_cellSize.Width - 1, m_cellSize.Height - 1);
                    }
                }
            }
        }
        #endregion Drawing

        /// <summary>
        /// Every child is cast to MachineGUI; the children are removed but not disposed here.
        /// </summary>
        private void Clear()
        {
            if (m_Selectable)
            {
                foreach (MachineGUI c in Controls)
                {
                    c.MachineSelectedChange -= new MachineSelectedChangeDelegate(control_MachineSelectedChange);
                }
            }
            Controls.Clear();
        }

        internal void DeselectAllBut(IMachine machine)
        {
            foreach (MachineGUI c in Controls)
            {
                if (c.Machine != machine)
                {
                    c.Deselect();
                }
            }
        }

        internal void DeselectAll()
        {
            foreach (MachineGUI c in Controls)
            {
                c.Deselect();
            }
        }

        /// <summary>
        /// Only tile state changes here: SetSelected and Deselect repaint, but neither raises
        /// MachineSelectedChange.
        /// </summary>
        public void SetMachineAsSelected(IMachine machine)
        {
            foreach (MachineGUI control in Controls)
            {
                if (control.Machine == machine)
                {
                    control.SetSelected();
                }
                else
                {
                    control.Deselect();
                }
            }
        }

        #region Control Event Handling

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // GridPanel
            // 
            this.AllowDrop = true;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.Name = "GridPanel";
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.GridPanel_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.GridPanel_DragEnter);
            this.SizeChanged += new System.EventHandler(this.GridPanel_SizeChanged);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Resizing recomputes the cell size and moves every tile to its stored slot.
        /// </summary>
        private void GridPanel_SizeChanged(object sender, EventArgs e)
        {
            CalculateCellSize();     
            Invalidate();
        }

        /// <summary>
        /// Example: Width 415 with a 15-pixel strip and 4 columns gives maxWidth 100, width
        /// min(415, 400) = 400, cell width 100. Height 403 with 4 rows gives a cell height of 100,
        /// so the leftover pixels stay unused.
        /// </summary>
        private void CalculateCellSize()
        {
            int maxWidth = (Width - (m_showName ? m_NamePanelWidth : 0)) / m_columns;
            int maxHeight = Height / m_rows;

            int width = Math.Min(Width, maxWidth * m_columns);
            int height = Math.Min(Height, maxHeight * m_rows);

            m_cellSize.Width = width / m_columns;
            m_cellSize.Height = height / m_rows;

            // Tiles are placed from the layout's stored location, not from where they currently
            // sit.
            foreach(MachineGUI control in Controls)
            {
                int col, row;
                GetMachineLocation(control.Machine, out col, out row);
                SetControlLocation(control, row, col);
            }
        }

        private void GridPanel_DragEnter(object sender, DragEventArgs e)
        {
            // Any drag is accepted as a move here; DragDrop decides what is actually done.
            e.Effect = DragDropEffects.Move;
        }

        private void GridPanel_DragDrop(object sender, DragEventArgs e)
        {
            // Only a MachineGUI payload is handled; other dropped data is ignored.
            MachineGUI control = e.Data.GetData(typeof(MachineGUI)) as MachineGUI;
            if (control != null)
            {
                Point clientPoint = PointToClient(new Point(e.X, e.Y));
                int col, row;
                CalculateMachineLocationFromPoint(clientPoint, out col, out row);

                // The move happens only when the layout reports no machine at the target slot.
                if (m_ActiveCell.Layout.GetMachineAtLocation(col, row) == null)
                {
                    // A machine with no stored location gives null, as does an entry stored as
                    // null, and the drop is then ignored.
                    IMachineLocation ml = m_ActiveCell.Layout.MachineLocations.ContainsKey(control.Machine) ? m_ActiveCell.Layout.MachineLocations[control.Machine] : null;
                    if (ml != null)
                    {
                        // The tile is moved first, then the stored location is updated, and
                        // OnRelocated fires only after both.
                        SetControlLocation(control, row, col);
                        ml.Column = col;
                        ml.Row = row;

                        if (OnRelocated != null)
                            OnRelocated();
                    }
                }
                else
                    Logger.Internal.LogWarningMessage("GridPanel",
                        "The user has tried to relocate the machine named ({0}) to a non-empty machine location", control.Machine.Name);
            }
        }
        
        #endregion Control Event Handling
    }
}
