using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using DRAVEVIO.Robotics.Paint.IPS.Base;
using DRAVEVIO.Robotics.Paint.IPS.CommandClient;
using IpsStandIn;
using Xunit;

namespace Ips.Tests
{
    /// <summary>
    /// 061 UserCommandClient and the 009 IPS.Base model against the console stand-in
    /// (stubs/IpsConsole) on a free port of 127.0.0.1.
    /// </summary>
    [Collection("ips")]
    public class ConsoleTests
    {
        private readonly ConsoleFixture _console;

        public ConsoleTests(ConsoleFixture console)
        {
            _console = console;
        }

        [Fact]
        public void UserCommandClientSendsCommandsAndReadsReplies()
        {
            using (var connected = new ManualResetEvent(false))
            using (var client = new UserCommandClient(IPAddress.Loopback, false))
            {
                client.ConnectionChanged += c => { if (c.Connected) connected.Set(); };
                client.Start();
                Assert.True(connected.WaitOne(10000));
                Assert.Equal(1, client.ConnectedMacID);
                Assert.Equal(new Version(4, 40), client.Version);
                Assert.True(client.IsIPSReady);

                string reply;
                Assert.Equal(UserCommandClient.CmdResult.Success, client.SendCommand("ips ic 20 Pump1", out reply));
                Assert.Equal("IPS/Brush1/Pump1", reply);
                Assert.Equal(UserCommandClient.CmdResult.Error, client.SendCommand("ips ic 20 NoSuchDevice", out reply));
                Assert.Null(client.ExecuteCommand("bogus"));
            }
        }

        /// <summary>
        /// A console of version 4.50 or later counts as ready once connected: the IPS model raises
        /// its ready event, which the machine view (079) follows.
        /// </summary>
        [Fact]
        public void NewerConsoleRaisesTheReadyEvent()
        {
            string port = Environment.GetEnvironmentVariable("IPS_CONSOLE_PORT");
            using (var console = new IpsConsole("4.50"))
            using (var connected = new ManualResetEvent(false))
            using (var ready = new ManualResetEvent(false))
            {
                console.Start();
                Environment.SetEnvironmentVariable("IPS_CONSOLE_PORT", console.Port.ToString());
                IPS ips = null;
                try
                {
                    ips = new IPS(IPAddress.Loopback);
                    ips.OnConnectionChanged += c => { if (c.Connected) connected.Set(); };
                    ips.OnIPSReadyStateChanged += c => { if (c.IsIPSReady) ready.Set(); };
                    Assert.True(connected.WaitOne(10000));
                    Assert.True(ips.IsIPSReady);
                    Assert.True(ready.WaitOne(10000));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("IPS_CONSOLE_PORT", port);
                    if (ips != null)
                        ips.Dispose();
                }
            }
        }

        [Fact]
        public void UserCommandClientWithoutConsoleIsOffline()
        {
            using (var client = new UserCommandClient(IPAddress.Parse("127.0.0.2"), false))
            {
                client.Connect();
                Assert.False(client.Connected);
                string reply;
                Assert.Equal(UserCommandClient.CmdResult.Offline, client.SendCommand("ver appinfo", out reply));
                Assert.Null(IPS.GetVersion(IPAddress.Parse("127.0.0.2")));
            }
        }

        [Fact]
        public void ModelListsTheDevicesOfItsMacWithSignalsAndParameters()
        {
            int protocol = -1;
            Version version = null;
            Assert.True(IPS.IsHostIPS(IPAddress.Loopback, ref protocol, ref version), "the check IPSScanner makes first");
            Assert.Equal(new Version(4, 40, 0, 12), version);

            IPS ips = _console.Ips;
            Assert.Equal(new Version(4, 40, 0, 12), ips.Version);
            Assert.Equal(3, ips.ProtocolVersion);
            Assert.Equal(new[] { "Pump1", "Brush1" }, ips.Devices.Select(d => d.Name));
            Assert.Equal(new[] { "Pump1" }, ips.GetDevicesOfType("pump").Select(d => d.Name));

            Device pump = ips.FindDeviceByName("pump1");
            Assert.Equal(new[] { "Enable", "Connect", "Value", "SetPoint", "CurveNo" }, pump.Signals.Select(s => s.Name));
            Assert.Equal("ccm/min", pump.Signals["SetPoint"].Unit);
            Assert.Equal(typeof(bool), pump.Enable.GetUnitType());
            Assert.Equal(1, pump.Signals["CurveNo"].Value);

            Signal setPoint = pump.Signals["SetPoint"];
            setPoint.Value = 250.5f;
            Thread.Sleep(30);
            Assert.Equal(250.5f, setPoint.Value);

            Parameter maxVal = pump.FindParameterByName("MaxVal");
            Assert.Equal(1000f, maxVal.Value);
            Assert.Equal(2000f, maxVal.Maximum);
            maxVal.Value = 1500f;
            Assert.Equal(1500f, maxVal.Value);
            Assert.Throws<Exception>(() => maxVal.Value = 5000f);

            Device brush = ips.Devices["Brush1"];
            Assert.Same(setPoint, brush.Children["Paint"].Signal);
            Assert.Same(brush, pump.Parent);
        }

