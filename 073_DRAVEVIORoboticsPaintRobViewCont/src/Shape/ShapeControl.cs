/*
 * Draws one of six outline shapes with a ForeColor pen of Thickness width, optionally filled with
 * BackColor as a solid color or a diagonal gradient. OnPaintBackground fills the client area, then
 * OnPaint strokes the outline and sets the control's Region to the shape, clipping everything
 * outside it. When unfilled, the region also excludes a copy inset by Thickness, leaving only a
 * ring, and BackColor is parked in _backupColor while the base shows Transparent. Setters and
 * OnPaint share _lockObject; the pen is dropped on color or thickness changes and the brush
 * rebuilt on fill, gradient, color and size changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.Shape
{
    /// <summary>
    /// The toolbox bitmap is resolved through DRAVEVIOLabel's type, so the resource name is looked
    /// up next to that class and not next to this one.
    /// </summary>
    [ControlInfo("Shape", "Drawing", "DRAVEVIO AS, Robotics"), System.Drawing.ToolboxBitmap(typeof(DRAVEVIO.Robotics.Paint.RobView.Controls.Basic.DRAVEVIOLabel), "Resources.shape64.png")]
    public class ShapeControl : ControlBase
    {
        #region Private widgets

        /// <summary>
        /// Serializes property setters with OnPaint, which reads the shape fields and the cached
        /// pen.
        /// </summary>
        private readonly object _lockObject = new object();

        private int _thickness = 1;

        private bool _useGradientFill = true;

        private bool _filled = true;

        /// <summary>
        /// Starts at Ellipse, the zero value of ShapeType.
        /// </summary>
        private ShapeType _shapeType;

        /// <summary>
        /// Cached outline pen; set to null when the color or thickness changes and recreated at the
        /// start of OnPaint.
        /// </summary>
        private Pen _pen;

        /// <summary>
        /// Background brush built by CreateBrush and used by OnPaintBackground when gradient fill
        /// is on.
        /// </summary>
        private Brush _brush;

        /// <summary>
        /// Holds the fill color while the shape is unfilled and base.BackColor is Transparent.
        /// </summary>
        private Color _backupColor;

        private System.ComponentModel.IContainer components;

        public enum ShapeType
        {
            Ellipse = 0,
            Rectangle = 1,
            Triangle = 2,
            Diamond = 3,
            Hexagon = 4,
            Pentagon = 5
        }

        #endregion

        #region Designer visible Properties

        /// <summary>
        /// Gets or sets the location on this displayobject, top left corner
        /// </summary>
        /// <value>The location.</value>
        [DesignerVisible(true), Description("Location of control"), Category("Appearance")]
        [PluginAPI.Trigger.Attribute.ChangePropertyAction]
        public new Point Location
        {
            get
            {
                return base.Location;
            }
            set
            {
                // Passes straight through to the base location; it only adds the designer and
                // trigger attributes to it.
                base.Location = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether gradient is used when filling backgroundcolor.
        /// </summary>
        /// <value><c>true</c> if [use gradient fill]; otherwise, <c>false</c>.</value>
        [DesignerVisible(true), Description("Use gradient fill"), Category("Style")]
        [PluginAPI.Trigger.Attribute.ChangePropertyAction("Use gradient fill")]
        public bool UseGradientFill
        {
            get
            {
                return _useGradientFill;
            }
            set
            {
                lock (_lockObject)
                {
                    _useGradientFill = value;
                    // Rebuilds the brush so the next background paint switches between gradient
                    // and solid.
                    CreateBrush();
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is filled.
        /// </summary>
        /// <value><c>true</c> if filled; otherwise, <c>false</c>.</value>
        [DesignerVisible(true), Description("Fill shape"), Category("Style")]
        [PluginAPI.Trigger.Attribute.ChangePropertyAction("Fill shape")]
        public bool Filled
        {
            get
            {
                return _filled;
            }
            set
            {
                lock (_lockObject)
                {
                    bool wasFilled = _filled;
                    _filled = value;
                    if (!_filled)
                    {
                        // The color is saved only on the change from filled to unfilled; otherwise
                        // setting false twice would save Transparent and lose the color.
                        if (wasFilled)
                        {
                            _backupColor = base.BackColor;
                        }
                        base.BackColor = Color.Transparent;
                    }
                    else
                    {
                        // Restores the saved color and rebuilds the brush from it. This branch
                        // also runs when Filled was already true, so base.BackColor is set to
                        // _backupColor then as well.
                        base.BackColor = _backupColor;
                        CreateBrush();
                    }
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of control background.
        /// </summary>
        /// <value>The color of the back.</value>
        [DesignerVisible(true)]
        [PluginAPI.Trigger.Attribute.ChangePropertyAction("Change control BackColor")]
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                lock (_lockObject)
                {
                    // While unfilled, the color only goes into _backupColor, so the control stays
                    // transparent and the color appears when Filled is turned back on.
                    if (Filled)
                    {
                        base.BackColor = value;
                        CreateBrush();
                        Invalidate();
                    }
                    else
                    {
                        _backupColor = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the type of shape to draw.
        /// </summary>
        /// <value>The type of the shape.</value>
        [DesignerVisible(true), Description("Defines the type of shape to draw"), Category("Style")]
        [PluginAPI.Trigger.Attribute.ChangePropertyAction("Defines the type of shape to draw")]
        public ShapeType Shape
        {
            get
            {
                return _shapeType;
            }
            set
            {
                lock (_lockObject)
                {
                    _shapeType = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the thickness of the shape lines.
        /// </summary>
        /// <value>The line thickness.</value>
        [DesignerVisible(true), Description("Thickness of the shape"), Category("Style")]
        [PluginAPI.Trigger.Attribute.ChangePropertyAction("Thickness of the shape")]
        public int Thickness
        {
            get
            {
                return _thickness;
            }
            set
            {
                lock (_lockObject)
                {
                    // Values below 1 become 1, so 0 or -3 both give a 1-pixel outline.
                    _thickness = value > 0 ? value : 1;
                    _pen = null;
                    Invalidate();
                }
            }
        }


        /// <summary>
        /// Gets or sets the color of shapelines.
        /// </summary>
        /// <value>The color of the fore.</value>
        [DesignerVisible(true)]
        [PluginAPI.Trigger.Attribute.ChangePropertyAction("Change control ForeColor")]
        public new Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                lock (_lockObject)
                {
                    base.ForeColor = value;
                    // Only the pen is dropped; the next paint rebuilds it from the new color.
                    _pen = null;
                }
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeControl"/> class.
        /// </summary>
        public ShapeControl()
        {
            InitializeComponent();
            // Seeds the backup with the Green set by InitializeComponent, so a later restore has a
            // color even if the shape was never unfilled.
            _backupColor = BackColor;
        }
        #endregion

        #region Internal methods

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            lock (_lockObject)
            {
                // High-quality smoothing and pixel offset give anti-aliased outlines.
                e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
                e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

                // Created lazily so that color and thickness setters only need to null it.
                if (_pen == null)
                {
                    _pen = new Pen(ForeColor, _thickness);
                }

                // Each Draw method both strokes the outline and replaces the control's Region; a
                // value outside the six shapes draws nothing and leaves the Region as it was.
                switch (_shapeType)
                {
                    case ShapeType.Ellipse:
                        DrawEllipse(e.Graphics);
                        break;
                    case ShapeType.Rectangle:
                        DrawRectangle(e.Graphics);
                        break;
                    case ShapeType.Triangle:
                        DrawTriangle(e.Graphics);
                        break;
                    case ShapeType.Diamond:
                        DrawDiamond(e.Graphics);
                        break;
                    case ShapeType.Hexagon:
                        DrawHexagon(e.Graphics);
                        break;
                    case ShapeType.Pentagon:
                        DrawPentagon(e.Graphics);
                        break;
                }
            }
        }

        public override void OnTranslation(string language)
        {
        }

        /// <summary>
        /// Runs before OnPaint. When unfilled, nothing is painted at runtime because the region
        /// leaves only the ring; in the designer the normal background is painted so the control
        /// stays visible.
        /// </summary>
        protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
        {
            if (!_filled)
            {
                if (DesignMode)
                {
                    base.OnPaintBackground(e);
                }
                return;
            }

            // Gradient is used only with a non-transparent color; otherwise the base paints plain
            // BackColor.
            if (_useGradientFill && ((Control)this).BackColor != Color.Transparent)
            {
                if (_brush == null)
                {
                    CreateBrush();
                }

                // Fills only the clip rectangle, but the gradient spans the whole client
                // rectangle, so partial repaints line up with the rest of the fill.
                e.Graphics.FillRectangle(_brush, e.ClipRectangle);
            }
            else
            {
                base.OnPaintBackground(e);
            }
        }

        /// <summary>
        /// Draws an ellipse.
        /// </summary>
        /// <param name="graphics">The graphics.</param>
        private void DrawEllipse(Graphics graphics)
        {
            var circlePath = new GraphicsPath();

            Rectangle rect = ClientRectangle;

            // Adjust for line thickness.
            int n = _thickness >= 2 ? -(_thickness / 2) : -1;
            // Example: thickness 5 gives n = -2, shrinking the stroke rectangle by 2 on each side
            // so the pen, centered on the edge, stays mostly inside; thickness 1 or 0 gives n =
            // -1.
            rect.Inflate(n, n);

            // The region uses the full client rectangle, not the shrunken rect, so it is slightly
            // larger than the stroked ellipse.
            circlePath.AddEllipse(ClientRectangle);
            var region = new Region(circlePath);

            // Unfilled at runtime: an ellipse inset by the thickness on every side is cut out, so
            // only a ring remains and what lies behind shows through the middle.
            if (!_filled && !DesignMode)
            {
                var circlePath2 = new GraphicsPath();
                Rectangle clientRectangle = ClientRectangle;
                clientRectangle.Inflate(-_thickness, -_thickness);
                circlePath2.AddEllipse(clientRectangle);
                region.Exclude(circlePath2);
            }

            // Assigning Region limits the control's visible area to the shape.
            Region = region;

            graphics.DrawEllipse(_pen, rect);
        }

        /// <summary>
        /// Draws a rectangle.
        /// </summary>
        /// <param name="graphics">The graphics.</param>
        private void DrawRectangle(Graphics graphics)
        {
            var path = new GraphicsPath();

            Rectangle rect = ClientRectangle;

            // Adjust for line thickness.
            int n = _thickness >= 2 ? -(_thickness / 2) : -1;
            rect.Inflate(n, n);

            path.AddRectangle(ClientRectangle);
            var region = new Region(path);

            // The cut-out is inset by the full thickness; thickness 3 on a 50x30 client leaves a
            // 44x24 hole at (3,3).
            if (!_filled && !DesignMode)
            {
                var path2 = new GraphicsPath();
                Rectangle clientRectangle = ClientRectangle;
                clientRectangle.Inflate(-_thickness, -_thickness);
                path2.AddRectangle(clientRectangle);
                region.Exclude(path2);
            }

            Region = region;

            // Stroked on the shrunken rect; thickness 1 on a 50x30 client gives a 48x28 rectangle
            // at (1,1).
            graphics.DrawRectangle(_pen, rect);
        }

        /// <summary>
        /// Draws a triangle.
        /// </summary>
        /// <param name="graphics">The graphics.</param>
        private void DrawTriangle(Graphics graphics)
        {
            var path = new GraphicsPath();

            Rectangle rect = ClientRectangle;

            // Adjust for line thickness.
            int n = _thickness >= 2 ? -(_thickness / 2) : -1;
            rect.Inflate(n, n);

            var base345 = new Point[3];
            // The apex is at the top center and the base corners at the bottom edge; a 100x80
            // client gives (50,0), (0,80), (100,80).
            base345[0] = new Point(ClientRectangle.Width / 2, ClientRectangle.Top);
            base345[1] = new Point(ClientRectangle.Left, ClientRectangle.Height);
            base345[2] = new Point(ClientRectangle.Right, ClientRectangle.Height);
            path.AddPolygon(base345);
            graphics.DrawPolygon(_pen, base345);

            var region = new Region(path);

            if (!_filled && !DesignMode)
            {
                var path2 = new GraphicsPath();
                // Offsetting the same array moves the points inward: the apex down by the
                // thickness, and the base corners in and up by it. With thickness 2 the points
                // above become (50,2), (2,78), (98,78).
                base345[0].Offset(0, _thickness);
                base345[1].Offset(_thickness, -_thickness);
                base345[2].Offset(-_thickness, -_thickness);
                path2.AddPolygon(base345);
                region.Exclude(path2);
            }

            Region = region;
        }

        /// <summary>
        /// Draws a diamond.
        /// </summary>
        /// <param name="graphics">The graphics.</param>
        private void DrawDiamond(Graphics graphics)
        {
            var path = new GraphicsPath();

            Rectangle rect = ClientRectangle;

            // Adjust for line thickness.
            int n = _thickness >= 2 ? -(_thickness / 2) : -1;
            rect.Inflate(n, n);

            var base345 = new Point[4];
            // The vertices are the top, left, bottom and right midpoints; an 80x60 client gives
            // (40,0), (0,30), (40,60), (80,30).
            base345[0] = new Point(ClientRectangle.Width / 2, ClientRectangle.Top);
            base345[1] = new Point(ClientRectangle.Left, ClientRectangle.Height / 2);
            base345[2] = new Point(ClientRectangle.Width / 2, ClientRectangle.Height);
            base345[3] = new Point(ClientRectangle.Right, ClientRectangle.Height / 2);
            path.AddPolygon(base345);
            graphics.DrawPolygon(_pen, base345);

            var region = new Region(path);

            if (!_filled && !DesignMode)
            {
                var path2 = new GraphicsPath();
                // Each vertex moves toward the center by the thickness along its own axis, giving
                // the inner diamond that is cut out.
                base345[0].Offset(0, _thickness);
                base345[1].Offset(_thickness, 0);
                base345[2].Offset(0, -_thickness);
                base345[3].Offset(-_thickness, 0);
                path2.AddPolygon(base345);
                region.Exclude(path2);
            }

            Region = region;
        }

        /// <summary>
        /// Draws a hexagon.
        /// </summary>
        /// <param name="graphics">The graphics.</param>
        private void DrawHexagon(Graphics graphics)
        {
            var path = new GraphicsPath();

            Rectangle rect = ClientRectangle;

            // Adjust for line thickness.
            int n = _thickness >= 2 ? -(_thickness / 2) : -1;
            rect.Inflate(n, n);

            var base345 = new Point[6];
            // The top and bottom edges span the middle half of the width; a 100x60 client gives
            // (25,0), (0,30), (25,60), (75,60), (100,30), (75,0).
            base345[0] = new Point(ClientRectangle.Width / 4, ClientRectangle.Top);
            base345[1] = new Point(ClientRectangle.Left, ClientRectangle.Height / 2);
            base345[2] = new Point(ClientRectangle.Width / 4, ClientRectangle.Height);
            base345[3] = new Point(ClientRectangle.Width - (ClientRectangle.Width / 4), ClientRectangle.Height);
            base345[4] = new Point(ClientRectangle.Right, ClientRectangle.Height / 2);
            base345[5] = new Point(ClientRectangle.Width - (ClientRectangle.Width / 4), ClientRectangle.Top);
            path.AddPolygon(base345);
            graphics.DrawPolygon(_pen, base345);

            var region = new Region(path);

            if (!_filled && !DesignMode)
            {
                var path2 = new GraphicsPath();
                // Top and bottom vertices move vertically and the two side points move
                // horizontally, each by the thickness.
                base345[0].Offset(0, _thickness);
                base345[1].Offset(_thickness, 0);
                base345[2].Offset(0, -_thickness);
                base345[3].Offset(0, -_thickness);
                base345[4].Offset(-_thickness, 0);
                base345[5].Offset(0, _thickness);
                path2.AddPolygon(base345);
                region.Exclude(path2);
            }

            Region = region;
        }

        /// <summary>
        /// Draws a pentagon.
        /// </summary>
        /// <param name="graphics">The graphics.</param>
        private void DrawPentagon(Graphics graphics)
        {
            var path = new GraphicsPath();

            Rectangle rect = ClientRectangle;

            // Adjust for line thickness.
            int n = _thickness >= 2 ? -(_thickness / 2) : -1;
            rect.Inflate(n, n);

            var base345 = new Point[5];
            // The side points sit a third of the way down and the bottom edge spans the middle
            // half; a 90x60 client gives (45,0), (0,20), (22,60), (68,60), (90,20), with 90 / 4
            // truncated to 22.
            base345[0] = new Point(ClientRectangle.Width / 2, ClientRectangle.Top);
            base345[1] = new Point(ClientRectangle.Left, ClientRectangle.Top + (ClientRectangle.Height / 3));
            base345[2] = new Point(ClientRectangle.Width / 4, ClientRectangle.Height);
            base345[3] = new Point(ClientRectangle.Width - (ClientRectangle.Width / 4), ClientRectangle.Height);
            base345[4] = new Point(ClientRectangle.Right, ClientRectangle.Top + (ClientRectangle.Height / 3));
            path.AddPolygon(base345);
            graphics.DrawPolygon(_pen, base345);

            var region = new Region(path);

            if (!_filled && !DesignMode)
            {
                var path2 = new GraphicsPath();
                base345[0].Offset(0, _thickness);
                // As with the hexagon, the side points move inward horizontally and the other
                // vertices vertically.
                base345[1].Offset(_thickness, 0);
                base345[2].Offset(0, -_thickness);
                base345[3].Offset(0, -_thickness);
                base345[4].Offset(-_thickness, 0);
                path2.AddPolygon(base345);
                region.Exclude(path2);
            }

            Region = region;
        }

        /// <summary>
        /// Disposes the previous brush before making a new one, because the brush is replaced on
        /// every size, gradient and fill-color change.
        /// </summary>
        private void CreateBrush()
        {
            if (_brush != null)
            {
                _brush.Dispose();
            }

            if (_useGradientFill && ClientRectangle.Width > 0 && ClientRectangle.Height > 0)
            {
                // The gradient runs from WhiteSmoke at the top left to BackColor at the bottom
                // right over the current client size. At a zero width or height a solid brush
                // stands in until the next resize.
                _brush = new LinearGradientBrush(ClientRectangle, Color.WhiteSmoke, ((Control)this).BackColor, LinearGradientMode.ForwardDiagonal);
            }
            else
            {
                _brush = new SolidBrush(((Control)this).BackColor);
            }
        }
        #endregion

        #region Eventhandlers
        /// <summary>
        /// Wired up in InitializeComponent; the gradient is laid over the client size, so the brush
        /// is rebuilt and the control repainted on each resize.
        /// </summary>
        private void ShapeControl_SizeChanged(object sender, EventArgs e)
        {
            CreateBrush();
            Invalidate();
        }
        #endregion

        #region Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the default Green background through the BackColor override, which also builds the
        /// first brush, and hooks SizeChanged.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ShapeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Green;
            this.Name = "ShapeControl";
            this.SizeChanged += new System.EventHandler(this.ShapeControl_SizeChanged);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
