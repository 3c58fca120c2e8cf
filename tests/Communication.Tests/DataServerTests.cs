using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using DRAVEVIO.Robotics.Paint.RobView.Communication.DataServers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using Moq;
using Xunit;

namespace Communication.Tests
{
    /// <summary>
    /// The DDE and OPC data servers (070) as the plant structure creates them. No DDE or OPC
    /// server can run here (no DDEML, no COM activation), so they stay disconnected: what runs is
    /// their own bookkeeping of groups and tags, and their scanners finding nothing.
    /// </summary>
    public class DataServerTests
    {
        [Fact]
        public void DdeServer_SplitsTagPathsIntoTopicAndItem_AndStaysDisconnectedWithoutDde()
        {
            using (var server = new DDEServer("DDE", "dde1", "127.0.0.1", "EXCEL", "Sheet1"))
            {
                Assert.Equal(ServerState.Disconnected, server.DataAccessStatus);
                IDataServerGroup group = server.AddServerGroup("g1");
                IDataServerTag cell = group.AddTag("Sheet1.R1C1");
                IDataServerTag other = group.AddTag("Sheet2.R2C2");
                Assert.Equal("R1C1", cell.Name);
                Assert.Equal(2, server.GetNumberOfTags(false));
                Assert.Equal(TagQuality.Invalid, cell.Quality);
                Assert.Throws<ArgumentException>(() => group.AddTag("NoTopic"));

                Assert.True(group.RemoveTag(other));
                Assert.Equal(new[] { cell }, group.TagList);

                var result = new List<SearchResult>();
                server.BrowseTags(null, (s, tags, r) => result.Add(r));
                Assert.Equal(SearchResult.Duplicate, result.Single());
            }
            Assert.Empty(new DDEServerScan().Scan(IPAddress.Loopback));
        }

        [Fact]
        public void OpcServer_KeepsGroupsAndTags_AndAnswersABrowseFromItsCacheWhileDisconnected()
        {
            using (var plant = new TempDir())
            {
                var machine = new Mock<IMachine>();
                machine.Setup(m => m.PlantStructurePath).Returns(plant.Path);
                using (var server = new OPCServer("OPC", "opc1", "127.0.0.1", "Vendor.Da.1", "Vendor.Ae.1"))
                {
                    server.ParentMachine = machine.Object;
                    Assert.Equal(ServerState.Disconnected, server.DataAccessStatus);
                    IDataServerGroup group = server.AddServerGroup("g1");
                    group.AddTag("Robot1.Speed");
                    Assert.Equal(1, server.GetNumberOfTags(false));

                    var result = new List<SearchResult>();
                    server.BrowseTags(null, (s, tags, r) => { if (r == SearchResult.Cached) result.Add(r); });
                    Assert.Equal(SearchResult.Cached, result.Single());
                }
            }
            // On x86 and x86-64, Mono ends the process when a COM activation fails, so the scan runs only elsewhere.
            if (RuntimeInformation.ProcessArchitecture != Architecture.X64 && RuntimeInformation.ProcessArchitecture != Architecture.X86)
                Assert.Empty(new OPCServerScan().Scan(IPAddress.Loopback));
        }

        [Fact]
        public void FtpServer_ConnectsToThePortItsNodeNames()
        {
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var server = new DRAVEVIO.Robotics.Paint.RobView.Communication.FileServers.FTPServer("FTP", "ftp1", "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port, "/");
                System.Threading.Tasks.Task.Run(() => server.FileService.GetDir("/"));
                Assert.True(System.Threading.SpinWait.SpinUntil(listener.Pending, 10000));
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
