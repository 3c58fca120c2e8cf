using System;
using WebSocketSharp;
using WebSocketSharp.Net;

namespace DRAVEVIO.Robotics.RobApi2
{
    /// <summary>
    /// Hands every IWebSocket call and event straight to a websocket-sharp socket.
    /// </summary>
    internal class WebSocketWrapper : IWebSocket
    {
        private readonly WebSocket _websocket;

        public WebSocketWrapper(string wsUrl, string[] protocols)
        {
            _websocket = new WebSocket(wsUrl, protocols);
        }

        public event EventHandler OnOpen
        {
            add { _websocket.OnOpen += value; }
            remove { _websocket.OnOpen -= value; }
        }

        public event EventHandler<ErrorEventArgs> OnError
        {
            add { _websocket.OnError += value; }
            remove { _websocket.OnError -= value; }
        }

        public event EventHandler<MessageEventArgs> OnMessage
        {
            add { _websocket.OnMessage += value; }
            remove { _websocket.OnMessage -= value; }
        }

        public event EventHandler<CloseEventArgs> OnClose
        {
            add { _websocket.OnClose += value; }
            remove { _websocket.OnClose -= value; }
        }

        public bool IsAlive => _websocket.IsAlive;

        public void Connect()
        {
            _websocket.Connect();
        }

        public void SetCookie(Cookie cookie)
        {
            _websocket.SetCookie(cookie);
        }

        public void SetCredentials(string username, string password, bool preAuth)
        {
            _websocket.SetCredentials(username, password, preAuth);
        }

        public void Close()
        {
            _websocket.Close();
        }
    }
}
