using System;

namespace DRAVEVIO.Robotics.RobotStudio
{
	/// <summary>
	/// Event arguments for the LogMessageAdded event of RobotStudioAPI.
	/// </summary>
	public class LogMessageAddedEventArgs : EventArgs
	{
		internal LogMessageAddedEventArgs(LogMessage msg, bool bringToFront)
		{
			// Both fixed at creation.
			Message = msg;
			BringToFront = bringToFront;
		}

		/// <summary>
		/// The new LogMessage added to the Message Log.
		/// </summary>
		public LogMessage Message { get; private set; }
		/// <summary>
		/// Indicates whether this event should bring the message log to the front of the screen.
		/// </summary>
		public bool BringToFront { get; private set; }
	}
}