        [Fact]
        public void SignalSetFromADecimalStringUnderACommaCulture()
        {
            Signal setPoint = _console.Ips.Devices["Pump1"].Signals["SetPoint"];
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                setPoint.Value = "120.5";
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Thread.Sleep(30);
            Assert.Equal(120.5f, setPoint.Value);
        }

        [Fact]
        public void ProblemFollowsTheEnableSignal()
        {
            Device pump = _console.Ips.Devices["Pump1"];
            Assert.Equal(Device.ProblemCode.NoProblem, pump.Problem);
            pump.Enable.Value = false;
            try
            {
                Assert.Equal(Device.ProblemCode.Disabled, pump.Problem);
                Assert.Equal("Pump1: disabled", pump.ProblemText);
            }
            finally
            {
                pump.Enable.Value = true;
            }
        }

        [Fact]
        public void FilterFactorsAreReadAndSet()
        {
            Filter filter = _console.Ips.Devices["Pump1"].Signals["Value"].Filter;
            Assert.Equal("Pump1ValueFilter", filter.Name);
            Assert.Equal(new object[] { 0.5f, 1f }, filter.Factors.Select(f => f.Value));
            filter.Factors[1].Value = 2f;
            Assert.Equal(2f, filter.Factors[1].Value);
            string reply;
            Assert.True(_console.Ips.SendCommand("ips ic 17 Pump1ValueFilter", out reply));
            Assert.Equal("0.5 2", reply);
            Assert.Null(_console.Ips.Devices["Pump1"].Signals["SetPoint"].Filter);
        }

        [Fact]
        public void CalibrationRunsAndTheCurveFollows()
        {
            Device pump = _console.Ips.Devices["Pump1"];
            Curve curve = pump.Curve;
            Assert.Equal(1, curve.CurveNo);
            Assert.Equal(6, curve.Points);
            Assert.Equal(20f, curve.Step);

            Calibration calibration = pump.Calibrations.Single();
            Assert.Equal("Flow calibration", calibration.Name);
            Parameter volume = calibration.Parameters["Volume"];
            Assert.Equal(100f, volume.Value);
            volume.Value = 50f;

            var states = new System.Collections.Concurrent.ConcurrentQueue<CalibrationState>();
            int curveChanges = 0;
            DRAVEVIO.Robotics.Paint.IPS.Base.ChangedEventHandler<Calibration> onState = c => states.Enqueue(c.State);
            DRAVEVIO.Robotics.Paint.IPS.Base.ChangedEventHandler<Curve> onCurve = c => Interlocked.Increment(ref curveChanges);
            calibration.StateChanged += onState;
            curve.CurveChanged += onCurve;
            try
            {
                Assert.True(calibration.Start());
                Assert.True(SpinWait.SpinUntil(() => states.Contains(CalibrationState.Calibrating), 10000), "calibrating " + string.Join(",", states));
                Assert.True(SpinWait.SpinUntil(() => states.Last() == CalibrationState.Idle, 10000), "idle");
                Assert.True(SpinWait.SpinUntil(() => curve.DynPoints.Count == 6 && curve.DynPoints[5] == 50f, 10000), "curve " + string.Join(",", curve.DynPoints));
                Assert.Equal(new[] { "Flow calibration of Pump1", "state idle" }, calibration.Report);
            }
            finally
            {
                calibration.StateChanged -= onState;
                curve.CurveChanged -= onCurve;
            }
        }
    }

    /// <summary>
    /// Starts the console stand-in and points the command client at it (IPS_CONSOLE_PORT).
    /// </summary>
    public class ConsoleFixture : IDisposable
    {
        public readonly IpsConsole Console = new IpsConsole();
        public readonly IPS Ips;

        public ConsoleFixture()
        {
            Console.Start();
            Environment.SetEnvironmentVariable("IPS_CONSOLE_PORT", Console.Port.ToString());
            using (var connected = new ManualResetEvent(false))
            {
                // The connection is made in the background, well after the handler is attached.
                Ips = new IPS(IPAddress.Loopback);
                Ips.OnConnectionChanged += c => { if (c.Connected) connected.Set(); };
                connected.WaitOne(10000);
            }
        }

        public void Dispose()
        {
            Ips.Dispose();
            Console.Dispose();
        }
    }
}
