using System.Windows.Controls;
using System.Drawing;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls
{
    /// <summary>
    /// Base interface for RobView controls
    /// </summary>
    public interface IPAPControl
    {
        /// <summary>
        /// Access inside plugin class of control
        /// </summary>
        System.Windows.Controls.UserControl UserControl { get;}

        /// <summary>
        /// Property for the Control's Viewbox, internal use only by plugin library
        /// </summary>
        System.Windows.Controls.Viewbox ViewBox { get;}

        /// <summary>
        /// A name of the control visible when its size is only 1x1 (such as in the summary)
        /// </summary>
        string Label { get; set; }

        /// <summary>
        /// The position of the label (if IPAPControl has one)
        /// </summary>
        PAPControlBase.LabelLocation LabelLocation { get; set; }

        /// <summary>
        /// Return the desired size of the control, it can vary depending on display mode
        /// </summary>
        /// <param name="displayMode">The mode to get the size for</param>
        /// <returns>The suggested size for the control</returns>
        Size GetDesiredSize(PAPControlBase.Display displayMode);

        /// <summary>
        /// Disposes the control
        /// </summary>
        void Dispose();

    }
}
