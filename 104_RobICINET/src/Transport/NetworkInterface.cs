/*
 * Plain holder bundling a list of UDP connections, a multicast socket, a command socket and a
 * task.
 */
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace RobICI.NET.Transport
{
	internal struct NetworkInterface
	{
		public List<UdpConnection>   connections;
		public Socket                multicast;
		public Socket                command;
		public Task                  task;
	}
}
