using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using RobotStudio.API.Internal;

namespace DRAVEVIO.Robotics.RobotStudio
{
	/// <summary>
	/// Defines EventArgs for the event raised when the user stars dragging a docked tool away from the dockwindow.
	/// </summary>
  [ExcludeFromCodeCoverage]
  public class ToolControlTearOffEventArgs : EventArgs
  {
		/// <summary>
		/// Only created inside this assembly; consumers just read the control.
		/// </summary>
		internal ToolControlTearOffEventArgs(System.Windows.Forms.Control srcControl)
		{
			// The control that was being dragged away from its dock window.
			this.SourceControl = srcControl;
		}

		/// <summary>
		/// The control whose caption was dragged
		/// </summary>
		public System.Windows.Forms.Control SourceControl
		{
			get;
			private set;
		}
	} // ToolControlTearOffEventArgs
}
