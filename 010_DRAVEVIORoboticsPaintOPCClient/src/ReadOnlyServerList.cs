/*
 * Read-only, typed list of Server objects; ServerList derives from it to add the members that
 * change the list.
 */
using System;
using System.Collections;

namespace DRAVEVIO.Robotics.Paint.OPC.Client
{
	public abstract class ReadOnlyServerList : ReadOnlyCollectionBase
	{
		public Server this[int index]
		{
			get { return (Server)InnerList[index]; }
		}

		public int IndexOf(Server Conn)
		{
			return InnerList.IndexOf(Conn);
		}

		public bool Contains(Server Conn)
		{
			return InnerList.Contains(Conn);
		}
	}
}
