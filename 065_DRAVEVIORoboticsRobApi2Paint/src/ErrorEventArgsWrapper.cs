using System;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
	/// <summary>
	/// Error event data, either wrapping a websocket-sharp event or carrying only a message.
	/// </summary>
	public class ErrorEventArgsWrapper : IErrorEventArgs
	{
		private WebSocketSharp.ErrorEventArgs e;

		private string _message;

		public ErrorEventArgsWrapper(WebSocketSharp.ErrorEventArgs e) { this.e = e; }

		public ErrorEventArgsWrapper(string message) { _message = message; }

		/// <summary>
		/// Only valid when built from a websocket-sharp event; the message-only constructor leaves
		/// it unset.
		/// </summary>
		public Exception Exception { get { if (e == null) return null; return e.Exception; } }

		public string Message { get { if (e == null) return _message; return e.Message; } }
	}
}
