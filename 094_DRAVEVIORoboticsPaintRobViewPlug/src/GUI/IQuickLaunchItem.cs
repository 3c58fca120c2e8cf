using System.Windows.Controls;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI
{
    /// <summary>
    /// Describes a "Quick Launch button" in the EventMonitor
    /// </summary>
    public interface IQuickLaunchItem
    {
        /// <summary>
        /// The image (Icon) of the QuickLaunch item
        /// </summary>
        Image Image { get; set; }

        /// <summary>
        /// An image showing the severity matching the original image
        /// </summary>
        Image AnimationImage { get;}

        /// <summary>
        /// An image showing the animations which only shows when active
        /// </summary>
        Canvas Canvas { get; set;}

        /// <summary>
        /// The Tooltip text to display when mouse hover over the quick lunch item
        /// </summary>
        string ToolTipText { get; set; }

        /// <summary>
        /// The text write below the image
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// Variable for users of QuickLunchItem by assigning Tag a value for user customized purposes
        /// Which in this case may be usefull to eliminate Hashtable for collections of QuickLaunchItem's to dispose
        /// when RobView Restarts for example.
        /// The programmer must remember to Remove RobView QuickLaunchItem when plugin or add in is dispose
        /// </summary>
        object Tag { get; set; }

        /// <summary>
        /// Sets the visibility of the QuickLaunchItem.
        /// </summary>
        bool Visible { get; set; }

        /// <summary>
        /// The ContextMenu strip to show on this item.
        /// </summary>
        ContextMenuStrip ContextMenu { get; set;}

        /// <summary>
        /// The list of items to run when a quick launch item is clicked. 
        /// </summary>
        TaskListBaseForm TaskList { get; set; }

        /// <summary>
        /// The plugin to start when clicked on
        /// </summary>
        string PluginToStart { get; set; }

        /// <summary>
        /// Should be False except in specific cases such as when UAS popup is shown
        /// </summary>
        bool PopupActive { get; set; }

        /// <summary>
        /// Sets the icon image of the QuickLaunchItem
        /// </summary>
        /// <param name="image">An image to show</param>
        void SetImage(System.Drawing.Image image);

        /// <summary>
        /// Sets the severity of the QuickLaunchItem
        /// </summary>
        /// <param name="severity">The severity, 
        /// ordinary severity and IPS severity, see Eventmonitor.Severity</param>
        /// <param name="message">The message to display as the tip text, notice that the tooltip text is not changed</param>
        /// <param name="mode">How to display severity</param>
        void SetSeverity(Severity severity, string message, AnimationType mode = AnimationType.BlinkAndPersist);

        /// <summary>
        ///  how to clear the severity
        /// </summary>
        void ClearSeverity();

        /// <summary>
        ///  performs an click programitially
        /// </summary>
        void Click();

        /// <summary>
        /// shows the task list
        /// </summary>
        void ShowTaskList();
    }
}
