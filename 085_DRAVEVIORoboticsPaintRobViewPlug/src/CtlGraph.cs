/*
 * Draws an editable bar chart with one vertical bar per ChannelData, each filled to its value as a
 * share of its min-to-max range, against guide lines at 0 to 100%. The bars share the width left
 * after a left label margin, with a gap that scales with the control width. GetBarRect computes
 * each bar the same way for painting and for hit-testing. Pressing or dragging the left mouse
 * button inside a bar sets that channel's value from the pointer height. When Init has linked a
 * BrushEditor, the value is also written into the current row of its grid. SetBrushValues works
 * the other way, loading a row of values into the channels and repainting, and ReadOnly turns off
 * all mouse editing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor
{
    /// <summary>
    /// State of one bar: its label, its colour and a brush made from that colour for text, the
    /// current value, and the allowed range.
    /// </summary>
    public class ChannelData
    {
        private string _heading;
        private Color _color;
        private Brush _brush;
        private double _value;
        private double _maxValue;
        private double _minValue;
        private int _id;

        public ChannelData(int id, string heading, Color color, double min, double max)
        {
            this._id = id;
            this._heading = heading;
            this._color = color;
            this._brush = new SolidBrush(color);
            this._maxValue = max;
            // A new channel starts at its minimum, which draws as an empty bar.
            this._minValue = this._value = min;
        }

        /// <summary>A channel with the unit its values are given in.</summary>
        public ChannelData(int id, string heading, Color color, string unit, double min, double max)
            : this(id, heading, color, min, max)
        {
            Unit = unit;
        }

        public string Unit { get; private set; }

        public string Heading
        {
            get { return _heading; }
            set { _heading = value; }
        }

        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        public Brush Brush
        {
            get { return _brush; }
            set { _brush = value; }
        }

        public double Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public double MaxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; }
        }

        public double MinValue
        {
            get { return _minValue; }
            set { _minValue = value; }
        }

        public int Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Clamps the value into [min, max] and returns its share of the range. With min 0 and max
        /// 200, a value of 50 gives 0.25 and a value of 250 gives 1.
        /// </summary>
        public double GetPercentage()
        {
            double value = Math.Min(this._value, this._maxValue);
            value = Math.Max(value, this._minValue);

            return (value - this._minValue) / Math.Abs((this._maxValue - this._minValue));
        }
    }

    /// <summary>
    /// Holds no values of its own: it draws and edits the ChannelData objects in Channels, which
    /// callers fill and may replace.
    /// </summary>
    public class CtlGraph : UserControl
    {
        private Brush _brushGrey;
        private Brush _brushBlack;
        private Cursor _curOriginal;
        private ToolTip _toolTip;
        private BrushEditor _brushEditor;

        private bool _isDragging;
        /// <summary>
        /// Gap in pixels before, between and after the bars, recomputed from the width on each
        /// paint.
        /// </summary>
        private int _indexing;
        /// <summary>
        /// Left margin in pixels reserved for the percentage labels.
        /// </summary>
        private int _spaceLeft;
        /// <summary>
        /// Channel last set by the mouse; cleared on mouse up.
        /// </summary>
        private ChannelData _activeChannel;
        private StringFormat _stringFormat;
        private System.Globalization.NumberFormatInfo _numberFormatInfo = new System.Globalization.NumberFormatInfo();

        private System.Collections.Generic.List<ChannelData> _channels = new System.Collections.Generic.List<ChannelData>();

        /// <summary>
        /// Each tooltip delay is one second. Double buffering and ResizeRedraw make a resize
        /// repaint the whole control through an off-screen buffer.
        /// </summary>
        public CtlGraph()
        {
            _numberFormatInfo = new System.Globalization.NumberFormatInfo();
            _numberFormatInfo.NumberDecimalSeparator = ".";

            _stringFormat = new StringFormat(StringFormatFlags.NoWrap);

            _stringFormat.Alignment = StringAlignment.Center;
            _stringFormat.LineAlignment = StringAlignment.Center;

            _indexing = 30;
            _spaceLeft = 40;
            _activeChannel = null;

            _isDragging = false;
            _brushGrey = new SolidBrush(Color.Gray);
            _brushBlack = new SolidBrush(Color.Black);
            _curOriginal = this.Cursor;

            this.DoubleBuffered = true;
            this.SetStyle(ControlStyles.ResizeRedraw, true);

            _toolTip = new ToolTip();
            _toolTip.AutoPopDelay = 1000;
            _toolTip.InitialDelay = 1000;
            _toolTip.ReshowDelay = 1000;
            _toolTip.UseFading = false;

            this.BorderFrame = true;
        }

        /// <summary>
        /// Hidden from designer serialization, so the form designer does not write the channel list
        /// into generated code.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<ChannelData> Channels
        {
            get { return _channels; }
            set { _channels = value; }
        }

        /// <summary>
        /// Without this link, SetBrushValue updates only the channel and not the editor's grid.
        /// </summary>
        internal void Init(BrushEditor brushEditor)
        {
            _brushEditor = brushEditor;
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);

            Rectangle rect = this.ClientRectangle;

            // With no channels, only the base background is drawn; this also keeps GetBarRect from
            // dividing by a zero channel count.
            if (Channels.Count <= 0)
                return;

            // Shrinks the working area by one font height at top and bottom, leaving a strip for
            // the headings under the bars. The gap below uses integer division: a width of 516
            // gives (516/100)*6 = 30.
            rect.Inflate(0, -this.Font.Height);

            //
            // Recalculate indexing based on the new size of the control ...
            //
            _indexing = (this.ClientRectangle.Width / 100) * 6;

            //
            //   Draw graph border
            //
            if (BorderFrame)
                e.Graphics.DrawRectangle(new Pen(_brushGrey), this.ClientRectangle);

            //
            //   Draw percentage indicators
            //

            int fonth = (int)20;

            // 0%
            e.Graphics.DrawString("  0%", this.Font, _brushBlack,
                new Rectangle(3, GetPercentage(0, rect.Bottom, rect.Top) - fonth / 2 - 1, _spaceLeft, fonth),
                _stringFormat);

            // 25%
            e.Graphics.DrawString(" 25%", this.Font, _brushBlack,
                new Rectangle(3, GetPercentage(0.25, rect.Bottom, rect.Top) - fonth / 2 - 1, _spaceLeft, fonth),
                _stringFormat);

            // 50%
            e.Graphics.DrawString(" 50%", this.Font, _brushBlack,
                new Rectangle(3, GetPercentage(0.5, rect.Bottom, rect.Top) - fonth / 2 - 1, _spaceLeft, fonth),
                _stringFormat);

            // 75%
            e.Graphics.DrawString(" 75%", this.Font, _brushBlack,
                new Rectangle(3, GetPercentage(0.75, rect.Bottom, rect.Top) - fonth / 2 - 1, _spaceLeft, fonth),
                _stringFormat);

            // 100%
            e.Graphics.DrawString("100%", this.Font, _brushBlack,
                new Rectangle(3, GetPercentage(1, rect.Bottom, rect.Top) - fonth / 2 - 1, _spaceLeft, fonth),
                _stringFormat);


            //
            //  Draw lines
            //
            for (int nLine = 0; nLine < 5; nLine++)
            {
                // Draws five guide lines at 0, 25, 50, 75 and 100%, from just right of the label
                // margin to half a margin short of the right edge.
                int y = GetPercentage(0.25 * nLine, rect.Bottom, rect.Top);
                e.Graphics.DrawLine(Pens.Black, _spaceLeft + 1, y, (this.ClientRectangle.Right - _spaceLeft / 2), y);
            }

            //
            //   Draw the bars
            //
            foreach (var chan in _channels)
            {
                // The outline spans the full bar height, and the fill drawn below it shows the
                // value.
                rect = GetBarRect(_channels.IndexOf(chan));

                // draw rectangle - left, middle, right

                e.Graphics.DrawRectangle(new Pen(chan.Color), rect);

                // The heading sits in the font-height strip freed below the working area.
                var rectTextheading = new Rectangle(rect.Left, rect.Bottom, rect.Width, Font.Height);

                e.Graphics.DrawString(chan.Heading, this.Font, chan.Brush, rectTextheading, _stringFormat);

                // Gives the y position of the fill's top. A channel at 40% of its range, in a bar
                // from y 265 up to y 20, gives 265 + (20 - 265) * 0.4 = 167.
                int y2 = GetPercentage(chan.GetPercentage(), rect.Bottom, rect.Top);

                var rectTextvalue = new Rectangle(rect.Left, y2, rect.Width, rect.Bottom - y2);

                // A fill with no height (value at minimum) or no width is skipped, since a
                // gradient brush cannot be built on an empty rectangle.
                if (rectTextvalue.Width > 0 && rectTextvalue.Height > 0)
                {
                    var lgb = new System.Drawing.Drawing2D.LinearGradientBrush(
                    rectTextvalue, Color.WhiteSmoke, chan.Color, System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal);

                    e.Graphics.FillRectangle(lgb, rectTextvalue);
                }

                if (ShowValueOfChannel)
                {
                    var rectTextvalue2 = new Rectangle(rectTextvalue.X, rectTextvalue.Top, rectTextvalue.Width, Font.Height);

                    // When the fill is shorter than the text, the label is moved up so that it
                    // ends at the bar bottom instead of running below it.
                    if (rectTextvalue2.Y > rectTextvalue.Bottom - Font.Height)
                        rectTextvalue2.Y = rectTextvalue.Bottom - Font.Height;

                    e.Graphics.DrawString(chan.Value.ToString(), Font, chan.Brush, rectTextvalue2, _stringFormat);
                }

            }
        }

        /// <summary>
        /// Maps a fraction onto a pixel range. Paint passes the bottom as min and the top as max,
        /// so a larger fraction gives a smaller y: 0.5 between 265 and 20 gives (int)142.5 = 142.
        /// </summary>
        private int GetPercentage(double percentage, int min, int max)
        {
            double nRange = max - min;

            return (int)(min + nRange * percentage);
        }

        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            if (ReadOnly)
                return;

            // With the left button held, the value follows the pointer. Without it, a move only
            // refreshes the tooltip while a drag is under way.
            UpdateBars(e.X, e.Y, (e.Button == MouseButtons.Left) ? true : false);

            base.OnMouseMove(e);
        }

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            if (ReadOnly)
                return;

            // Set before UpdateBars so the first click already repaints and shows the tooltip.
            _isDragging = true;

            this.Cursor = Cursors.SizeNS;

            UpdateBars(e.X, e.Y, (e.Button == MouseButtons.Left) ? true : false);

            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            if (ReadOnly)
                return;

            this.Cursor = this.DefaultCursor;
            // Ends the drag, so later moves without a button change nothing and show no tooltip.
            _activeChannel = null;
            _isDragging = false;
            UpdateBars(e.X, e.Y, false);
        }

        /// <summary>
        /// Builds a bar from the shrunk client area. Width 516, margin 40 and gap 30 leave 416
        /// pixels; with 4 channels each bar is (416 - 3*30) / 4 = 81 wide, and channel 1 starts at
        /// 30 + 40 + 111 = 181. The gap is the one computed by the last paint.
        /// </summary>
        private Rectangle GetBarRect(int nChannel)
        {
            Rectangle rc = this.ClientRectangle;

            rc.Inflate(0, -this.Font.Height);

            int width = rc.Right - rc.Left - _spaceLeft - _indexing * 2;
            int height = rc.Bottom - rc.Top;
            int nrOfChannels = Channels.Count;

            int itemWidth = (width - (nrOfChannels - 1) * _indexing) / nrOfChannels;

            int left = _indexing + _spaceLeft + rc.Left + nChannel * (itemWidth + _indexing);
            int top = rc.Top;

            return new Rectangle(left, top, itemWidth, height);
        }

        private void UpdateBars(int x, int y, bool leftButton)
        {
            int total = Channels.Count;

            foreach (var chan in _channels)
            {
                Rectangle barRect = GetBarRect(_channels.IndexOf(chan));

                // Only the bar that contains the pointer reacts; the margins and gaps do nothing.
                if (barRect.Contains(x, y))
                {
                    if (leftButton != false)
                    {
                        _activeChannel = chan;

                        // Converts the pointer height into a value. In a bar 245 high ending at y
                        // 265, y 142 gives 123/245 of the range, which rounds to 50.2 for a 0 to
                        // 100 channel. The rounding to one decimal happens before the minimum is
                        // added.
                        double value = chan.MinValue + Math.Round(((double)(barRect.Bottom - y) / (double)barRect.Height) * (chan.MaxValue - chan.MinValue), 1);
                        SetBrushValue(value, chan);
                    }

                    if (_isDragging)
                    {
                        string tip = String.Format("Value: {0} (Min: {1}, Max: {2})", chan.Value, chan.MinValue, chan.MaxValue);

                        // Invalidate followed by Update repaints at once, so the bar follows the
                        // pointer during the drag.
                        this.Invalidate(false);
                        this.Update();
                        _toolTip.Show(tip, this, x + 20, y, (int)3000);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the channel value and, when an editor grid is linked, writes the value into that
        /// grid as well. It returns true only when the grid was updated, although the channel value
        /// is set either way. A null channel changes nothing.
        /// </summary>
        public bool SetBrushValue(double value, ChannelData channel)
        {
            var retVal = false;

            if (channel != null)
            {
                channel.Value = value;

                if ((_brushEditor != null) && (_brushEditor.m_GridView != null))
                {
                    // 
                    // Establishing the row-index only if cells contain values.
                    // 
                    int currentRow = 0;

                    // Uses the row of the grid's current cell, or row 0 when no cell is current.
                    // If that row is the last one, a row is added before writing.
                    var gvcell = _brushEditor.m_GridView.CurrentCell;

                    if (gvcell != null)
                    {
                        currentRow = gvcell.RowIndex;
                    }

                    //
                    // Last row already. need to add a new one
                    //
                    if (currentRow == _brushEditor.m_GridView.RowCount - 1)
                        _brushEditor.m_GridView.Rows.Add();


                    // The channel Id and the row are passed to Cell. The cell found becomes
                    // current, so the next drag writes into the same row.
                    DataGridViewCell cell = _brushEditor.m_GridView.Cell(channel.Id, currentRow);
                    _brushEditor.m_GridView.CurrentCell = cell;

                    _brushEditor.m_GridView.Rows[cell.RowIndex].Cells[cell.ColumnIndex].Value = value.ToString();
                    _brushEditor.m_GridView.MarkModified(cell, true);

                    retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Loads one row of values into the channels by position, then repaints. Values are parsed
        /// with '.' decimals; one that fails becomes -1 and is logged, so {"12.5", "abc"} sets 12.5
        /// and -1. A null array resets every channel to 0, and with no channels nothing happens,
        /// not even a repaint.
        /// </summary>
        public void SetBrushValues(object[] data)
        {
            if (_channels.Count <= 0)
                return;

            if (data != null)
            {
                for (int ix = 0; ix < data.Length; ix++)
                {
                    double val = 0;
                    try
                    {
                        val = Convert.ToDouble(data[ix], _numberFormatInfo);
                    }
                    catch (Exception ex)
                    {
                        val = -1;
                        Logger.Internal.LogException(ex);
                    }

                    ChannelData channel = _channels[ix] as ChannelData;
                    if (channel != null)
                    {
                        channel.Value = val;
                    }
                }
            }
            else
            {
                //
                // Reset all channels to 0
                //
                foreach (var chan in _channels)
                {
                    chan.Value = 0;
                }
            }

            this.Invalidate(false);
            this.Update();
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CtlGraph
            // 
            this.AutoSize = true;
            this.Name = "CtlGraph";
            this.Size = new System.Drawing.Size(516, 285);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// When true, the mouse handlers return at once, so the graph only displays values.
        /// </summary>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Draws a grey frame around the client area; the constructor turns it on.
        /// </summary>
        public bool BorderFrame { get; set; }

        /// <summary>
        /// When set, each bar shows its numeric value at the top of its fill.
        /// </summary>
        [DefaultValue(false)]
        public bool ShowValueOfChannel { get; set; }
    }
}
