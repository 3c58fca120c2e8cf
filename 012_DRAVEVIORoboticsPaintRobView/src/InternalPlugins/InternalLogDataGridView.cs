/*
 * A read-only log grid with whole-row selection that paints its rows itself. Pre-paint fills
 * selected rows with the system highlight. Post-paint draws the text after the first newline of
 * the "colMessage" cell in a band below the row's cells, coloured by the ItemType in column 0, and
 * grows the row to fit. The row-height handler turns the extra height into bottom padding, and
 * post-paint places the text inside that padding, so the two must stay in step.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView;

namespace DRAVEVIO.Robotics.Paint.RobView.InternalPlugins
{
	/// <summary>
	/// DataGrid for listing LogItems
	/// </summary>
  internal class InternalLogDataGridView : DataGridView
	{
    /// <summary>
    /// Row index of the previous current cell, kept so that row can be repainted when the current
    /// cell moves.
    /// </summary>
    private int oldRowIndex;

    public InternalLogDataGridView()
    {
      // Make the data uneditable since LogItems should not be edited
      EditMode = DataGridViewEditMode.EditProgrammatically;
      // Select whole row on click
      SelectionMode = DataGridViewSelectionMode.FullRowSelect;
      CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
      // Transparent color for selection background
      RowTemplate.DefaultCellStyle.SelectionBackColor = Color.Transparent;
      // Autosize the rows to fit the message to be shown
      AutoResizeRows(DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders);

      // Eventhandlers
      ColumnWidthChanged += new DataGridViewColumnEventHandler(MyDataGridView_ColumnWidthChanged);
      CurrentCellChanged += new EventHandler(MyDataGridView_CurrentCellChanged);
      RowHeightChanged += new DataGridViewRowEventHandler(MyDataGridView_RowHeightChanged);
    }

    // Delete old padding in row after resizing of row height
    private void MyDataGridView_RowHeightChanged(object sender, DataGridViewRowEventArgs e)
    {
      // Content height without the old padding: a preferred height of 40 with old bottom padding
      // 10 gives 30, so a row 70 high gets new bottom padding 40.
      int minimumHeigth = e.Row.GetPreferredHeight(e.Row.Index, DataGridViewAutoSizeRowMode.AllCellsExceptHeader, true) - e.Row.DefaultCellStyle.Padding.Bottom;

      Padding newPadding = e.Row.DefaultCellStyle.Padding;
      newPadding.Bottom = e.Row.Height - minimumHeigth;
      e.Row.DefaultCellStyle.Padding = newPadding;
      
    }

    // Invalidate last selected row to avoid giving cell the marker color
    private void MyDataGridView_CurrentCellChanged(object sender, EventArgs e)
    {
      if (oldRowIndex != -1)
      {
        InvalidateRow(oldRowIndex);
      }
      // The current cell address is -1 when there is no current cell, so the next change then
      // invalidates nothing.
      oldRowIndex = CurrentCellAddress.Y;
    }

    // Repaint the whole grid if column width is changed
    private void MyDataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
    {
      Invalidate();
    }

    protected override void OnRowPrePaint(DataGridViewRowPrePaintEventArgs e)
    {
      // Check if row is selected, if so paint it with the highlight color
      if ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected)
      {
        // Keeps the highlight clear of the row header, or starts 1 pixel in when headers are
        // hidden.
        int width = this.RowHeadersVisible ? this.RowHeadersWidth : 1;
        Rectangle rowBounds = new Rectangle(width, e.RowBounds.Top, this.Columns.GetColumnsWidth(DataGridViewElementStates.Visible) - this.HorizontalScrollingOffset + 1, e.RowBounds.Height);
        using (Brush backbrush = new LinearGradientBrush(rowBounds, DefaultCellStyle.SelectionBackColor, e.InheritedRowStyle.ForeColor, LinearGradientMode.Horizontal))
        {
          // The constructor makes the cells' selection background transparent, so this highlight
          // shows through them.
          e.Graphics.FillRectangle(SystemBrushes.Highlight, rowBounds);
        }
      }
    }

    // Paint the rows with different font color depending on type, and bold text on selected rows
    protected override void OnRowPostPaint(DataGridViewRowPostPaintEventArgs e)
    {
      // Starts 10 pixels past column 0 and is used for both the detail text and the focus
      // rectangle.
      Rectangle rowBounds = new Rectangle(Columns[0].Width + 10, e.RowBounds.Top, this.Columns.GetColumnsWidth(DataGridViewElementStates.Visible) - this.HorizontalScrollingOffset + 1, e.RowBounds.Height);

      Brush brush = null;

      try
      {
        if ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected)
        {
          brush = new SolidBrush(e.InheritedRowStyle.SelectionForeColor);
        }
        else
        {
          brush = GetBrush(e.RowIndex);
        }

        // Null unless the message spans more than one line.
        object value = GetStringValue(e.RowIndex, e.Graphics);

        if (value != null)
        {
          string drawString = value.ToString();

          SizeF sizeToDraw = e.Graphics.MeasureString(drawString, this.Font, this.Width - 40);
          
          if (sizeToDraw.Height > 0) 
          {
            // Setting Height raises RowHeightChanged, which turns the extra 30 pixels plus the
            // text height into bottom padding for the band drawn below.
            Rows[e.RowIndex].Height = (int)sizeToDraw.Height + 30;
          }

          Rectangle textRect = rowBounds;
          
          // Shift left by the scroll offset so the text scrolls with the columns.
          textRect.X = textRect.X - HorizontalScrollingOffset;
          textRect.Width = textRect.Width + HorizontalScrollingOffset;
          // Start below the cell content, at the top of the bottom padding.
          textRect.Y = textRect.Y + (rowBounds.Height - e.InheritedRowStyle.Padding.Bottom);
          textRect.Height = textRect.Height - (rowBounds.Height - e.InheritedRowStyle.Padding.Bottom);
          // Round down to whole lines: padding 50 with a font height of 15 gives 45.
          textRect.Height = (textRect.Height / e.InheritedRowStyle.Font.Height) * (e.InheritedRowStyle.Font.Height);


          // Clip to the right of column 0 so scrolled text never covers the type column.
          RectangleF region = textRect;
          region.Width -= Columns[0].Width + 1 - region.X;
          region.X = Columns[0].Width + 1;
          
          // Save old clip
          RectangleF clip = e.Graphics.ClipBounds;

          // Clip to visible area
          e.Graphics.SetClip(region);

          e.Graphics.DrawString(drawString, e.InheritedRowStyle.Font, brush, textRect);
          
          // Restore old clip
          e.Graphics.SetClip(clip);

        }

      }
      finally
      {
        // Both branches create a new brush, so it is always released here.
        brush.Dispose();
      }

      if (this.CurrentCellAddress.Y == e.RowIndex)
      {
        e.DrawFocus(rowBounds, true);
      }

    }

    // Select brush depending on type of LogItem
    private SolidBrush GetBrush(int rowIndex)
    {
      // Header rows and rows with no type are drawn in black.
      if (rowIndex < 0 || this[0, rowIndex].Value == null)
      {
        return new SolidBrush(Color.Black);
      }

      // Column 0 must hold ItemType values for this cast to succeed.
      ItemType itemType = (ItemType)this[0, rowIndex].Value;

      switch (itemType)
      {
        case ItemType.Event:
          return new SolidBrush(Color.Blue);
        case ItemType.Warning:
          return new SolidBrush(Color.LightSalmon);
        case ItemType.Error:
          return new SolidBrush(Color.DarkRed);
        case ItemType.Audit:
          return new SolidBrush(Color.Green);
        default:
          return new SolidBrush(Color.Black);
      }

    }

    private Object GetStringValue(int rowIndex, Graphics graphics)
    {
      object cellValue = Rows[rowIndex].Cells["colMessage"].Value;

      if (cellValue == null)
      {
        return null;
      }

      String drawString = cellValue.ToString();

      if (drawString.Contains("\n"))
      {
        // The substring keeps the newline: "Motor stop\nAxis 3 fault" gives "\nAxis 3 fault".
        drawString = (drawString.Substring(drawString.IndexOf('\n')));
        return drawString;
      }

      return null;
    }

	}

}
