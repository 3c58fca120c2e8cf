using System;
using System.Linq;
using System.Net;
using System.Threading;
using ici;
using ici.ips;
using Xunit;

namespace Ips.Tests
{
    /// <summary>
    /// ici (101) against the ICI stand-in library (stubs/IciNative), which answers as the IPS at
    /// 127.0.0.1.
    /// </summary>
    [Collection("ips")]
    public class IciTests
    {
        private readonly IciFixture _ici;

        public IciTests(IciFixture ici)
        {
            _ici = ici;
        }

        [Fact]
        public void IpsConnectsAndListsItsDevices()
        {
            IPS ips = _ici.Ips;
            Assert.Equal(NodeState.Online, ips.MainNode.State);
            Assert.Equal(new[] { "Applicator1", "Brush1", "Pump1" }, ips.Devices.Select(d => d.Name).OrderBy(n => n));
            Assert.Equal("IPS", ips.MainNode.Application.Name);
            Assert.Equal(new Version(4, 60, 0, 12), ips.MainNode.Application.Version);
            Assert.Equal("Applicator1", ips.GetDevicesOfType("applicator").Single().Name);
            Assert.Equal("/ips/index", ips.PathToIndexFiles);
        }
    }

    public class IciFixture : IDisposable
    {
        public readonly IPS Ips;

        public IciFixture()
        {
            Ips = new IPS(IPAddress.Loopback);
            for (int i = 0; i < 100 && !(Ips.MainNode.InitDevListCreated && Ips.Devices.Length == 3); i++)
                Thread.Sleep(50);
        }

        public void Dispose()
        {
            Ips.Dispose();
        }
    }

    [CollectionDefinition("ips")]
    public class IpsCollection : ICollectionFixture<IciFixture>
    {
    }
}
