namespace DRAVEVIO.Robotics.RobApi2.Paint
{
	/// <summary>
	/// Represents the event data for the <see cref="DRAVEVIO.Robotics.RobApi2.Paint.WebSocketWrapper.OnMessage"/> event.
	/// </summary>
	/// <remarks>
	/// If you would like to get the message data, you should access
	/// the <see cref="DRAVEVIO.Robotics.RobApi2.Paint.MessageEventArgsWrapper.Data"/> or
	/// <see cref="DRAVEVIO.Robotics.RobApi2.Paint.MessageEventArgsWrapper.RawData"/> property.
	/// </remarks>
	public class MessageEventArgsWrapper : IMessageEventArgs
	{
		private WebSocketSharp.MessageEventArgs _messageEvent;

		private string _data;

		public MessageEventArgsWrapper(WebSocketSharp.MessageEventArgs e)
		{
			_messageEvent = e;
		}

		/// <summary>
		/// Builds message data from a plain string; such an instance reports IsText as true.
		/// </summary>
		public MessageEventArgsWrapper(string message)
		{
			_data = message;
		}

		public string Data { get { if (_messageEvent == null) return _data; return _messageEvent.Data; } }

		/// <summary>
		/// IsBinary, IsPing and RawData read the wrapped event, so they need the event-based
		/// constructor.
		/// </summary>
		public bool IsBinary { get { return _messageEvent.IsBinary; } }

		public bool IsPing { get { return _messageEvent.IsPing; } }

		/// <summary>
		/// A message built from a string has no event behind it and is treated as text.
		/// </summary>
		public bool IsText { get { if (_messageEvent == null) return true; return _messageEvent.IsText; } }

		public byte[] RawData { get { return _messageEvent.RawData; } }
	}
}
