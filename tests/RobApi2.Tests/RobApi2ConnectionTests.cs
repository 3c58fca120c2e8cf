using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.Robotics.RobApi2;
using DRAVEVIO.Robotics.RobApi2.Paint;
using DRAVEVIO.Robotics.RobApi2.Rapid;
using Rw6StandIn;
using Xunit;

namespace RobApi2.Tests
{
    /// <summary>The RWS client (100) against the RW6 controller stand-in, one controller per test.</summary>
    public class RobApi2ConnectionTests : IDisposable
    {
        private readonly Rw6Controller _controller = new Rw6Controller("operator", "secret");
        private readonly BlockingCollection<RobApi2ConnectionState> _states = new BlockingCollection<RobApi2ConnectionState>();

        public RobApi2ConnectionTests()
        {
            _controller.AddSignal("diStart", "DI", "0");
            _controller.AddSignal("doReady", "DO", "1");
            _controller.AddRapidData("T_ROB1", "user", "reg1", "var", "num", "5");
            _controller.AddRapidData("T_ROB1", "user", "nMax", "con", "num", "10");
            _controller.AddRapidData("T_ROB1", "pntloop", "nProgramIndex", "per", "num", "0");
            _controller.AddCavity(1, 0);
            _controller.AddCavity(2, 4);
            _controller.Start();
        }

        public void Dispose()
        {
            _controller.Dispose();
        }

        private RobApi2Connection Connect(string password = "secret")
        {
            var connection = new RobApi2Connection(_controller.Host, "operator", password);
            connection.ConnectionChanged += (s, e) => _states.Add(e.ConnectionState);
            return connection;
        }

        private static T Next<T>(BlockingCollection<T> events, Func<T, bool> wanted = null)
        {
            T item;
            while (events.TryTake(out item, 10000))
            {
                if (wanted == null || wanted(item))
                {
                    return item;
                }
            }
            throw new TimeoutException("no matching event");
        }

        private void WebsocketOpen()
        {
            Next(_states, s => s == RobApi2ConnectionState.WebsocketOpen);
        }

        [Fact]
        public async Task LogsInAndReadsAndWritesIoSignals()
        {
            using (var connection = Connect())
            {
                var signals = (await connection.IoSystem.GetSignalsAsync()).ToList();
                Assert.Equal(new[] { "diStart", "doReady" }, signals.Select(s => s.Name));
                Next(_states, s => s == RobApi2ConnectionState.StatlessConnected);

                var ready = await connection.IoSystem.GetIoSignalAsync("DOREADY");
                Assert.Equal("1", ready.Value);
                var values = new BlockingCollection<string>();
                ready.Changed += (s, e) => values.Add(e.Value);
                WebsocketOpen();
                ready.Value = "0";
                Assert.Equal("0", Next(values));
            }
        }

        [Fact]
        public async Task WrongPasswordIsRefused()
        {
            using (var connection = Connect("wrong"))
            {
                await Assert.ThrowsAsync<RobApi2ConnectionException>(() => connection.IoSystem.GetSignalsAsync());
                Next(_states, s => s == RobApi2ConnectionState.Error);
            }
        }

        [Fact]
        public async Task ReadsWritesAndSubscribesRapidData()
        {
            using (var connection = Connect())
            {
                var reg1 = connection.Rapid.GetRapidVariable("T_ROB1/user/reg1");
                Assert.Equal("5", await reg1.GetValue());
                var values = new BlockingCollection<string>();
                await reg1.AddHandlerToChangedEvent((s, e) => values.Add(e.Value));
                WebsocketOpen();
                Assert.True(await reg1.WriteValue("7"));
                Assert.Equal("7", Next(values));

                var symbol = await connection.Rapid.Symbols.GetSymbolAsync("nProgramIndex", "per", "RAPID/T_ROB1");
                var persistent = await connection.Rapid.GetPersistentAsync(symbol);
                var changed = new BlockingCollection<string>();
                await persistent.AddHandlerToChangedEvent((s, e) => changed.Add(e.Value));
                Assert.True(await persistent.SetValueAsync("3"));
                Assert.Equal("3", Next(changed));
                Assert.Equal("3", await persistent.GetValueAsync());
            }
        }

