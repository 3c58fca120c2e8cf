extern alias paint065;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Rw6StandIn;
using WebSocketSharp.Server;
using Xunit;
using Paint065 = paint065::DRAVEVIO.Robotics.RobApi2.Paint;

namespace RobApi2.Tests
{
    /// <summary>The older RWS client generation (065) against the RW6 controller stand-in.</summary>
    public class OlderRobApi2ConnectionTests
    {
        [Fact]
        public async Task LogsInAndReadsWritesAndSubscribesIoSignals()
        {
            using (var controller = new Rw6Controller("operator", "secret"))
            {
                controller.AddSignal("doReady", "DO", "1");
                controller.Start();
                new Paint065.TransportFactory().Configure();
                using (var connection = new Paint065.RobApi2Connection("127.0.0.1", "operator", "secret", controller.Port))
                {
                    var states = new BlockingCollection<Paint065.RobApi2ConnectionState>();
                    connection.ConnectionChanged += (s, e) => states.Add(e.ConnectionState);
                    var ready = (await connection.IoSystem.GetSignalsAsync()).Single();
                    Assert.Equal(new[] { "doReady", "1" }, new[] { ready.Name, ready.Value });
                    var values = new BlockingCollection<string>();
                    ready.Changed += (s, e) => values.Add(e.Value);
                    Paint065.RobApi2ConnectionState state;
                    while (states.TryTake(out state, 10000) && state != Paint065.RobApi2ConnectionState.WebsocketOpen)
                    {
                    }
                    Assert.True(await ready.SetValue("0"));
                    string value;
                    Assert.True(values.TryTake(out value, 10000));
                    Assert.Equal("0", value);
                }
            }
        }

        [Fact]
        public async Task SymbolLookupForASecondTaskGivesThatTasksSymbolAfterTheFirstTasksBlockIsCached()
        {
            using (var controller = new Rw6Controller("operator", "secret"))
            {
                controller.AddRapidData("T_ROB1", "pntloop", "nProgramIndex", "per", "num", "1");
                controller.AddRapidData("T_ROB2", "pntloop", "nProgramIndex", "per", "num", "2");
                controller.Start();
                new Paint065.TransportFactory().Configure();
                using (var connection = new Paint065.RobApi2Connection("127.0.0.1", "operator", "secret", controller.Port))
                {
                    await connection.Rapid.Symbols.GetSymbolAsync("nProgramIndex", "per", "RAPID/T_ROB1");
                    var symbol = await connection.Rapid.Symbols.GetSymbolAsync("nProgramIndex", "per", "RAPID/T_ROB2");
                    Assert.Equal("RAPID/T_ROB2/pntloop/nProgramIndex", symbol.SymbUrl);
                }
            }
        }

        private class HelloBye : WebSocketBehavior
        {
            protected override void OnOpen()
            {
                Send("hello");
                Send("bye");
            }
        }

        [Fact]
        public void EachOfTwoMessageHandlersGetsAWebsocketMessageOnce()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new WebSocketServer(IPAddress.Loopback, port, false);
            server.AddWebSocketService<HelloBye>("/hello");
            server.Start();
            try
            {
                var socket = new Paint065.TransportFactory().GetWebSocket("ws://127.0.0.1:" + port + "/hello");
                var seen = new BlockingCollection<string>();
                socket.OnMessage += (s, e) => seen.Add(e.Data);
                socket.OnMessage += (s, e) => seen.Add(e.Data);
                socket.Connect();
                string data;
                int hellos = 0;
                while (seen.TryTake(out data, 10000) && data == "hello")
                {
                    hellos++;
                }
                socket.Close();
                Assert.Equal(new object[] { 2, "bye" }, new object[] { hellos, data });
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
