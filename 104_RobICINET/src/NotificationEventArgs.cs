/*
 * Carries a JSON-RPC notification received on a connection to handlers of
 * RobIciConnection.Notification.
 */
using System;

namespace RobICI.NET
{
    public class NotificationEventArgs : EventArgs
    {
        private JsonRpc.Notification notification;

        public NotificationEventArgs(JsonRpc.Notification notification)
        {
            Notification = notification;
        }

        public JsonRpc.Notification Notification { get => notification; set => notification = value; }
    }
}
