using System;

namespace DRAVEVIO.Robotics.RobotStudio
{
	/// <summary>
	/// Event arguments for the LogMessageRemoved event of RobotStudioAPI.
	/// </summary>
	public class LogMessageRemovedEventArgs : EventArgs
	{
		internal LogMessageRemovedEventArgs(LogMessage msg)
		{
			// The message already removed from the log.
			Message = msg;
		}

		/// <summary>
		/// The LogMessage that was removed from the Message Log.
		/// </summary>
		public LogMessage Message { get; private set; }
	}
  
    /// <summary>
    /// Event argument for RobotStudioAPI.LogMessageActivated event.
    /// </summary>
    public class LogMessageActivatedEventArgs : EventArgs
    {
        /// <summary>
        /// Create a new LogMessageActivatedEventArgs.
        /// </summary>
        public LogMessageActivatedEventArgs(LogMessage message)
        {
            Message = message;
            // Handlers set this to true to mark the activation as handled.
            Handled = false;
        }

        /// <summary>
        /// Gets the LogMessage that was activated.
        /// </summary>
        public LogMessage Message { get; private set; }

        /// <summary>
        /// Get or set whether any currently attached event handlers have handled the event.
        /// </summary>
        public bool Handled { get; set; }
    }
}
