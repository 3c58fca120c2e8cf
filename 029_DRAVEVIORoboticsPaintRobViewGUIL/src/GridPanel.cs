using System;
using System.Drawing;
using System.Windows.Forms;


namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary
{
	/// <summary>
	/// Represents a panel whose child controls positions themselves in a grid definied by 
	/// the GridPanel.  Number of rows and columns are definable.  It will also show a name
	/// in a special panel on the left side of the panel for name such as a robot name.
	/// </summary>
    public class GridPanel : Panel
    {
        GridPanelLayout m_layout;
        private System.Windows.Forms.ToolTip toolTip;
        bool m_showName = true;
        string m_panelText = "GridPanel";
        int m_namePanelWidth = 15;
        int m_rows = 4;
        int m_columns = 4;
        Size m_minimumCellSize = new Size(48,48);
        Size m_cellSize = new Size(100,100);
        private bool m_showGrid = true;
        private Pen m_gridLinePen = Pens.DarkGray;


        /// <summary>
        /// Initializes a GridPanel.
        /// </summary>
        public GridPanel()
        {
            InitializeComponent();
            // The layout must exist before any child is added, because the ControlAdded handler
            // reads it. It starts with the default 4 by 4 grid.
            m_layout = new GridPanelLayout(m_columns, m_rows);

            // These handlers place every child in the layout, whether it arrives through
            // AddControl or directly through Controls.Add.
            this.ControlAdded += new ControlEventHandler(GridPanel_ControlAdded);
            this.ControlRemoved += new ControlEventHandler(GridPanel_ControlRemoved);
        }

        /// <summary>
        /// Gets or sets the color to use for drawing the grid.
        /// </summary>
        public Color GridLineColor
        {
            get { return m_gridLinePen.Color; }
            // A new pen is made for each color, and the panel repaints to show it.
            set { m_gridLinePen = new Pen(value); this.Invalidate(); }
        }

        /// <summary>
        /// Gets or sets the name show in the name panel (usually the robot name)
        /// </summary>
        public override string Text
        {
            get { return m_panelText; }
            // The name is kept in its own field, not in the base Text, and is only drawn in the
            // name strip, so the panel must repaint.
            set { m_panelText = value; Invalidate(); }
        }

        /// <summary>
        /// Gets or sets the width of the name panel.
        /// </summary>
        public int NamePanelWidth
        {
            get { return m_namePanelWidth; }
            // The strip width is taken out of the width left for the columns, so the cells are
            // resized.
            set { m_namePanelWidth = value; CalculateCellSize(); }
        }


        /// <summary>
        /// Gets or sets a value indicating if the name panel will be shown.
        /// </summary>
        public bool ShowName
        {
            get { return m_showName; }
            // Hiding the strip gives its width back to the columns, so the cells are resized.
            set { m_showName = value; CalculateCellSize();}
        }

        /// <summary>
        /// Gets or sets the number of rows displayed in the GridPanel
        /// </summary>
        public int Rows
        {
            get { return m_rows; }
            set 
            {
                if (value != m_rows)
                {
                    // Zero or negative counts become 1, so CalculateCellSize never divides by
                    // zero.
                    if (value <= 0) m_rows = 1;
                    else m_rows = value;
                    // The new layout keeps the old cells that still fit. Controls in rows or
                    // columns past the new bounds are left out of the layout.
                    m_layout = new GridPanelLayout(m_columns, m_rows, m_layout);
                    CalculateCellSize(); 
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of columns displayed in the GridPanel
        /// </summary>
        public int Columns
        {
            get { return m_columns; }
            set
            {
                if (m_columns != value)
                {

                    // As with Rows, there is always at least one column.
                    if (value <= 0) m_columns = 1;
                    else m_columns = value;
                    m_layout = new GridPanelLayout(m_columns,m_rows,m_layout);
                    CalculateCellSize(); 
                }
            }
        }

        /// <summary>
        /// Gets or sets the minimum size for a single cell in the grid.
        /// </summary>
        public Size MinimumCellSize
        {
            get { return m_minimumCellSize; }
            set { m_minimumCellSize = value; CalculateCellSize(); }
        }

        /// <summary>
        /// Gets the size of a child control for placement.
        /// </summary>
        private Size ControlSize
        {
            get 
            { 
                // On each axis the smaller of the cell size and the minimum size is used, less 2
                // for the border. 100x100 cells with a 48x48 minimum give 46x46.
                Size  ret = new Size(m_cellSize.Width > m_minimumCellSize.Width ?  m_minimumCellSize.Width : m_cellSize.Width,m_cellSize.Height > m_minimumCellSize.Height ? m_minimumCellSize.Height : m_cellSize.Height);

                // add a boarder of 1 on each side.  Shrink the control size.
                ret.Width -= 2;
                ret.Height -= 2;
                return ret; 
            } 
        }

        /// <summary>
        /// Adds a control to the first empty cell or positions the control at the specified column and rows.
        /// </summary>
        /// <param name="control">The control to add.</param>
        public void AddControl(Control control)
        {
            // GridPanel_ControlAdded puts the control in the first empty cell, scanning rows top
            // to bottom and columns left to right.
            Controls.Add(control);
        }

        /// <summary>
        /// Adds a control to the grid panel at the specified column and row location.
        /// </summary>
        /// <param name="control">the control to add.</param>
        /// <param name="column">Zero-based column.</param>
        /// <param name="row">Zero-based row.</param>
        /// <remarks>
        /// If the cell is already in use, the existing control will be move 
        /// down until an empty cell is found.
        /// </remarks>
        public void AddControl(Control control, int column, int row)
        {
            // The cell must be set before Controls.Add, so that ControlAdded finds the control
            // already in the layout and leaves it there. A column or row past the grid is ignored,
            // and the control then goes to the first empty cell.
            m_layout.SetControlLocation(column, row, control);

            // add directly to the controls collections
            Controls.Add(control);

            // move the controls
            CalculateControlPositions();
        }

        /// <summary>
        /// Removes a control from the GridPanelLayout.
        /// </summary>
        private void GridPanel_ControlRemoved(object sender, ControlEventArgs e)
        {
            m_layout.RemoveControl(e.Control);
            // Unhooked so that a removed control no longer repositions the panel's children.
            e.Control.LocationChanged -= new EventHandler(Control_LocationChanged);
        }

        /// <summary>
        /// Adds a control to the GridPanelLayout.
        /// </summary>
        /// <remarks>
        /// If the that cell is already used it is moved down 1 cell.  If there are
        /// no empty cells below the cell of the originally added control it will be
        /// added to the next available empty cell.  If no free cells are found the
        /// control will not be added to the GridPanelLayout. This method will be invokded
        /// when .Add is called and provide a method to add controls in a grid pattern.
        /// </remarks>
        private void GridPanel_ControlAdded(object sender, ControlEventArgs e)
        {
            // Check to see if control is already in the panel.  If not
            // add it to the first empty space.
            if (!m_layout.Contains(e.Control))
            {
                // If every cell is taken, the control stays out of the layout.
                m_layout.SetControlInFirstEmptySpace(e.Control);
                CalculateControlPositions();
            }

            e.Control.LocationChanged += new EventHandler(Control_LocationChanged);
        }

        /// <summary>
        /// Upon a programatic change in the control's location move it to the proper locatoin.
        /// </summary>
        private void Control_LocationChanged(object sender, EventArgs e)
        {
            // Any move of a child is undone by snapping all children back to their cells.
            // Assigning a control the location it already has raises no further LocationChanged,
            // so the nested passes end.
            CalculateControlPositions();
        }

        /// <summary>
        /// Handles the GridPanel Paint procedure.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint (e);
            if (m_showName)
            {
                // DirectionVertical runs the name down the left strip instead of across it.
                StringFormat rotText = new StringFormat();
                rotText.FormatFlags = StringFormatFlags.DirectionVertical;
                e.Graphics.FillRectangle(Brushes.WhiteSmoke, 0, 0, m_namePanelWidth, Height);
                e.Graphics.DrawString(m_panelText, Font, Brushes.DarkGray, 0f, 0f, rotText);
            }

            if (m_showGrid)
            {
                for (int row = 0; row < Rows; row++)
                {
                    for (int col = 0; col < Columns; col++)
                    {
                        // DrawRectangle covers width + 1 pixels, so one is taken off to keep each
                        // outline inside its cell. Columns start after the strip when it is shown.
                        e.Graphics.DrawRectangle(m_gridLinePen, m_cellSize.Width * col + (m_showName ? m_namePanelWidth : 0 ), 
                        m_cellSize.Height * row,m_cellSize.Width - 1,m_cellSize.Height - 1 );
                    }
                }
            }
        }

        private void GridPanel_SizeChanged(object sender, EventArgs e)
        {
            CalculateCellSize();
        }

        /// <summary>
        /// Calculates the cell size of the GridPanel
        /// </summary>
        private void CalculateCellSize()
        {
            //keeps the column to the width of the grid panel
            int width = m_showName ? Width - m_namePanelWidth : Width; 

            // cell height and width
            int tileWidth = width / m_columns;
            // Example: Width 415 with a 15 pixel strip and 4 columns gives 400 / 4 = 100 per cell.
            // Rows and columns are at least 1, so there is no division by zero.
            int tileHeight = Height / m_rows;

            // set the minimum column width.  If we have a square panel
            // keep it.  If we have a long panel show a scroll bar in the panel
            // for the GridPanel
            if (tileWidth < m_minimumCellSize.Width)
            {
                // When the cells would be too narrow, the panel is widened and the cell width
                // keeps its old value. Setting Width raises SizeChanged, which runs this method
                // again with the new width. With a 48 minimum, 4 columns and a 15 strip: 48 * 4 +
                // 15 + 5 = 212, and (212 - 15) / 4 = 49, which passes the check.
                if (m_showName)
                    Width = m_minimumCellSize.Width * m_columns + m_namePanelWidth + 5;
                else
                    Width = m_minimumCellSize.Width * m_columns;
            }
            else
            {
                m_cellSize.Width = tileWidth;
            }

            // set the minimum column height.  If we have a square panel
            // keep it.  If we have a wide panel show a scroll bar in the panel
            // for the GridPanel
            if (tileHeight < m_minimumCellSize.Height)
            {
                // Height works the same way: 48 * 4 = 192, giving 192 / 4 = 48 per row on the next
                // pass.
                Height = m_minimumCellSize.Height * m_rows;
            }
            else
            {
                m_cellSize.Height = tileHeight;
            }
            CalculateControlPositions();
            Invalidate();
        }

        /// <summary>
        /// Itereates through the control collection finding the GridPanelCell associated with
        /// the control, and sets the control locaotion to the cell position in the grid.
        /// </summary>
        private void CalculateControlPositions()
        {
            foreach (Control control in Controls)
            {
                // Layout positions are relative to the grid. The strip width is added when the
                // name is shown.
                Point controlLocation = m_layout.CalculateControlPosition(m_cellSize, control);
                if (m_showName)
                    control.Location = new Point(controlLocation.X + m_namePanelWidth, controlLocation.Y);
                else
                    control.Location = controlLocation;
            }
        }

        /// <summary>
        /// Releases the resources used by the panel.
        /// </summary>
        /// <param name="disposing">true to release managed and unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolTip = new System.Windows.Forms.ToolTip();
            this.SuspendLayout();
            // 
            // GridPanel
            // 
            this.AllowDrop = true;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.Name = "GridPanel";
            this.SizeChanged += new System.EventHandler(this.GridPanel_SizeChanged);
            this.ResumeLayout(false);
        }
    }


    /// <summary>
    /// Holds the grid as a [row, cell] array, where "cell" counts columns. Each control sits in at
    /// most one cell, and empty cells are null.
    /// </summary>
    class GridPanelLayout
    {
        int cells;
        int rows;
        Control[,] controls;

        internal GridPanelLayout(int cells, int rows, GridPanelLayout oldLayout) : this(cells,rows)
        {
            for (int row = 0; row < rows; row++)
            {
                for (int cell = 0; cell < cells; cell++)
                {
                    // Cells past the old bounds come back null, so growing the grid adds empty
                    // cells.
                    controls[row, cell] = oldLayout.GetControlAtLocation(row, cell);
                }
            }
        }

        internal GridPanelLayout(int cells, int rows)
        {
            this.cells = cells;
            this.rows = rows;
            controls = new Control[rows, cells];
        }

        private Control GetControlAtLocation(int row, int cell)
        {
            if ((row >= rows) || (cell >= cells))
                return null;


            return controls[row, cell];
        }

        internal bool Contains(Control control)
        {
            foreach (Control c in controls)
            {
                if (c == control)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The column comes first, then the row, unlike the array index. A location outside the
        /// grid is ignored and nothing is stored.
        /// </summary>
        internal void SetControlLocation(int cell, int row, Control control)
        {
            if ((row >= rows) || (cell >= cells))
                return;

            // Cleared first so that a control being moved does not occupy two cells.
            RemoveControl(control);

            if (controls[row,cell] == null)
            {
                controls[row,cell] = control;
                return;
            }

            // other control Moving
            Control movingControl = controls[row, cell];
            controls[row, cell] = control; 
            // The displaced control goes to the first empty cell in row order, not necessarily
            // below. If no cell is free, it drops out of the layout.
            SetControlInFirstEmptySpace(movingControl);
        }

        internal void RemoveControl(Control control)
        {
            for (int row = 0; row < rows; row++)
            {
                for (int cell = 0; cell < cells; cell++)
                {
                    if (controls[row, cell] == control)
                    {
                        controls[row, cell] = null;
                        // Stops at the first match, relying on each control being in at most one
                        // cell.
                        return;
                    }
                }
            }
        }

        internal void RemoveControl(int cell, int row)
        {
            controls[row, cell] = null;
        }

        internal void SetControlInFirstEmptySpace(Control control)
        {
            for (int row = 0; row < rows; row++)
            {
                for (int cell = 0; cell < cells; cell++)
                {
                    if (controls[row, cell] == null)
                    {
                        controls[row, cell] = control;
                        return;
                    }
                }
            }
        }

        internal Point GetControlGridLocation(Control control)
        {
            for (int row = 0; row < rows; row++)
            {
                for (int cell = 0; cell < cells; cell++)
                {
                    if (controls[row, cell] == control)
                        return new Point(cell, row);
                }
            }
            // X is the column and Y the row. (-1, -1) means the control is in no cell.
            return new Point(-1, -1);
        }

        internal Point CalculateControlPosition(Size m_cellSize, Control control)
        {
            Point pt = GetControlGridLocation(control);
            // Example: 100x100 cells, column 2, row 1 gives (200, 100).
            if (pt.X != -1)
                return new Point(m_cellSize.Width * pt.X, m_cellSize.Height * pt.Y);

            return new Point(-1, -1);
        }

    }  
}
