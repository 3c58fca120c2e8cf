namespace DRAVEVIO.Robotics.RobApi2.Paint
{
	/// <summary>
	/// Represents the event data for the <see cref="WebSocketWrapper.OnClose"/> event.
	/// </summary>
	/// <remarks>
	/// An event occurs when the WebSocket connection has been closed.
	/// If you would like to get the reason for the close, you should access the <see cref="CloseEventArgsWrapper.Code"/>
	/// or <see cref="Reason"/> property.
	/// </remarks>
	public class CloseEventArgsWrapper : ICloseEventArgs
	{
		#region Private Fields

		private WebSocketSharp.CloseEventArgs _closeEvent;
		private ushort _code;
		private string _reason;

		#endregion

		/// <summary>
		/// Wraps a live websocket-sharp close event; Code and Reason are then read from it.
		/// </summary>
		public CloseEventArgsWrapper(WebSocketSharp.CloseEventArgs e) { _closeEvent = e; }

		/// <summary>
		/// Builds close data without a library event; Code and Reason come from these values
		/// instead.
		/// </summary>
		public CloseEventArgsWrapper(ushort code, string reason)
		{
			_code = code;
			_reason = reason;
		}

		public ushort Code
		{
			get
			{
				if (_closeEvent == null)
					return _code;
				return _closeEvent.Code;
			}
		}

		public string Reason
		{
			get
			{
				if (_closeEvent == null)
					return _reason;
				return _closeEvent.Reason;
			}
		}

		/// <summary>
		/// Reads the wrapped event directly, so it needs the constructor that takes a
		/// CloseEventArgs.
		/// </summary>
		public bool WasClean { get { return _closeEvent.WasClean; } }
	}
}
