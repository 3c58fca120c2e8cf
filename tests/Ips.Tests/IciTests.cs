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
        private readonly Device _pump;

        public IciTests(IciFixture ici)
        {
            _ici = ici;
            _pump = ici.Ips.GetDevice("Pump1");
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

        [Fact]
        public void CalibrationRunsAndRenewsTheCurves()
        {
            Device owner = _ici.Ips.GetXYCurveDevices().Single();
            Assert.Same(_pump, owner);
            Assert.Equal(4, _pump.Curves.Length);
            Assert.Equal(new float[] { 0, 10, 30, 50, 70, 90 }, _pump.Curves[2].Points);
            Assert.Equal(20f, _pump.Curves[0].Step);

            Calibrator calibrator = _ici.Ips.Calibrators.Single();
            Assert.Equal("FlowCalibration", calibrator.Name);
            Calibration calibration = calibrator.GetCalibrations(_ici.Ips.MainNode).Single();
            Assert.Same(_pump, calibration.Device);
            CalibrationArgument argument = calibration.GetArguments().Single();
            Assert.Equal("Volume", argument.Name);
            Assert.True(calibration.Start(new[] { 200f }));
            Assert.True(SpinWait.SpinUntil(() => calibration.State == CalibrationState.Success, 5000));
            Assert.Equal(100f, calibration.PercentDone);
            Assert.Equal("started\nCalibration of Pump1 completed\n", calibration.Report);
            Assert.True(SpinWait.SpinUntil(() => _pump.Curves[3].Points[5] == 200f, 5000), "the curve multicast renews the curve");
        }

        [Fact]
        public void UserCommandsAndNodeQueriesGoThroughExecute()
        {
            usercmd.response ok = usercmd.execute(_ici.Ips.MainNode, "ver appinfo");
            Assert.Equal((int)usercmd.result.ok, ok.result);
            Assert.Equal("IPS v4.60 (ICI stand-in)", ok.reply);
            Assert.Equal((int)usercmd.result.cmd_not_found, usercmd.execute(_ici.Ips.MainNode, "nonsense").result);

            bool complete, success;
            Assert.True(NodeInfo.GetStartupComplete(_ici.Ips.MainNode, out complete, out success));
            Assert.True(complete && success);
            Assert.Equal(TimeSpan.FromHours(1), NodeInfo.GetUptime(_ici.Ips.MainNode));
            Assert.True(_ici.Ips.MainNode.IsConfigLoaded);
        }

        [Fact]
        public void ScanFindsTheNodeAndConnectionsLinkTheDevices()
        {
            Assert.Contains(IciClientNode.Instance.Who(), n => n.Address == "127.0.0.1");
            Device brush = _ici.Ips.GetDevice("Brush1");
            DeviceConnection paint = brush.Children.Single();
            Assert.Equal("Paint", paint.Name);
            Assert.Same(_pump.FindSignal("SetPoint"), paint.Signal);
            Assert.Same(brush, _pump.Parent);

            LcmItem item = LcmItem.DiscoverFrom(_ici.Ips.MainNode).Single();
            Assert.Equal("Value", item.SignalName);
            item.Reset();
            double max;
            Assert.True(item.ReadValue(out max));
        }

        [Fact]
        public void ClientListPlacesTheNodeOnItsPortAndAddress()
        {
            IciNode node = _ici.Ips.MainNode;
            Assert.Equal("eth0", node.HostPort.PortName);
            Assert.Same(node, node.HostPort.AttachedNodes.Single());
            Assert.Equal("127.0.0.1", node.Address);
        }
    }

    [Collection("ips")]
    public class IciSignalTests
    {
        private readonly Device _pump;

        public IciSignalTests(IciFixture ici)
        {
            _pump = ici.Ips.GetDevice("Pump1");
        }

        [Fact]
        public void SignalsAndParametersAreReadAndWritten()
        {
            Signal setPoint = _pump.FindSignal("setpoint");
            setPoint.Value = 250.0;
            Thread.Sleep(1100); // past the one-second cache of an unsubscribed signal
            Assert.Equal(250.0, setPoint.Value);
            Assert.Equal(typeof(bool), _pump.FindSignal("Enable").Value.GetType());
            Assert.Equal("ccm/min", setPoint.Unit);

            Parameter maxVal = _pump.Parameters.Single(p => p.Name == "MaxVal");
            Assert.Equal(1000.0, maxVal.Value);
            Assert.Equal(2000.0, maxVal.Info.MaxValue);
            maxVal.Value = 1500.0;
            Assert.True(SpinWait.SpinUntil(() => 1500.0.Equals(maxVal.Value), 5000), "the parameter change reaches the parameter");
        }

        [Fact]
        public void WritesTheNodeRefusesThrow()
        {
            Parameter serial = _pump.Parameters.Single(p => p.Name == "Serial");
            Assert.False(serial.Settable);
            Assert.Throws<IciException>(() => serial.Value = 1);
            Assert.Throws<IciException>(() => _pump.Parameters.Single(p => p.Name == "MinVal").Value = 5000.0);
        }

        [Fact]
        public void SubscribedSignalStreamsItsChanges()
        {
            Signal value = _pump.FindSignal("Value");
            var seen = new System.Collections.Concurrent.ConcurrentQueue<object>();
            ChangedEventHandler<SignalBase> handler = s => seen.Enqueue(s.Value);
            value.ValueChanged += handler;
            try
            {
                value.Value = 42.5;
                Assert.True(SpinWait.SpinUntil(() => seen.Contains(42.5), 5000));
            }
            finally
            {
                value.ValueChanged -= handler;
            }
        }

        [Fact]
        public void SetPointAboveMaximumRaisesTheDeviceAlarm()
        {
            Signal setPoint = _pump.FindSignal("SetPoint");
            setPoint.Value = 5000.0;
            Assert.True(SpinWait.SpinUntil(() => _pump.Alarm.Code == 3214, 5000));
            Assert.Equal("SetPoint Warning : SetPointHi", _pump.Alarm.Value);
            Assert.Same(setPoint, _pump.Alarm.Signal);
            setPoint.Value = 0.0;
        }

        [Fact]
        public void ParameterChangeCarriesTheNodeTime()
        {
            Parameter minVal = _pump.Parameters.Single(p => p.Name == "MinVal");
            minVal.Value = 10.0;
            Assert.True(SpinWait.SpinUntil(() => 10.0.Equals(minVal.Value), 5000));
            Assert.InRange(minVal.TimeStamp, DateTime.Now.AddMinutes(-1), DateTime.Now);
            minVal.Value = 0.0;
        }

        [Fact]
        public void DeviceAlarmIsReportedClearedFiveSecondsAfterItsLastMessage()
        {
            var codes = new System.Collections.Concurrent.ConcurrentQueue<int>();
            ChangedEventHandler<SignalBase> handler = s => codes.Enqueue(((ElogSignal)s).Code);
            _pump.Alarm.ValueChanged += handler;
            try
            {
                Signal setPoint = _pump.FindSignal("SetPoint");
                setPoint.Value = 5000.0;
                Assert.True(SpinWait.SpinUntil(() => codes.Contains(3214), 5000));
                setPoint.Value = 0.0;
                while (codes.TryDequeue(out _)) { }
                Assert.True(SpinWait.SpinUntil(() => codes.Contains(0), 8000), "the cleared alarm is reported");
            }
            finally
            {
                _pump.Alarm.ValueChanged -= handler;
            }
        }
    }

    [Collection("ips")]
    public class IciReconnectTests
    {
        private readonly IciFixture _ici;

        public IciReconnectTests(IciFixture ici)
        {
            _ici = ici;
        }

        /// <summary>
        /// A node that goes away and comes back keeps its device objects: they are rebound to the
        /// new node, reported as changed, and their subscriptions are renewed.
        /// </summary>
        [Fact]
        public void ReconnectedNodeKeepsItsDevicesAndSubscriptions()
        {
            Device pump = _ici.Ips.GetDevice("Pump1");
            Signal value = pump.FindSignal("Value");
            var seen = new System.Collections.Concurrent.ConcurrentQueue<object>();
            ChangedEventHandler<SignalBase> handler = s => seen.Enqueue(s.Value);
            value.ValueChanged += handler;
            try
            {
                IciNode oldNode = _ici.Ips.MainNode;
                var changed = new ManualResetEvent(false);
                OnDeviceChangedDelegate onChanged = d => { if (d == pump) changed.Set(); };
                IciClientNode.Instance.OnDeviceChanged += onChanged;
                _ici.Ips.Dispose();
                Assert.True(SpinWait.SpinUntil(() => !IciClientNode.Instance.Nodes.Contains(oldNode), 5000), "the node is dropped");
                _ici.Connect();
                Assert.True(changed.WaitOne(5000), "the device is reported again");
                IciClientNode.Instance.OnDeviceChanged -= onChanged;

                Assert.Same(pump, _ici.Ips.GetDevice("Pump1"));
                Assert.NotSame(oldNode, pump.HostNode);
                Assert.Same(_ici.Ips.MainNode, pump.HostNode);
                value.Value = 7.5;
                Assert.True(SpinWait.SpinUntil(() => seen.Contains(7.5), 5000), "the renewed subscription streams");
            }
            finally
            {
                value.ValueChanged -= handler;
            }
        }
    }

    public class IciFixture : IDisposable
    {
        public IPS Ips;

        public IciFixture()
        {
            Connect();
        }

        public void Connect()
        {
            Ips = new IPS(IPAddress.Loopback);
            for (int i = 0; i < 100 && !(Ips.MainNode.InitDevListCreated && Ips.Devices.Length == 3); i++)
                Thread.Sleep(50);
        }

        public void Dispose()
        {
            Ips.Dispose();
            WaitUntilNodesDropped();
        }

        /// <summary>
        /// The client node drops a disconnected node on a pool thread; a collection that connects to
        /// 127.0.0.1 before that gets the same node back and loses it when the drop runs.
        /// </summary>
        internal static void WaitUntilNodesDropped()
        {
            SpinWait.SpinUntil(() => IciClientNode.Instance.Nodes.All(n => n == IciClientNode.Instance), 5000);
        }
    }

    [CollectionDefinition("ips")]
    public class IpsCollection : ICollectionFixture<IciFixture>, ICollectionFixture<ConsoleFixture>
    {
    }
}
