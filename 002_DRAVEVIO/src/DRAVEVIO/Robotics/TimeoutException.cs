using System;
using System.Runtime.Serialization;

namespace DRAVEVIO.Robotics
{
	/// <summary>
	/// Exception thrown to indicate that a timeout occured during an operation.
	/// </summary>
	[Serializable]
	public class TimeoutException : BaseException
	{
		/// <summary>
		/// Initialises a new instance of a TimeoutException
		/// </summary>
		public TimeoutException()
		{
		}


		/// <summary>
		/// Initialises a new instance of a TimeoutException with the specified message
		/// </summary>
		/// <param name="message">The error message</param>
		public TimeoutException(string message) : base(message)
		{
		}


		/// <summary>
		/// Initialises a new instance of a TimeoutException with the specified message and inner exception
		/// </summary>
		/// <param name="message">The error message</param>
		/// <param name="innerException">The inner exception</param>
		public TimeoutException(string message, Exception innerException) : base(message, innerException)
		{
		}


		/// <summary>
		/// Initialises a new instance of a TimeoutException with the specified SerializationInfo and StreamingContext
		/// </summary>
		/// <param name="info">The SerializationInfo</param>
		/// <param name="context">The StreamingContext</param>
		protected TimeoutException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
