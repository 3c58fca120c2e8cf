/*
 * Wraps a single inner WinForms Label that fills the control, and exposes its text, font,
 * alignment, colors and auto-size flag as designer-visible properties. Each setter forwards its
 * value to the inner label, and the font, color and auto-size setters also set it on the base
 * control. Text, Font, TextAlign and AutoSize then call AutoSizeControl so the outer control takes
 * the label's measured size. The constructor builds the label first and then turns auto-size on,
 * so later text or font changes resize the control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.Basic
{
    [ControlInfo("DRAVEVIOLabel", "Drawing", "DRAVEVIO AS, Robotics"), System.Drawing.ToolboxBitmap(typeof(DRAVEVIO.Robotics.Paint.RobView.Controls.Basic.DRAVEVIOLabel), "Resources.label.png")]
    public class DRAVEVIOLabel : ControlBase
    {
        #region Private widgets

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The only child control, docked to fill this control; Text, TextAlign, BackColor and
        /// ForeColor are read back from it rather than from the base control.
        /// </summary>
        private Label lblText;

        #endregion

        #region Designer visible Properties

        /// <summary>
        /// Text of label.
        /// </summary>
        [DesignerVisible(true), Description("Text to show"), Category("Appearance")]
        [DefaultValue("Label 1")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [PluginAPI.Trigger.Attribute.ChangePropertyAction]
        public override string Text
        {
            get { return lblText.Text; }
            set
            {
                lblText.Text = value;
                // Resizing after the text is set lets the outer size follow the newly measured
                // label, so a longer string widens both.
                AutoSizeControl();
            }
        }

        /// <summary>
        /// Location of label.
        /// </summary>
        /// <value>The location.</value>
        [DesignerVisible(true), Description("Location of control"), Category("Appearance")]
        [PluginAPI.Trigger.Attribute.ChangePropertyAction]
        public new Point Location
        {
            get
            {
                // Passes straight through to the base location; it only adds the designer and
                // trigger attributes to it.
                return base.Location;
            }
            set
            {
                base.Location = value;
            }
        }

        /// <summary>
        /// Font of label.
        /// </summary>
        [DesignerVisible(true), Description("Font used on Text"), Category("Appearance")]
        [PluginAPI.Trigger.Attribute.ChangePropertyAction]
        public new Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                // The label gets the font so it measures the text with it, and the base control
                // gets it so the getter reads the same value back before the resize runs.
                lblText.Font = value;
                base.Font = value;
                AutoSizeControl();
            }
        }

        /// <summary>
        /// Alignment of text shown.
        /// </summary>
        [DesignerVisible(true), Description("Alignment of Text"), Category("Appearance")]
        public ContentAlignment TextAlign
        {
            get
            {
                return lblText.TextAlign;
            }
            set
            {
                lblText.TextAlign = value;
                AutoSizeControl();
            }
        }

        /// <summary>
        /// Background color of label.
        /// </summary>
        [DesignerVisible(true), Description("Color of Background"), Category("Style")]
        [PluginAPI.Trigger.Attribute.ChangePropertyAction]
        public new Color BackColor
        {
            get
            {
                // Read from the inner label, which covers the whole control, so this is the color
                // actually seen.
                return lblText.BackColor;
            }
            set
            {
                lblText.BackColor = value;
                base.BackColor = value;
            }
        }

        /// <summary>
        /// ForeColor of label.
        /// </summary>
        [DesignerVisible(true), Description("Color of Text"), Category("Style")]
        [PluginAPI.Trigger.Attribute.ChangePropertyAction]
        public new Color ForeColor
        {
            get
            {
                return lblText.ForeColor;
            }
            set
            {
                lblText.ForeColor = value;
                base.ForeColor = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control is automatically resized to display its entire content.
        /// </summary>
        /// <value><c>true</c> if [auto size]; otherwise, <c>false</c>.</value>
        [DesignerVisible(true), Description("Text to show"), Category("Layout")]
        [DefaultValue(true)]
        [PluginAPI.Trigger.Attribute.ChangePropertyAction]
        public new bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }
            set
            {
                // The label's flag must be set before AutoSizeControl runs, because that method
                // checks the label's AutoSize and not the outer one.
                lblText.AutoSize = value;
                base.AutoSize = value;
                AutoSizeControl();
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DRAVEVIOLabel"/> class.
        /// </summary>
        public DRAVEVIOLabel()
        {
            InitializeComponent();
            // Goes through the AutoSize setter, so both the label and the control auto-size and
            // the control takes the label's initial size.
            AutoSize = true;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Copies the label's size to this control only while the label auto-sizes; with auto-size
        /// off the control keeps whatever size it was given.
        /// </summary>
        private void AutoSizeControl()
        {
            if (lblText.AutoSize)
            {
                Size = lblText.Size;
            }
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
        /// Builds the label docked to fill and aligned middle-left, with UseMnemonic off so an
        /// ampersand in the text is shown rather than taken as an access key; the control itself
        /// grows and shrinks to its content and does not auto-scale.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblText = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblText
            // 
            this.lblText.AutoSize = true;
            this.lblText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblText.Location = new System.Drawing.Point(0, 0);
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size(33, 13);
            this.lblText.TabIndex = 0;
            this.lblText.UseMnemonic = false;
            this.lblText.Text = "Label";
            // 
            // DRAVEVIOLabel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.lblText);
            this.Name = "DRAVEVIOLabel";
            this.Size = new System.Drawing.Size(33, 13);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
