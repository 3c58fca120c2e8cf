using System.Windows.Forms;

namespace RobotStudio.API.Internal
{
    /// <summary>
    /// Interface used to provide a tool control window within RobotStudio that
    /// external Add-Ins can use to display tool controls.
    /// </summary>
    /// <remarks>
    /// Add-In developers should not use use this interface, use
    /// ToolControlServices.ShowToolControl instead
    /// </remarks>
    public interface IToolControlWindow
    {
        /// <summary>
        /// Shows the specified IToolControl in this window.
        /// </summary>
        /// <param name="toolControl">IToolControl to show.</param>
        /// <param name="helpID">Help ID to be associated with the tool control.</param>
        /// <param name="tabVisibility">An array of strings that indicates what tab guids
        /// should be visible in the RobotStudio Core UI.</param>
        void ShowToolControl(Control toolControl, string helpID, string[] tabVisibility);

        /// <summary>
        /// Closes the active tool control currently displayed.
        /// </summary>
        /// <param name="hideWindow">true to hide the window</param>
        void CloseActiveToolControl(bool hideWindow);

    }
}
