using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Threading;
using RobICI.NET;
using RobICI.NET.Transport;
using RobIciStandIn;
using Xunit;

namespace RobApi2.Tests
{
    /// <summary>Starts one RobICI node stand-in on 127.0.0.1 for the RobICI tests.</summary>
    public class RobIciNodeFixture : IDisposable
    {
        public readonly RobIciNode Node = new RobIciNode("ips-node");

        public RobIciNodeFixture()
        {
            Node.AddSignal("dev:1/flow", "Float", "ccm", 0.0);
            Node.AddSignal("dev:1/enable", "Boolean", "", false);
            Node.AddSignal("dev:2/pressure", "Integer", "mbar", 300);
            Node.Start(RobIciNode.DefaultPort, new IPEndPoint(IPAddress.Loopback, Connection.UDP_DEFAULT_MULTICAST_PORTNO));
        }

        public void Dispose()
        {
            Node.Dispose();
        }
    }

    /// <summary>The RobICI JSON-RPC client (104) against the node stand-in.</summary>
    public partial class RobIciTests : IClassFixture<RobIciNodeFixture>
    {
        private static void WaitUntil(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(condition());
        }

        private static RobIciConnection Connect()
        {
            var connection = new RobIciConnection(IPAddress.Loopback);
            WaitUntil(() => connection.Connected);
            return connection;
        }

        [Fact]
        public void ListsReadsWritesAndSubscribesSignals()
        {
            using (var connection = Connect())
            {
                var signals = connection.Signals.GetSignals().ToList();
                Assert.Equal(new[] { "dev:1/flow", "dev:1/enable", "dev:2/pressure" }, signals.Select(s => s.Path));
                Assert.Equal(new[] { SignalType.Float, SignalType.Boolean, SignalType.Integer }, signals.Select(s => s.SignalType).ToArray());
                Assert.Equal(300L, signals[2].Value);

                var flow = signals[0];
                var values = new BlockingCollection<object>();
                flow.Changed += (s, e) => values.Add(e.Value);
                flow.Value = 1.5;
                object value;
                do
                {
                    Assert.True(values.TryTake(out value, 10000));
                }
                while (!value.Equals(1.5));
                Assert.Equal(SignalQuality.Good, flow.Quality);

                signals[1].Value = true;
                Assert.Equal(true, signals[1].Value);
            }
        }

        [Fact]
        public void TwoSignalsOfOnePathEndTheNodeSubscriptionWhenBothLetGo()
        {
            using (var connection = Connect())
            {
                var first = connection.Signals.GetSignals().Single(s => s.Path == "dev:2/pressure");
                var second = connection.Signals.GetSignals().Single(s => s.Path == "dev:2/pressure");
                EventHandler<SignalChanged> handler = (s, e) => { };
                first.Changed += handler;
                second.Changed += handler;
                first.Changed -= handler;
                second.Changed -= handler;
                WaitUntil(() => connection.Signals.GetSubscriptionStatus().Subscribers == 0);
            }
        }

        [Fact]
        public void ConfigDomainReadsAndChangesTheNode()
        {
            using (var connection = Connect())
            {
                var config = connection.ConfigDomain;
                Assert.Equal("booth-2", config.SetHostname("booth-2"));
                Assert.Equal("booth-2", config.GetHostname());
                Assert.Equal("1.0", config.GetModules().Single(m => m.Category == "Application").Version);
                Assert.True(config.SetIPAddress("wan", "127.0.0.1", true, "255.255.0.0"));
                var ip = config.GetIPAddressInfo().Single();
                Assert.Equal(new[] { "wan", "127.0.0.1", "255.255.0.0" }, new[] { ip.Interface, ip.Address, ip.Mask });
                Assert.True(ip.StaticIp);
                Assert.True(config.Restart());
            }
        }

        [Fact]
        public void IpSettingsAreCheckedBeforeAndByTheNode()
        {
            using (var connection = Connect())
            {
                Assert.Throws<ArgumentException>(() => connection.ConfigDomain.SetIPAddress("wan", "not-an-address", true, "255.0.0.0"));
                Assert.False(connection.ConfigDomain.SetIPAddress("eth9", "127.0.0.1", true, "255.0.0.0"));
            }
        }

        [Fact]
        public void DiscoveryFindsTheNode()
        {
            // Mono does not report the loopback interface as up, so discovery would not listen
            // there by itself.
            UdpConnection.EnableInterface(IPAddress.Loopback);
            WaitUntil(() => RobIciDiscovery.GetServers().Contains(IPAddress.Loopback));
            var info = RobIciDiscovery.GetDiscoveryInfo().Single(d => d.Ip.Equals(IPAddress.Loopback));
            Assert.Equal("RobICI node stand-in", info.Name);
        }
    }
}
