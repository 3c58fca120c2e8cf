/*
 * Tracks server addresses with the local time each was last seen. UpdateDiscovery refreshes an
 * address's timestamp, adding the address if new and then firing the discovery update. GetServers
 * returns the addresses seen within a maximum age, fifteen seconds by default.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace RobICI.NET.Transport
{
	internal class UdpDiscovery
	{
		private class server
		{
			public IPAddress address;
			public DateTime  last_seen;
		}

		private List<server> m_discovery_list = new List<server>();

		public UdpDiscovery()
		{
		}

		public IPAddress[] GetServers()
		{
			lock (m_discovery_list)
			{
				return GetServers(TimeSpan.FromSeconds(15.0));
			}
		}

		public IPAddress[] GetServers(TimeSpan max_age)
		{
			lock (m_discovery_list)
			{
				var names=new List<IPAddress>();
				foreach (var pair in m_discovery_list)
				{
					var age=DateTime.Now-pair.last_seen;
					// Entries are never removed, only filtered here; one last seen 20 s ago is
					// left out under the 15 s default.
					if (age<max_age)
						names.Add(pair.address);
				}
				return names.ToArray();
			}
		}

		public void UpdateDiscovery(IPAddress address)
		{
			lock (m_discovery_list)
			{
				bool changed=false;
				server state=null;
				foreach (var s in m_discovery_list)
				{
					if (s.address.Equals(address))
					{
						state=s;
						break;
					}
				}
				if (state==null)
				{
					state=new server();
					state.address=address;
					m_discovery_list.Add(state);
					changed=true;
				}
				state.last_seen=DateTime.Now;
				// Only a newly added address fires the update; refreshing a known one does not.
				if (changed)
					UdpConnection.FireDiscoveryUpdate();
			}
		}
	}
}