        [Fact]
        public async Task SymbolLookupForASecondTaskGivesThatTasksSymbolAfterTheFirstTasksBlockIsCached()
        {
            _controller.AddRapidData("T_ROB2", "pntloop", "nProgramIndex", "per", "num", "2");
            using (var connection = Connect())
            {
                await connection.Rapid.Symbols.GetSymbolAsync("nProgramIndex", "per", "RAPID/T_ROB1");
                var symbol = await connection.Rapid.Symbols.GetSymbolAsync("nProgramIndex", "per", "RAPID/T_ROB2");
                Assert.Equal("RAPID/T_ROB2/pntloop/nProgramIndex", symbol.SymbUrl);
            }
        }

        [Fact]
        public async Task ConstantIsNotWritten()
        {
            using (var connection = Connect())
            {
                var max = connection.Rapid.GetRapidVariable("T_ROB1/user/nMax");
                Assert.False(await max.WriteValue("11"));
                Assert.Equal("10", await max.GetValue());
            }
        }

        [Fact]
        public async Task PaintCommandsFillTheJobQueue()
        {
            using (var connection = Connect())
            {
                var queues = new BlockingCollection<List<QueueEntry>>();
                await connection.Paint.JobQueue.AddHandlerToChangedEvent((s, e) => queues.Add(e.Queue.ToList()));
                WebsocketOpen();

                var result = await connection.Paint.Command.ExecuteCommandAsync(CommandId.JobQueueAppend, 5, 2, 0, 0, 0, 10);
                Assert.Equal(CommandResultCode.Ok, result.Result);
                var entry = Next(queues).Single();
                Assert.Equal(new[] { 5, 2, 10 }, new[] { entry.ProgramIndex, entry.MaterialIndex, entry.Quantity });
                Assert.Equal(entry.Id, (await connection.Paint.JobQueue.GetQueueAsync()).Single().Id);

                var unknown = await connection.Paint.Command.ExecuteCommandAsync(CommandId.SystemMotorsOn);
                Assert.Equal(CommandResultCode.UnknownCommand, unknown.Result);
            }
        }

        [Fact]
        public async Task AccumulatedVolumeGoesWithADecimalPointUnderACultureWithADecimalComma()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            using (var connection = Connect())
            {
                try
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                    var result = await connection.Paint.Command.ExecuteCommandAsync(CommandId.SetAccumulatedVolume, 3, 5, 12.5);
                    Assert.Equal(CommandResultCode.Ok, result.Result);
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                }
            }
        }

        [Fact]
        public async Task MaterialLoadChangesTheCavity()
        {
            using (var connection = Connect())
            {
                var cavities = (await connection.Paint.Cavity.GetCavitiesAsync()).ToList();
                Assert.Equal(new[] { 0, 4 }, cavities.Select(c => c.Material));
                var changes = new BlockingCollection<List<CavityItem>>();
                await connection.Paint.Cavity.AddHandlerToChangedEvent((s, e) => changes.Add(e.Cavities.ToList()));
                WebsocketOpen();

                Assert.True((await connection.Paint.Command.ExecuteCommandAsync(CommandId.MaterialLoad, 7, 0, 2)).Success);
                Assert.Equal(7, Next(changes).Single(c => c.No == 2).Material);
            }
        }

        [Fact]
        public async Task CycleAndRobotStateFollowTheController()
        {
            using (var connection = Connect())
            {
                Assert.Equal(CyclestateState.Idle, connection.Paint.CycleState.State);
                Assert.Equal(ExecutionState.Stopped, await connection.Rapid.Execution.GetExecutionStateAsync());
                Assert.Equal(RobotstateState.Stopped, connection.Paint.RobotState.State);

                var states = new BlockingCollection<RobotstateState>();
                await connection.Paint.RobotState.AddHandlerToChangedEvent((s, e) => states.Add(e.State));
                WebsocketOpen();
                Assert.True(await connection.Rapid.Execution.StartAsync());
                Assert.True((await connection.Paint.Command.ExecuteCommandAsync(CommandId.ExecuteProgram, 1)).Success);
                Next(states, s => s == RobotstateState.ExecutingJob);
            }
        }
    }
}
