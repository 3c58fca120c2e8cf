/*
 * Draws a straight horizontal or vertical line in ForeColor, Thickness pixels wide. ApplyThickness
 * pins the size across the line to thickness + 2 by setting equal minimum and maximum sizes,
 * leaving the other axis free, and drops the cached pen. OnPaint rebuilds the pen under the same
 * lock and draws the line inside that strip. Changing orientation swaps width and height once the
 * control has been initialized, then reapplies the thickness.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.Line
{
    /// <summary>
    /// The toolbox bitmap is resolved through DRAVEVIOLabel's type, so the resource is looked up
    /// next to that class.
    /// </summary>
    [ControlInfo("Line", "Drawing", "DRAVEVIO AS, Robotics"), System.Drawing.ToolboxBitmap(typeof(DRAVEVIO.Robotics.Paint.RobView.Controls.Basic.DRAVEVIOLabel), "Resources.line.png")]
    public class LineControl : ControlBase
    {
        #region Private widgets

        public enum LineOrientation
        {
            Horisontal = 0,
            Vertical = 1
        }

        /// <summary>
        /// Starts at Horisontal, the zero value of the enum.
        /// </summary>
        private LineOrientation _orientation;

        private int _thickness = 1;

        /// <summary>
        /// Guards _pen, which the setters clear and OnPaint lazily recreates.
        /// </summary>
        private readonly object _lockObject = new object();

        private Pen _pen;

        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Designer visible Properties

        /// <summary>
        /// Orientation of the line.
        /// </summary>
        [DesignerVisible(true), Description("The orientation of the line"), Category("Style")]
        [PluginAPI.Trigger.Attribute.ChangePropertyAction]
        public LineOrientation Orientation
        {
            get
            {
                return _orientation;
            }
            set
            {
                if (_orientation != value)
                {
                    _orientation = value;
                    // Before initialization no swap happens; only the limits for the new axis are
                    // applied below.
                    if (HasBeenInitialized)
                    {
                        int width = Width;
                        int height = Height;
                        // The limits are cleared first so the width/height swap is not clamped by
                        // the old fixed thickness. For example, 188x3 horizontal becomes 3x188,
                        // and ApplyThickness then sets new limits.
                        MaximumSize = new Size(0, 0);
                        MinimumSize = new Size(0, 0);
                        Width = height;
                        Height = width;
                    }
                    ApplyThickness();
                }
            }
        }

        /// <summary>
        /// Thickness of the line.
        /// </summary>
        [DesignerVisible(true), Description("Thickness of the line"), Category("Style")]
        [PluginAPI.Trigger.Attribute.ChangePropertyAction]
        public int Thickness
        {
            get
            {
                return _thickness;
            }
            set
            {
                _thickness = value;
                ApplyThickness();
            }
        }

        /// <summary>
        /// The current width or height is read before the limits change so that dimension is kept.
        /// Example: thickness 3, horizontal, gives minimum and maximum (0, 5), where 0 leaves the
        /// width unlimited, and the control becomes width x 5.
        /// </summary>
        private void ApplyThickness()
        {
            if (_orientation == LineOrientation.Horisontal)
            {
                int width = Width;
                MaximumSize = new Size(0, _thickness + 2);
                MinimumSize = new Size(0, _thickness + 2);
                Size = new Size(width, _thickness + 2);
            }
            else
            {
                int height = Height;
                MaximumSize = new Size(_thickness + 2, 0);
                MinimumSize = new Size(_thickness + 2, 0);
                Size = new Size(_thickness + 2, height);
            }

            lock (_lockObject)
            {
                // The pen is not rebuilt here; the next OnPaint creates one with the new
                // thickness.
                _pen = null;
            }

            Invalidate();
        }

        /// <summary>
        /// Color of the line.
        /// </summary>
        [DesignerVisible(true)]
        [PluginAPI.Trigger.Attribute.ChangePropertyAction]
        public new Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
                lock (_lockObject)
                {
                    _pen = null;
                }
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="LineControl"/> class.
        /// </summary>
        public LineControl()
        {
            InitializeComponent();
            // With the 188x2 size from InitializeComponent and the default thickness of 1, this
            // makes the control 188x3.
            ApplyThickness();
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Does no extra setup; sizing is handled in the constructor and setters.
        /// </summary>
        protected override void OnInitControl()
        {

        }
        #endregion

        #region Internal methods

        protected override void OnPaint(PaintEventArgs e)
        {
            lock (_lockObject)
            {
                if (_pen == null)
                {
                    _pen = new Pen(ForeColor, _thickness);
                }

                if (_orientation == LineOrientation.Horisontal)
                {
                    // The line runs at thickness / 2 + 1 inside the strip. For example, thickness
                    // 3 puts it at y = 2 in a 5-pixel-high control.
                    e.Graphics.DrawLine(_pen, 0, _thickness / 2 + 1, Right, _thickness / 2 + 1);
                }
                else
                {
                    e.Graphics.DrawLine(_pen, _thickness / 2 + 1, 0, _thickness / 2 + 1, Bottom);
                }
            }
        }

        public override void OnTranslation(string language)
        {
        }
        #endregion

        #region Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets a transparent background and a 188x2 starting size, which ApplyThickness then
        /// adjusts in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // LineControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Name = "LineControl";
            this.Size = new System.Drawing.Size(188, 2);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
