/*
 * Adapts a WebSocketSharp error event, or a bare message string, to IErrorEventArgs. Properties
 * read the wrapped event when present; otherwise Message falls back to the string and Exception is
 * null.
 */
using System;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
	public class ErrorEventArgsWrapper : IErrorEventArgs
	{
		private WebSocketSharp.ErrorEventArgs _errorEvent;

		private string _message;

		public ErrorEventArgsWrapper(WebSocketSharp.ErrorEventArgs e) { _errorEvent = e; }

		public ErrorEventArgsWrapper(string message) { _message = message; }

		public Exception Exception { get { if (_errorEvent == null) return null; return _errorEvent.Exception; } }

		public string Message { get { if (_errorEvent == null) return _message; return _errorEvent.Message; } }
	}
}
