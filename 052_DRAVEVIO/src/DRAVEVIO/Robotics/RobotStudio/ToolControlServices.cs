using System;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using API = global::RobotStudio.API.Internal;

namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// API that allows Add-Ins to present their own tool control in a dock able
    /// window within RobotStudio.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class ToolControlServices
    {
        /// <summary>
        /// Set once by Initialize; every show or close call dereferences it, so calling any of
        /// those before Initialize throws a NullReferenceException.
        /// </summary>
        private static API.IToolControlWindow _callback;
        /// <summary>
        /// Non-null while a control is shown here; TearOffActiveToolControl does nothing while it
        /// is null.
        /// </summary>
        private static Control _currentControl = null;
        /// <summary>
        /// Stored alongside the control and cleared with it; nothing shown reads it back.
        /// </summary>
        private static string[] _currentTabVisibility = null;

        /// <summary>
        /// Event that notifies users of this class that the current IToolControl should
        /// be removed from this tool window and presented in its own window.
        /// </summary>
        public static event EventHandler<ToolControlTearOffEventArgs> TearOff;

        /// <summary>
        /// Called by the host to supply the window that actually displays the controls.
        /// </summary>
        internal static void Initialize(API.IToolControlWindow callback)
        {
            _callback = callback;
        }

        /// <summary>
        /// Method for applications to call to switch the active IToolControl that
        /// gets displayed in this dockable window.
        /// </summary>
        /// <param name="toolControl">IToolControl to display.</param>
        /// <param name="helpID">Help ID that the toolControl will associate with the user controls</param>
        /// <param name="tabVisibility">An array of tab guids specifies what tabs should be visible, if not specified,
        /// the visibilty will be unchanged</param>
        public static void ShowToolControl(Control toolControl, string helpID, string[] tabVisibility)
        {
            // Closes the previous control first without hiding the window, so switching controls
            // does not make the window flicker out and back.
            if (_currentControl != null)
            {
                CloseActiveToolControl(false);
            }

            _currentControl = toolControl;
            _currentTabVisibility = tabVisibility;

            // State is updated before the host call, so if the host throws, the class still
            // reports the new control as current.
            _callback.ShowToolControl(toolControl, helpID, tabVisibility);
        }

        /// <summary>
        /// Method for applications to call to cause the current control to be removed
        /// from this dockable window and shown separately.
        /// </summary>
        public static void TearOffActiveToolControl()
        {
            // With no current control there is nothing to hand over, so TearOff is not raised.
            if (_currentControl == null)
                return;

            //create the event args
            ToolControlTearOffEventArgs args =
              new ToolControlTearOffEventArgs(_currentControl);

            //fire the event
            TearOff?.Invoke(null, args);
        }

        /// <summary>
        /// Method for applications to call to clear the active IToolControl from this dockable window
        /// and optionally hide the dockable window.
        /// </summary>
        public static void CloseActiveToolControl()
        {
            CloseActiveToolControl(true);
        }

        /// <summary>
        /// Method for applications to call to clear the active IToolControl from this dockable window
        /// and optionally hide the dockable window.
        /// </summary>
        /// <param name="hideWindow">true to hide the window</param>
        public static void CloseActiveToolControl(bool hideWindow)
        {
            // Local state is cleared before the host call, so it stays cleared even if the host
            // throws.
            _currentControl = null;
            _currentTabVisibility = null;

            _callback.CloseActiveToolControl(hideWindow);
        }
    }
}
