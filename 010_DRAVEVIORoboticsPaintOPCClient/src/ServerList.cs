/*
 * Holds servers under unique connection names and passes each added server's event messages to the
 * list's own handlers. The Add overloads build a Server from location data and hand it to the main
 * Add, which rejects duplicates.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.OPC.Client
{
	public sealed class ServerList : ReadOnlyServerList
	{
		public ReadOnlyServerList AsReadOnlyCollection()
		{
			return this;
		}

		public event Server.EventMessageDelegate OnEventMessage;

		public Server Add(Server server)
		{
			// Names are compared exactly and case-sensitively; a duplicate throws before anything
			// is added.
			foreach (Server conn in InnerList)
				if (conn.ConnectionName == server.ConnectionName)
					throw new ArgumentException("Duplicate Name : " + server.ConnectionName);
			InnerList.Add(server);
			// This subscribes the handlers the list has at this moment; handlers added to the list
			// later are not forwarded to servers already in it.
			server.OnEventMessage += OnEventMessage;
			return server;
		}

		public Server Add(string ConnectionName, ServerLocation Location)
		{
			return Add(new Server(ConnectionName, Location));
		}

		public Server Add(string ConnectionName, ServerCategories category, string ServerName)
		{
			return Add(new Server(ConnectionName, category, ServerName));
		}

		public Server Add(string ConnectionName, ServerCategories category, string ServerName, string HostMachine)
		{
			return Add(new Server(ConnectionName, category, ServerName, HostMachine));
		}

		public Server Add(string ConnectionName, ServerCategories category, Guid ClassId)
		{
			return Add(new Server(ConnectionName, category, ClassId));
		}

		public Server Add(string ConnectionName, ServerCategories category, Guid ClassId, string HostMachine)
		{
			return Add(new Server(ConnectionName, category, ClassId, HostMachine));
		}

		/// <summary>
		/// Removing neither disposes the server nor unsubscribes its handlers.
		/// </summary>
		public void Remove(Server Connection)
		{
			InnerList.Remove(Connection);
		}

		public void RemoveAt(int index)
		{
			Server Connection = this[index];
			InnerList.RemoveAt(index);
		}

		public void Clear()
		{
			while (Count > 0)
				RemoveAt(0);
		}
	}
}
