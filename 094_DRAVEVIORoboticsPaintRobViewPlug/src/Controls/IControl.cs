using System;
using System.Drawing;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls
{
    /// <summary>
    /// Represents a user control used by RobView.
    /// </summary>
    public interface IControl
    {
        /// <summary>
        /// Creates an instance of the control.
        /// </summary>
        /// <returns>The control object</returns>
        object CreateInstance();

        /// <summary>
        /// The name of the control.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Category of control for sorting.
        /// </summary>
        string Category { get; }

        /// <summary>
        /// The vendor of the control.
        /// </summary>
        string Vendor { get; }

        /// <summary>
        /// The version of the control.
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Different types of IControls returns null, 
        /// classes types of IControl must return a Type of a System.Windows.Controls.UserControl instance!
        /// </summary>
        Type ControlType { get;}

        /// <summary>
        /// The icon of the control for use in tree menu
        /// </summary> 
        Image Image { get;}
    }
}
