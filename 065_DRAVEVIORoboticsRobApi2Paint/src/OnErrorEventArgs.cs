/*
 * Holds an exception together with a message about it, both fixed at construction.
 */
using System;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{


	internal class OnErrorEventArgs : EventArgs
	{
		internal OnErrorEventArgs(Exception exception, string message)
		{
			Exception = exception;
			Message = message;
		}


		internal string Message { get; private set; }

		internal Exception Exception { get; private set; }
	}

}
