/*
 * Finds servers. Before every lookup it enables each IPv4 unicast address of every interface that
 * is up on UdpConnection, then asks UdpConnection for server addresses. GetServers passes a
 * one-minute span and GetAllServers uses the overload without one. GetDiscoveryInfo also queries
 * each address over a separate raw TCP socket for module info. It keeps only servers that report a
 * module in the Application category.
 */
using Newtonsoft.Json.Linq;
using RobICI.NET.JsonRpc;
using RobICI.NET.Transport;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace RobICI.NET
{
    public class RobIciDiscovery
    {
        public static IPAddress[] GetServers()
        {
            SetupMulticastOnAllInterfaces();
            return UdpConnection.GetServers(new TimeSpan(0, 0, 1, 0));
        }

        public static IPAddress[] GetAllServers()
        {
            SetupMulticastOnAllInterfaces();
            return UdpConnection.GetServers();
        }

        public static DiscoveryInfo[] GetDiscoveryInfo()
        {
            SetupMulticastOnAllInterfaces();
            var ips = UdpConnection.GetServers();
            var res = new List<DiscoveryInfo>();
            foreach (var ip in ips)
            {
                var appInfo = ReadAppInfo(ip);
                if (appInfo != null)
                    res.Add(new DiscoveryInfo(ip, appInfo));
            }

            return res.ToArray();
        }

        /// <summary>
        /// Returns null on any failure; the exception is logged. The whole exchange is one
        /// connection to the default service port with a 1-second receive timeout. The receive
        /// timeout does not limit Connect.
        /// </summary>
        private static ModuleInfo ReadAppInfo(IPAddress ip)
        {
            try
            {
                IPEndPoint endPoint = new IPEndPoint(ip, Connection.ROBICI_DEFAULT_SERVICE_PORT);
                using (var s = new Socket(SocketType.Stream, ProtocolType.Tcp))
                {
                    s.ReceiveTimeout = 1000;
                    s.Connect(endPoint);
                    byte[] outBuffer = new byte[10240];
                    var request = Encoding.UTF8.GetBytes("{ \"jsonrpc\": \"2.0\", \"method\": \"Application.ModuleInfo\", \"id\": 1  }");
                    s.Send(request);

                    int bytesRec = 0;
                    // Returns after the first received chunk of at most 10240 bytes. A reply split
                    // across several reads is parsed from that first chunk alone, and a parse
                    // failure goes to the catch.
                    while ((bytesRec = s.Receive(outBuffer)) > 0)
                    {
                        var strValue = Encoding.UTF8.GetString(outBuffer, 0, bytesRec);
                        var response = TcpConnection.ReadNextMessage(new Newtonsoft.Json.JsonTextReader(new StringReader(strValue))) as RobICI.NET.JsonRpc.Response;


                        // A message that is not a Response gives null here, and the resulting
                        // exception is caught. FirstOrDefault returns null when no module has
                        // Category "Application".
                        return response.Result.Select(m => new ModuleInfo(m)).FirstOrDefault(m => m.Category == "Application");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// Skips interfaces that are not up and addresses that are not IPv4, such as IPv6.
        /// </summary>
        private static void SetupMulticastOnAllInterfaces()
        {
            foreach (var nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus != OperationalStatus.Up)
                    continue;

                foreach (var addr in nic.GetIPProperties().UnicastAddresses)
                {
                    if (addr.Address.AddressFamily != AddressFamily.InterNetwork)
                        continue;


                    UdpConnection.EnableInterface(addr.Address);
                }
            }
        }
    }
}
