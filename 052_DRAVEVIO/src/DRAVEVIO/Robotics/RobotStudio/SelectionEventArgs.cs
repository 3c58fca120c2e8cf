using System;

namespace DRAVEVIO.Robotics.RobotStudio
{
	/// <summary>
	/// Event arguments for RobotStudioAPI SelectionChanged event.
	/// </summary>
	public class SelectionEventArgs : EventArgs
	{
		internal SelectionEventArgs(object obj, SelectionReason reason)
		{
			// May hold a LogMessage or a ProjectObject.
			SelectionObject = obj;
			Reason = reason;
		}

		/// <summary>
		/// Do not use
		/// </summary>
		[Obsolete("Not used")]
		public Project Project
		{
			// Always null.
			get { return null; }
		}

		/// <summary>
		/// The object that has been selected. This may be a LogMessage or a ProjectObject.
		/// </summary>
		public object SelectionObject { get; private set; }

		/// <summary>
		/// The reason why this event has been fired.
		/// </summary>
        public SelectionReason Reason { get; private set; }
	}
}
