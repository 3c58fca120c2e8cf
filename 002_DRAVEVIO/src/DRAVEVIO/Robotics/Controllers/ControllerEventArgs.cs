using System;

namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
	/// Abstract class implementing the concept of controller-related event arguments.
    /// </summary>
    public abstract class ControllerEventArgs : EventArgs
    {
		/// <summary>
		/// The event timestamp.
		/// </summary>
		private DateTime _timestamp = DateTime.MinValue;
		
		/// <summary>
		/// The class constructor.
		/// </summary>
		protected ControllerEventArgs()
		{
			// This is local time taken when the args object is constructed. It is not when the
			// controller raised the event, so queued handlers will see the build time.
			this._timestamp = DateTime.Now;
		}
		
		/// <summary>
		/// Gets the time the event was generated.
		/// </summary>
        /// <example>
        /// The following is an example of how this method could be used:
        /// <code language="C#">
        /// static void OnEvent(object sender, EventLogEntryEventArgs e)
        /// {
        ///     Console.WriteLine("Time = {0:f}",
        ///                       e.Time);
        ///     Console.WriteLine("Type = {0}",
        ///                       e.Type);
        /// }
        /// // This example assumes that controller is a valid Controller instance.
        /// controller.Logger.LogEntryEvent += new LogEntryEventHandler(OnEvent);
        /// </code>
        /// </example>
		public DateTime Time
		{
			get
			{
				return this._timestamp;
			}
		}
    }
}
