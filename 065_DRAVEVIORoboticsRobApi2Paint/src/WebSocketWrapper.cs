using System;
using System.Net;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
	/// <summary>
	/// Implements the WebSocket interface.
	/// </summary>
	/// <remarks>
	/// The WebSocket class provides a set of methods and properties for two-way communication using
	/// the WebSocket protocol (<see href="http://tools.ietf.org/html/rfc6455">RFC 6455</see>).
	/// </remarks>
	internal class WebSocketWrapper : IWebSocket, IDisposable
	{
		private WebSocketSharp.WebSocket _websocket;
		private bool _disposed;
		private string wsUrl;
		private string[] protocols;

		#region Public Constructors

		/// <summary>
		/// The socket is created here, so event handlers can be attached before Connect.
		/// </summary>
		public WebSocketWrapper(string wsUrl, string[] protocols)
		{
			this.wsUrl = wsUrl;
			this.protocols = protocols;
			_websocket = new WebSocketSharp.WebSocket(wsUrl, protocols);
		}
		/// <summary>
		/// Handlers go straight to the library socket, so the sender is the library socket rather
		/// than this wrapper.
		/// </summary>
		public event EventHandler OnOpen
		{
			add
			{
				_websocket.OnOpen += value;
			}
			remove
			{
				_websocket.OnOpen -= value;
			}
		}

		private EventHandler<IErrorEventArgs> _OnError;

		public event EventHandler<IErrorEventArgs> OnError
		{
			add
			{
				_OnError += value;
				// One forwarding handler serves all subscribers: taking it off before adding it
				// keeps a second subscriber from adding a second one.
				_websocket.OnError -= _websocket_OnError;
				_websocket.OnError += _websocket_OnError;
			}
			remove
			{
				_OnError -= value;
				// The forwarder goes only with the last subscriber.
				if (_OnError == null)
					_websocket.OnError -= _websocket_OnError;
			}
		}

		/// <summary>
		/// Turns the library error into the wrapper type and raises it with this wrapper as sender.
		/// </summary>
		private void _websocket_OnError(object sender, WebSocketSharp.ErrorEventArgs e)
		{
			if (_OnError != null)
				_OnError(this, new ErrorEventArgsWrapper(e));
		}

		private EventHandler<IMessageEventArgs> _OnMessage;

		public event EventHandler<IMessageEventArgs> OnMessage
		{
			add
			{
				_OnMessage += value;
				// Same as OnError: one forwarder for all subscribers, so each message reaches each
				// handler once.
				_websocket.OnMessage -= _websocket_OnMessage;
				_websocket.OnMessage += _websocket_OnMessage;
			}
			remove
			{
				_OnMessage -= value;
				if (_OnMessage == null)
					_websocket.OnMessage -= _websocket_OnMessage;
			}
		}

		private void _websocket_OnMessage(object sender, WebSocketSharp.MessageEventArgs e)
		{
			if (_OnMessage != null)
				_OnMessage(this, new MessageEventArgsWrapper(e));
		}

		private EventHandler<ICloseEventArgs> _OnClose;

		public event EventHandler<ICloseEventArgs> OnClose
		{
			add
			{
				_OnClose += value;
				_websocket.OnClose -= _websocket_OnClose;
				_websocket.OnClose += _websocket_OnClose;
			}
			remove
			{
				_OnClose -= value;
				if (_OnClose == null)
					_websocket.OnClose -= _websocket_OnClose;
			}
		}

		/// <summary>
		/// The null-conditional call skips raising when no handler is left.
		/// </summary>
		private void _websocket_OnClose(object sender, WebSocketSharp.CloseEventArgs e)
		{
			_OnClose?.Invoke(this, new CloseEventArgsWrapper(e));
		}

		public void Connect()
		{
			_websocket.Connect();
		}

		public void SetCookie(WebSocketSharp.Net.Cookie cookie)
		{
			_websocket.SetCookie(cookie);
		}

		public void SetCredentials(string username, string password, bool preAuth)
		{
			_websocket.SetCredentials(username, password, preAuth);
		}

		public bool IsAlive { 			
			get
			{
				return _websocket.IsAlive;
			}
		}

		public void Close()
		{
			_websocket.Close();
		}

		#endregion


		#region IDisposable

		protected virtual void Dispose(bool disposing)
		{
			if (_disposed)
				return;

			// Closes the socket on dispose; later calls on this wrapper hit a null socket.
			if (disposing && _websocket != null)
			{
				_websocket.Close();
				_websocket = null;
			}

			_disposed = true;
		}

		public void Dispose()
		{
			Dispose(true);
			// Suppress finalization since everything has been cleaned.
			GC.SuppressFinalize(this);
		}
		#endregion

		public void SetCookie(string name, string value)
		{
			_websocket.SetCookie(new WebSocketSharp.Net.Cookie(name, value));
		}
	}
}
