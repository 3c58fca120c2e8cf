/*
 * Base for WinForms controls that show one of several WPF views, picked by a Display mode, and
 * pass display settings through to whichever view is current. Subclasses fill _displayOptions and
 * set _displayMode. The BackColor handler and the Stretch, Label and LabelPosition properties all
 * index the dictionary with the current mode, so they throw KeyNotFoundException until a view is
 * registered for it. ChangeDisplay puts a registered view into an ElementHost and resizes the
 * control to that view's desired size. Background colour changes are copied to the current view as
 * an opaque WPF brush.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using System;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Drawing.Color;
using Size = System.Drawing.Size;


namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses
{
    public class PAPControlBase : ControlBase
    {
        public enum LabelLocation
        {
            None,
            Top,
            Bottom,
            Left,
            Right,
            middle
        };

        public enum ValueLocationExtended
        {
            None,
            Top,
            Bottom,
            Left,
            Right
        };

        public enum Display
        {
            Compact,
            Full
        };

        /// <summary>
        /// Key into _displayOptions used by every forwarding property and by the background
        /// handler; ChangeDisplay does not update it.
        /// </summary>
        protected Display _displayMode;
        /// <summary>
        /// Maps each display mode to its view; only modes added here can be shown by ChangeDisplay.
        /// </summary>
        protected Dictionary<Display, IPAPControl> _displayOptions = new Dictionary<Display, IPAPControl>();

        /// <summary>
        /// Applied in the constructor, in the unit of the control's current font.
        /// </summary>
        protected float _defaultFontSize = 60.0f;

        #region KR STATE BRUSHES
        // State Color for KR
        public static Brush STATECOLOR_OK = Brushes.Green;
        /// <summary>
        /// Static and writable, so a change here affects every instance that reads these brushes.
        /// </summary>
        public static Brush STATECOLOR_WARNING = Brushes.Gold;
        public static Brush STATECOLOR_ERROR = Brushes.Red;
        public static Brush STATECOLOR_UNKNOWN = Brushes.Gainsboro;
        #endregion

        public PAPControlBase()
        {

            // Runs before the BackColorChanged handler is attached, so colour changes made during
            // this call are not copied to a view.
            SetDefaultFontSize(_defaultFontSize);

            // Add event handling for the Background color change
            this.BackColorChanged += new EventHandler(PAPControlBase_BackColorChanged);
        }
        
        protected virtual void SetDefaultFontSize(float size)
        {
            //  All test values are copied to the new font
            Size s = Size;
            // Size is saved before the font change and restored after it, so a new font does not
            // leave the control with different dimensions.
            this.SuspendLayout();
            this.Font = new Font(this.Font.FontFamily, size, this.Font.Style, this.Font.Unit, this.Font.GdiCharSet, this.Font.GdiVerticalFont);
            Size = s;
            this.ResumeLayout();
        }

        void PAPControlBase_BackColorChanged(object sender, EventArgs e)
        {
            // Copies the WinForms colour to the active WPF view; throws if no view is registered
            // for _displayMode.
            _displayOptions[_displayMode].UserControl.Background = CreateBrushFromColor(BackColor);
        }

        /// <summary>
        /// Does nothing when displayMode has no registered view. It does not assign _displayMode,
        /// so callers must set that themselves if the forwarding properties should follow the new
        /// view.
        /// </summary>
        protected void ChangeDisplay(PAPControlBase component, ElementHost host, Display displayMode)
        {
            //Check if the controlView option has been added.
            if (_displayOptions.Keys.Contains(displayMode))
            {
                // Assign a control to the Host control Controls collection.
                host.Child = _displayOptions[displayMode].UserControl;
                // The new size comes from the view itself, so the control takes the size the
                // chosen mode asks for.
                component.Size = _displayOptions[displayMode].GetDesiredSize(displayMode);
                component.Refresh();

            }
        }

        /// <summary>
        /// Drops alpha and formats RGB as six hex digits; for example Color.FromArgb(128, 255, 0,
        /// 0) gives ToArgb 0x80FF0000, masked to 0xFF0000, giving "#FF0000", an opaque red, and
        /// black pads to "#000000".
        /// </summary>
        protected SolidColorBrush CreateBrushFromColor(Color color)
        {
            var brushConverter = new BrushConverter();
            // Remove the highest 8 bits - which represent the alpha channel, as we don't want transparency
            var strColor = "#" + (color.ToArgb() & 0xFFFFFF).ToString("X6");

            // Falls back to DarkGray when the converter does not produce a SolidColorBrush.
            if (brushConverter.ConvertFromString(strColor) is SolidColorBrush)
                return (SolidColorBrush)brushConverter.ConvertFromString(strColor);
            else
                return Brushes.DarkGray;
        }

        /// <summary>
        /// Disposes every registered view but leaves them in the dictionary.
        /// </summary>
        protected void DisposeControl()
        {
            foreach (IPAPControl control in _displayOptions.Values)
            {
                control.Dispose();
            }
        }

        #region Public Properties and Implementation

        #region PUBLIC PROPERTIES

        [DesignerVisible(true)]
        [Category("Display")]
        public Stretch Stretch
        {
            get
            {
                // Reads and writes the ViewBox of the view for the current mode only; views for
                // other modes keep their own setting.
                return _displayOptions[_displayMode].ViewBox.Stretch;
            }
            set
            {
                _displayOptions[_displayMode].ViewBox.Stretch = value;
            }
        }

        [Category("Display")]
        [DesignerVisible(true)]
        public string Label
        {
            // Forwarded to the current view; each mode's view keeps its own label text.
            get { return _displayOptions[_displayMode].Label; }
            set
            {
                _displayOptions[_displayMode].Label = value;
            }
        }

        [Category("Display")]
        [DesignerVisible(true)]
        public LabelLocation LabelPosition
        {
            // Forwarded to the current view, like Label.
            get { return _displayOptions[_displayMode].LabelLocation; }
            set
            {
                _displayOptions[_displayMode].LabelLocation = value;
            }
        }

        #endregion

        #endregion
    }
}
