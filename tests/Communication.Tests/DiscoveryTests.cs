using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using DRAVEVIO.Robotics.Paint.RobView.Discovery;
using Xunit;

namespace Communication.Tests
{
    /// <summary>
    /// Discovery of other RobView instances (028) as the program starts it, with a second
    /// instance played by a UDP socket on 127.0.0.1.
    /// </summary>
    public class DiscoveryTests
    {
        private const int InPort = 6556, OutPort = 6557;

        [Fact]
        public void Discovery_AnswersWhoIsThere_ListsOtherRobViews_AndSaysGoodbye()
        {
            using (UdpClient peer = Bind())
            {
                int peerPort = ((IPEndPoint)peer.Client.LocalEndPoint).Port;
                var logs = new BlockingCollection<string>();
                var discovery = new Discovery("1.0");
                discovery.OnNewLogMessage += m => logs.Add(m);
                discovery.Start();

                // Another instance asks who is there (its listening port rides in the message).
                string reply = null;
                Wait.Until(() =>
                {
                    Send(peer, OutPort, "WhoIsThere^peer^2.0^" + peerPort + "^main;/plant");
                    reply = Receive(peer, 1500);
                    return reply != null;
                });
                Assert.StartsWith("WhoIsThereReply^", reply);
                Assert.Equal("1.0", reply.Split('^')[2]);

                // It answers this instance's question: it is listed as another RobView.
                Send(peer, InPort, "WhoIsThereReply^peer^2.0^" + peerPort + "^main;/plant");
                // On one machine the instance also hears its own question (same address as the peer); the peer is the one named peer.
                string log;
                do Assert.True(logs.TryTake(out log, 10000));
                while (!log.Contains("User peer"));
                Assert.Equal("Detected RobView Instance: Computer 127.0.0.1, User peer, version 2.0", log);
                var other = discovery.OtherRobViews.Single(o => o.SenderUser == "peer");
                Assert.Equal("127.0.0.1", other.SenderIPAddress);
                Assert.Equal("peer", other.SenderUser);

                discovery.Dispose();
                Assert.StartsWith("LeavingNetWork^", Receive(peer, 5000));
            }
        }

        [Fact]
        public void ReplyFromAPortAbove32767DoesNotBlockTheRepliesAfterIt()
        {
            using (UdpClient peer = Bind())
            {
                var logs = new ConcurrentQueue<string>();
                var discovery = new Discovery("1.0");
                discovery.OnNewLogMessage += m => logs.Enqueue(m);
                discovery.Start();
                try
                {
                    // One instance listens on port 40000, the next on 16556; both are detected.
                    Wait.Until(() =>
                    {
                        Send(peer, InPort, "WhoIsThereReply^far^2.0^40000^main;/plant");
                        Send(peer, InPort, "WhoIsThereReply^peer^2.0^16556^main;/plant");
                        return logs.Any(l => l.Contains("User peer"));
                    });
                    Assert.Contains(logs, l => l.Contains("User far"));
                }
                finally
                {
                    discovery.Dispose();
                }
            }
        }

        /// <summary>A peer's socket, on the first free port from 16556 on.</summary>
        private static UdpClient Bind()
        {
            for (int port = 16556; ; port++)
            {
                try
                {
                    return new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
                }
                catch (SocketException) when (port < 16656)
                {
                }
            }
        }

        private static void Send(UdpClient client, int port, string message)
        {
            byte[] data = Encoding.ASCII.GetBytes(message + "^" + DateTime.Now.ToLongTimeString() + ";\r\n");
            client.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, port));
        }

        private static string Receive(UdpClient client, int milliseconds)
        {
            client.Client.ReceiveTimeout = milliseconds;
            var from = new IPEndPoint(IPAddress.Any, 0);
            try
            {
                return Encoding.ASCII.GetString(client.Receive(ref from));
            }
            catch (SocketException)
            {
                return null;
            }
        }
    }
}
