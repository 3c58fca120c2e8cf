using System;

namespace DRAVEVIO.Robotics.RobotStudio
{
	/// <summary>
	/// Event argument for the add-in's ExceptionHandler event.
	/// </summary>
	public class ExceptionEventArgs : EventArgs
	{
		/// <summary>
		/// Instantiates the event argument.
		/// </summary>
		/// <param name="exception">The exception being passed to the event handler.</param>
		public ExceptionEventArgs(Exception exception)
		{
			// Handlers may replace the exception.
			Exception = exception;
		}

		/// <summary>
		/// Gets or sets the exception that was thrown when trying to load or otherwise maintain
		/// the add-in.
		/// </summary>
		/// <remarks>
		/// An exception may be thrown when trying to encrypt or decrypt an add-in, or when disabling one.
		/// </remarks>
		public Exception Exception { get; set; }
	}
}
