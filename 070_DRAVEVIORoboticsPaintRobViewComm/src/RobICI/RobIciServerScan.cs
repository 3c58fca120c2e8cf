/*
 * Reports each address returned by discovery as a RobIci data server, with the address as both
 * name and node and N/a in the other fields; the node argument is not consulted.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using RobICI.NET;
using System.Collections.Generic;
using System.Net;

namespace DRAVEVIO.Robotics.Paint.RobView.Communication.RobICI
{
	public class RobIciServerScan : ServerScanner
	{
		public override List<ServerLocationData> Scan(IPAddress node)
		{
			List<ServerLocationData> result = new List<ServerLocationData>();

			RobIciDiscovery.GetAllServers();
	
			foreach (IPAddress ipAddr in RobIciDiscovery.GetAllServers())
			{
				result.Add(new ServerLocationData(ServerTypes.DataServer, "RobIci", ipAddr.ToString(), ipAddr.ToString(), "N/a", "N/a", "N/a"));
			}
			return result;
		}
	}
}
