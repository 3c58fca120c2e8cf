/*
 * Base class for RobICI transports. Execute gives each request an id, serializes it and waits in
 * the request pool until FireResponse releases the matching response. Subclasses deliver sends
 * through SendData and report state and notifications through static events, which fire for every
 * instance and pass the connection along.
 */
using System;
using System.CodeDom;
using Newtonsoft.Json;
using System.Net;
using RobICI.NET.JsonRpc;

namespace RobICI.NET.Transport
{
	public abstract class Connection : IDisposable
	{
		public const string UDP_DEFAULT_MULTICAST_IPADDR = "239.255.189.43";
		public const int UDP_DEFAULT_MULTICAST_PORTNO = 18943;
		public const int ROBICI_DEFAULT_SERVICE_PORT = 34981;
		public const int UDP_DEFAULT_REQUEST_PORTNO = 34981;
		public const int TCP_DEFAULT_REQUEST_PORTNO = 34981;

		// "Specification of the Robot Independant Control Interface - V2.4" ยง 13.2
		private int m_id;

		// Called on a network thread
		public delegate void ConnectionChangedEventHandler(Connection connection);

		// Called on a network thread
		public delegate void NotificationEventHandler(Connection connection, Notification notification);

		public abstract IPAddress Address { get; }
		public abstract bool Connected { get; }

		public static event ConnectionChangedEventHandler ConnectionChanged;

		public static event NotificationEventHandler Notification;

		public Response Execute(Request request, TimeSpan timeout)
		{
			do {
				// Ids wrap at 16 bits and 0 is skipped. When the counter reaches 65536 the cast
				// gives 0, so the loop moves on to 65537, which casts to 1.
				request.Id = (ushort)System.Threading.Interlocked.Increment(ref m_id);
			} while (request.Id == 0);

			return m_requests.SendAndWait(request.Id, () => SendMessage(JsonConvert.SerializeObject(request)), timeout);
		}

		public bool Notify(Notification notification)
		{
			return SendMessage(JsonConvert.SerializeObject(notification));
		}

		protected void FireConnectionChanged()
		{
			var handler = ConnectionChanged;
			if (handler != null) handler(this);

			// After the handlers have run, pending requests are aborted whenever the new state is
			// disconnected.
			if (!Connected) m_requests.Abort();
		}

		protected void FireNotification(Notification notification)
		{
			var handler = Notification;
			// A null notification, such as a failed UDP parse, is dropped.
			if ((notification != null) && (handler != null)) handler(this, notification);
		}

		protected void FireResponse(Response message)
		{
			m_requests.Release(message);
		}

		private bool SendMessage(string message)
		{
			return Connected ? SendData(message) : false;
		}

		protected abstract bool SendData(string message);

		private RequestPool m_requests = new RequestPool();
		#region IDisposable Support
		private bool disposedValue = false;

		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
				}
				disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}
		#endregion
	}
}
