/*
 * Exception for HTTP client failures, carrying a message and optionally the exception that caused
 * it.
 */
using System;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
	/// <summary>
	/// HttpClient exception
	/// </summary>
	public class HttpClientException : Exception
	{
		public HttpClientException(string message) : base(message) { }

		public HttpClientException(string message, Exception inner) : base(message, inner) { }
	}
}
