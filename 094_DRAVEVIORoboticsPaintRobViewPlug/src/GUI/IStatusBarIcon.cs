using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI
{
    /// <summary>
    /// Defines an icon to be placed in the status bar of the application
    /// </summary>
    public interface IStatusBarIcon
    {
        /// <summary>
        /// Invoked when the user clicks the left mouse button on the icon, also performed in keyboard
        /// </summary>
        event EventHandler Click;

        /// <summary>
        /// Set or resets the icon as visible
        /// </summary>
        bool Visible { get; set; }

        /// <summary>
        /// Get or set the icon text
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// Gets or sets the icon tool tip
        /// </summary>
        string ToolTipText { get; set; }

        /// <summary>
        /// Gets or sets the icon image
        /// </summary>
        Image Image { get; set; }

        /// <summary>
        /// Gets or sets the icon image position alignment
        /// </summary>
        ContentAlignment TextAlign { get; set; }

        /// <summary>
        /// Gets or sets the icon image alignment
        /// </summary>
        ContentAlignment ImageAlign { get; set; }

        /// <summary>
        /// Gets or sets the icon text - image relation before or after
        /// </summary>
        TextImageRelation TextImageRelation { get; set; }

        /// <summary>
        /// Gets or sets an context menu to be available on right mouse button click.
        /// </summary>
        ContextMenuStrip ContextMenuStrip { get; set; }

        /// <summary>
        /// For use if an icon class require and extra parameter 
        /// </summary>
        object Tag { get; set; }

        /// <summary>
        ///  Sets the severity of the status bar icon
        /// </summary>
        /// <param name="severity">Severity, see Eventmonitor.Severity</param>
        /// <param name="message">Tooltip (subpart) </param>
        void SetSeverity(Severity severity, string message);

        /// <summary>
        ///  Sets the severity of the status bar icon
        /// </summary>
        /// <param name="severity">Severity, see Eventmonitor.Severity</param>
        /// <param name="message">Tooltip (subpart) </param>
        /// <param name="mode">How to display</param>
        void SetSeverity(Severity severity, string message, AnimationMode mode);

        /// <summary>
        ///  sets the severity back to normal, no color and no blink
        /// </summary>
        void ClearSeverity();

        /// <summary>
        ///  Sets a custom popup form to be shown instead of as with default the context menu
        /// </summary>
        void SetTaskList(TaskListBaseForm taskList);
    }
}
