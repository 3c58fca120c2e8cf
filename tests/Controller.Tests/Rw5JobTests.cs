using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using DRAVEVIO.Robotics.Controllers.Discovery;
using DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using RobotController;
using RobotStudio.Services.RobApi;
using Xunit;

namespace Controller.Tests
{
    [Collection("StandIn")]
    public class Rw5JobTests : IDisposable
    {
        private readonly StandInController _standIn;
        private readonly RobotControllerBase _controller;

        public Rw5JobTests()
        {
            new NetworkScanner();
            _standIn = ((StandInRobApiContext)RobApiSetup.LocalContext).Controller;
            _standIn.AddSignal("doReady", "DO", 1);
            _standIn.DeclareRapidData("T_ROB1", "pntloop", "nProgramIndex", "3");
            Type type = typeof(IRC5Controller).Assembly.GetTypes().Single(t =>
                t.GetCustomAttributes(typeof(RobotControllerInfo), true).Cast<RobotControllerInfo>().Any(a => a.TypeName == "IRC5"));
            _controller = (RobotControllerBase)Activator.CreateInstance(type, "Robot1", "127.0.0.1", _standIn.SystemId, "StandIn", "/tmp/g5c/ps", "Robot1");
            _controller.InitPlugin();
            Assert.True(SpinWait.SpinUntil(() => _controller.Connected, 20000), _controller.ConnectionStatus);
        }

        public void Dispose() => _controller.Dispose();

        [Fact]
        public void Explore()
        {
            Assert.Equal(ControllerState.MotorsOff, _controller.State);
            Assert.Equal(ControllerMode.Auto, _controller.Mode);
            var capi = (DRAVEVIO.Robotics.Controllers.Controller)typeof(IRC5Controller).GetField("_capiController", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_controller);
            try { var sig = capi.IOSystem.GetSignal("doReady"); Console.WriteLine("SIG " + sig.Value); } catch (Exception e) { Console.WriteLine("EXC " + e); }
            try { var rd = capi.Rapid.GetRapidData("T_ROB1", "pntloop", "nProgramIndex"); Console.WriteLine("RD " + rd.StringValue); Console.WriteLine("RD2 " + rd.Value);
            try { var f = typeof(DRAVEVIO.Robotics.Controllers.RapidDomain.RapidData); var ri = f.GetField("_rapid", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(rd); var sym = f.GetField("_symbol", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(rd); var df = ri.GetType().GetProperty("DataFactory", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(ri); Console.WriteLine("CR " + df.GetType().GetMethod("Create", new[] { sym.GetType(), typeof(string) }).Invoke(df, new object[] { sym, "3" })); } catch (Exception e) { Console.WriteLine("EXC3 " + e); }
 try { typeof(DRAVEVIO.Robotics.Controllers.RapidDomain.RapidData).GetMethod("GetRapidDataSize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(rd, new object[] { "x" }); } catch (Exception e) { Console.WriteLine("EXC2 " + e); } } catch (Exception e) { Console.WriteLine("EXC " + e); }
            IDataServerGroup group = _controller.DataServer.AddServerGroup("g");
            IDataServerTag io = group.AddTag("IO.Digital.doReady");
            Assert.Equal(1f, Convert.ToSingle(io.Value));
            IDataServerTag rapid = group.AddTag("Rapid.T_ROB1.pntloop.nProgramIndex");
            Assert.Equal("3", rapid.Value?.ToString());
        }
    }
}
