/*
 * Base for one OPC server connection: it polls status, reconnects when the server is gone and
 * forwards server shutdown notices. CheckStatusAndReconnect resolves the COM type from the
 * location's class id or ProgID, lets the subclass connect (reusing another connection of the same
 * type when offered), names the client, refreshes status and then subscribes to shutdown. When two
 * connections share one server object only the first advises, and the second is chained through
 * mSharedConnection so one ShutdownRequest disconnects both.
 */
using System;
using DRAVEVIO.Robotics.Paint.Logging;
using OPCCOMN;

namespace DRAVEVIO.Robotics.Paint.OPC.Client
{
	internal abstract class IServerConnection : IOPCShutdown
	{
		private ServerStatus mStatus;

		/// <summary>
		/// Connection sharing this one's server object; ShutdownRequest is forwarded to it.
		/// </summary>
		private IServerConnection mSharedConnection;
		protected readonly Server mOwner;

		protected abstract void UpdateServerStatus(ref ServerStatus status);

		protected abstract void ConnectServer(Type type, IServerConnection try_first);

		protected abstract void DisconnectServer();

		public abstract object ServerInterface();

		public ServerStatus GetStatus()
		{
			return mStatus;
		}

		protected abstract string ConnectionType();

		protected IServerConnection(Server owner, ServerLocationData location)
		{
			mOwner = owner;
			mStatus.Location = location;
		}

		private void SetClientName()
		{
			// query name and tell the server ...
			try
			{
				IOPCCommon server = (IOPCCommon)ServerInterface();
				server.SetClientName(AppDomain.CurrentDomain.FriendlyName);
			}
			catch (Exception e)
			{
				Log.Exception(e);
			}
		}

		public void CheckStatusAndReconnect(IServerConnection try_first)
		{
			// A live interface is tested with a status poll, and a failure there falls through to
			// reconnecting.
			bool connect_test = ServerInterface() != null;

			if (connect_test)
			{
				try
				{
					UpdateServerStatus(ref mStatus);
				}
				catch (Exception e)
				{
					Log.Exception(e);
					LogMsg("Connection lost : " + e.Message);
					connect_test = false;
				}
			}

			if (!connect_test)
			{
				try
				{
					// No type, from an empty class id and empty ProgID, means nothing to connect
					// to and the method returns quietly.
					Type type = GetServerType(ref mStatus.Location);
					if (type == null)
					{
						return;
					}

					// The other connection is offered for reuse only when it resolves to the same
					// COM type.
					if (try_first != null && type != GetServerType(ref try_first.mStatus.Location))
					{
						try_first = null;
					}

					ConnectServer(type, try_first);

					SetClientName();

					// Version is cleared so the status refresh fills it from the new server.
					mStatus.Version = null;
					UpdateServerStatus(ref mStatus);
					connect_test = true;
				}
				catch (Exception e)
				{
					Log.Exception(e);
					mStatus.State = ServerStatus.States.Disconnected;
					// After a connect failure the state is Disconnected, the subclass releases
					// what it holds and shutdown is not subscribed.
					DisconnectServer();
					LogMsg("Connection failed : " + e.Message);
				}

				if (connect_test) SubscribeShutdown(try_first);
			}
		}

		#region IOPCShutdown Members

		public void ShutdownRequest(string reason)
		{
			DisconnectServer();

			string message = "Server is shutting down";
			if (!string.IsNullOrEmpty(reason)) message = message + " because : " + reason;

			LogMsg(message);

			if (mSharedConnection != null) mSharedConnection.ShutdownRequest("shared connection shutdown");
		}
		#endregion

		private Type GetServerType(ref ServerLocationData location)
		{
			// A class id takes priority over the ProgID.
			if (location.ClassId != Guid.Empty) return Type.GetTypeFromCLSID(location.ClassId, location.HostMachine);
			if (string.IsNullOrEmpty(location.ServerProgId)) return null;
			return Type.GetTypeFromProgID(location.ServerProgId, location.HostMachine);
		}

		private void SubscribeShutdown(IServerConnection test)
		{
			string message = "Connection established - Shutdown notification ";
			// With the same server object as the other connection, only that connection advises,
			// and it forwards shutdowns here.
			if ((test != null) && (test.ServerInterface() == ServerInterface()))
			{
				test.mSharedConnection = this;
				message += "shared";
			}
			else
				try
				{
					var container = (IConnectionPointContainer)ServerInterface();
					Guid guid = typeof(IOPCShutdown).GUID;
					IConnectionPoint connect;
					container.FindConnectionPoint(ref guid, out connect);
					connect.Advise(this, out _);
					message += "enabled";
				}
				catch (Exception e)
				{
					Log.Exception(e);
					message = message + "unavailable : " + e.Message;
				}

			LogMsg(message);
		}

		public void LogMsg(string message)
		{
			mOwner.LogMsg(ConnectionType(), message);
		}

		public string GetErrorText(int hresult)
		{
			string text = string.Empty;

			// Server.ErrorText is tried first with the server's GetErrorString as fallback; if
			// that throws, text keeps whatever ErrorText left in it.
			if (!Server.ErrorText(hresult, out text))
			{
				var server = (IOPCCommon)ServerInterface();
				try
				{
					server.GetErrorString(hresult, out text);
				}
				catch (Exception e)
				{
					Log.Exception(e);
				}
			}
			return text;
		}
	}
}
