/*
 * Wraps a WebSocketSharp connection behind an interface. Callers subscribe to its open, error,
 * message and close events, supply a cookie or credentials, call Connect, and then check IsAlive
 * or call Close.
 */
using System;
using WebSocketSharp;
using WebSocketSharp.Net;

namespace DRAVEVIO.Robotics.RobApi2
{
    internal interface IWebSocket
    {
        event EventHandler OnOpen;
        event EventHandler<ErrorEventArgs> OnError;
        event EventHandler<MessageEventArgs> OnMessage;
        event EventHandler<CloseEventArgs> OnClose;

        void Connect();

        void SetCookie(Cookie cookie);

        void SetCredentials(string username, string password, bool preAuth);

        bool IsAlive { get; }

        void Close();
    }
}
