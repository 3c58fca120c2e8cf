using System.Windows.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI
{
    /// <summary>
    /// How long a top bar icon stays active after Activate. Default lets the icon pick its own
    /// duration.
    /// </summary>
    public enum TimeActive
    {
        Short,
        Medium,
        Long,
        Continuous,
        Default,
        /// <summary>Active while the current page is shown.</summary>
        CurrentPage,
        /// <summary>Active until the state changes.</summary>
        AfterChange
    }

    /// <summary>
    /// Picks which image an activated top bar icon shows. Info and Disabled both show grey, so they
    /// cannot be told apart by color alone.
    /// </summary>
    public enum IconType
    {
        Default,
        OK,//green
        Info,//grey
        Warning,//orange
        Error,//red
        Disabled,//grey
        HIDE,
        RedLED,
        FiveStopsAlarm
    }

    /// <summary>
    /// State of a status icon
    /// </summary>
    public enum IconState
    {
        /// <summary>
        /// Activate is 0, so a default IconState reads as active.
        /// </summary>
        Activate,
        Deactivate
    }

    /// <summary>
    /// Defines a status icon in the top status bar region of th RobView GUI
    /// </summary>
    public interface ITopBarStatusIcon
    {
        /// <summary>
        /// The default canvas for a status icon 
        /// </summary>
        Canvas Canvas { get; }

        /// <summary>
        /// The name of the status icon
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Set image to the active icon image 
        /// </summary>
        void Activate();

        /// <summary>
        /// Set status icon image to selected image
        /// </summary>
        /// <param name="type">Enum with status icon images</param>
        /// <param name="timeActive">Time icon is shown as active, not with form active</param>
        /// <param name="flashing">Number of flashes</param>
        /// <param name="forceActivation">Override form active check, update always</param>
        void Activate(IconType type, TimeActive timeActive = TimeActive.Default, Flashing flashing = Flashing.Default, bool forceActivation = false);

        /// <summary>
        /// Set image to the normal (grey) image 
        /// </summary>
        void Deactivate();

        /// <summary>
        /// Set the tool tip text for the status icon
        /// </summary>
        /// <param name="toolTip">The text</param>
        void SetToolTip(string toolTip);

        /// <summary>
        /// Forces reset of the tooltip, used if SetToolTip not called when process deactivate etc
        /// </summary>
        void ForceResetToolTip();

        /// <summary>
        /// Close or hide popup window if any is open
        /// </summary>
        void HidePopup();

        /// <summary>
        /// Adding an optional image overlay above the default icon, like a error dot over a robot icon.
        /// </summary>
        /// <param name="image">The image</param>
        /// <param name="type">When to activate</param>
        void AddOptionalImage(System.Windows.Media.Imaging.BitmapImage image, IconType type);

        /// <summary>
        /// Allow right mouse click popup to appear and use 
        /// </summary>
        /// <param name="element">WPF: FrameworkElement, can be a viewport of a WPF control and others included derived from UIElement, FrameworkElement for example GroupBox</param>
        void SetRightClickPopup(System.Windows.FrameworkElement element);

        /// <summary>
        /// Add an action to the status icon like a callback 
        /// </summary>
        /// <param name="action">The code to execute, can be used instead of pluginToStart</param>
        void SetOnClickAction(System.Action action);

        /// <summary>
        /// Allow plugin that are run instead to be executed 
        /// </summary>
        /// <param name="pluginToStart">The plugin or application to execute without the .exe extension but full path, can be used instead of the action</param>
        void SetOnClickAction(string pluginToStart);

        /// <summary>
        /// Allow the turn off/on of resetting the tool tip when deactivated, is used when class dont implement 1second timer on icon
        /// </summary>
        /// <param name="value">True to reset tooltip and False to not reset at deactivation</param>
        void ResetToolTipOnDeactivate(bool value);
    }
}
