using System.Diagnostics;
using System.Linq;
using System.Reflection;
using DRAVEVIO.PCSdk.Install;
using Xunit;

namespace ControllerApi.Tests
{
    /// <summary>
    /// What the PC SDK's counter installer (001) would install, without installing it.
    /// </summary>
    public class PCounterInstallerTests
    {
        [Fact]
        public void TheInstallerCreatesTheCountersThePcSdkOpens()
        {
            var installer = new PCounterInstaller();
            var counters = (CounterCreationDataCollection)typeof(PCounterInstaller)
                .GetField("_counters", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(installer);

            // DRAVEVIO.Robotics.PCounter opens these names in the category "DRAVEVIO Robotics PC SDK".
            Assert.Equal(new[] { "Controller Requests", "Controller Events", "Connected Controllers" },
                counters.Cast<CounterCreationData>().Select(c => c.CounterName));
            Assert.All(counters.Cast<CounterCreationData>(), c => Assert.False(string.IsNullOrEmpty(c.CounterHelp)));
            Assert.Equal(PerformanceCounterType.NumberOfItems32, counters[2].CounterType);
        }
    }
}
