using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.Communication.RobICI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using RobICI.NET.Transport;
using RobIciStandIn;
using Xunit;

namespace Communication.Tests
{
    /// <summary>One RobICI node stand-in on 127.0.0.1 for the RobICI data server tests.</summary>
    public class RobIciNodeFixture : IDisposable
    {
        public readonly RobIciNode Node = new RobIciNode("ips-node");

        public RobIciNodeFixture()
        {
            Node.AddSignal("dev:1/flow", "Float", "ccm", 0.0);
            Node.AddSignal("dev:1/enable", "Boolean", "", false);
            // The node's port is fixed; another test assembly may hold it for a while.
            for (int i = 0; ; i++)
            {
                try
                {
                    Node.Start(RobIciNode.DefaultPort, new IPEndPoint(IPAddress.Loopback, Connection.UDP_DEFAULT_MULTICAST_PORTNO));
                    break;
                }
                catch (SocketException) when (i < 120)
                {
                    Thread.Sleep(500);
                }
            }
        }

        public void Dispose()
        {
            Node.Dispose();
        }
    }

    /// <summary>The RobICI data server plug-in (070) against the node stand-in.</summary>
    public class RobIciServerTests : IClassFixture<RobIciNodeFixture>
    {
        [Fact]
        public void RobIciServer_BrowsesReadsWritesAndSubscribesTags()
        {
            using (var server = new RobIciServer("RobIci", "ici1", "127.0.0.1", "", ""))
            {
                Wait.Until(() => server.DataAccessStatus == ServerState.Connected);

                var found = new List<string>();
                var complete = new BlockingCollection<SearchResult>();
                server.BrowseTags((s, tag) => found.Add(tag.TagName), (s, tags, result) => complete.Add(result));
                SearchResult searched;
                Assert.True(complete.TryTake(out searched, 10000));
                Assert.Equal(SearchResult.Success, searched);
                Assert.Equal(new[] { "dev:1/flow", "dev:1/enable" }, found);

                IDataServerGroup group = server.AddServerGroup("g1");
                group.Active = true;
                IDataServerTag flow = group.AddTag("dev:1/flow");
                Assert.Null(group.AddTag("dev:9/none"));
                Assert.Equal(1, server.GetNumberOfTags(false));
                Assert.Equal("ccm", flow.Unit);

                var values = new BlockingCollection<object>();
                flow.OnDataBulkChanged += (t, changes) => { foreach (DataChange c in changes) values.Add(c.Value); };
                flow.Value = 1.5;
                object value;
                do
                {
                    Assert.True(values.TryTake(out value, 10000));
                }
                while (!value.Equals(1.5));
                Assert.Equal(TagQuality.Good, flow.Quality);
            }
        }

        [Fact]
        public void RobIciGroup_TellsAScreenEachPeriodAndRemovesItsTags()
        {
            using (var server = new RobIciServer("RobIci", "ici2", "127.0.0.1", "", ""))
            {
                Wait.Until(() => server.DataAccessStatus == ServerState.Connected);
                IDataServerGroup group = server.AddServerGroup("screen");
                IDataServerTag flow = group.AddTag("dev:1/flow");
                group.Active = true;
                // As the screen's data source (016) does: it reads its tags on each group update.
                var shown = new BlockingCollection<object>();
                group.OnGroupUpdate += g => shown.Add(flow.Value);
                flow.Value = 2.5;
                object value;
                do
                {
                    Assert.True(shown.TryTake(out value, 10000));
                }
                while (!2.5.Equals(value));
                Assert.True(group.RemoveTag(flow));
                Assert.False(group.RemoveTag(flow));
                Assert.Empty(group.TagList);
            }
        }

        [Fact]
        public void RobIciServerScan_FindsTheAnnouncingNode()
        {
            // Mono does not report the loopback interface as up, so discovery would not listen
            // there by itself.
            UdpConnection.EnableInterface(IPAddress.Loopback);
            List<ServerLocationData> servers = null;
            Wait.Until(() => (servers = new RobIciServerScan().Scan(IPAddress.Loopback)).Any(s => s.HostMachine == "127.0.0.1"));
            ServerLocationData found = servers.Single(s => s.HostMachine == "127.0.0.1");
            Assert.Equal(ServerTypes.DataServer, found.ServerType);
            Assert.Equal("RobIci", found.Protocol);
        }
    }
}
