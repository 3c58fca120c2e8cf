using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.Controller.RW6.Rws;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.RobApi2;
using Rw6StandIn;
using Xunit;

namespace Controller.Tests
{
    /// <summary>
    /// The RW6 plug-in's RWS data server (072 RwsServer) as Rw6DataServer creates it, over the RWS
    /// client (100) against the RW6 controller stand-in on 127.0.0.1.
    /// </summary>
    public class RwsTagTests : IDisposable
    {
        private readonly Rw6Controller _rws = new Rw6Controller("Default User", "robotics");
        private readonly RwsServer _server;

        public RwsTagTests()
        {
            _rws.AddSignal("doReady", "DO", "1");
            _rws.AddRapidData("T_ROB1", "pntloop", "nProgramIndex", "per", "num", "3");
            _rws.Start();
            _server = new RwsServer(new RobApi2Connection(_rws.Host, "Default User", "robotics"), "127.0.0.1");
        }

        public void Dispose()
        {
            _server.Dispose();
            _rws.Dispose();
        }

        private static void WaitFor(Func<bool> condition)
        {
            Assert.True(SpinWait.SpinUntil(condition, 10000));
        }

        [Fact]
        public void IoTagIsReadWrittenAndReportsChanges()
        {
            IDataServerGroup group = _server.AddServerGroup("Paint");
            IDataServerTag ready = group.AddTag("RW.IO.doReady");
            WaitFor(() => "1".Equals(ready.Value));
            // The first write once the tag shows its value reaches it over the subscription socket.
            var changes = new BlockingCollection<object>();
            ready.OnDataChanged += tag => changes.Add(tag.Value);
            ready.Value = "0";
            object changed;
            Assert.True(changes.TryTake(out changed, 10000));
            Assert.Equal("0", changed);
            Assert.Equal(1, _server.GetNumberOfGroups(false));
        }

        [Fact]
        public void BrowseCompletesAsFailedWhenTheControllerCannotBeReached()
        {
            var results = new BlockingCollection<SearchResult>();
            using (var offline = new RwsServer(new RobApi2Connection("127.0.0.1:1", "Default User", "robotics"), "127.0.0.1"))
            {
                offline.BrowseTags(null, (s, tags, result) => results.Add(result));
                Assert.True(results.TryTake(out SearchResult completed, 10000), "the search never completes");
                Assert.Equal(SearchResult.Failure, completed);
            }
        }

        /// <summary>A signal's tag in a new group, once the controller's changes reach it over the subscription socket.</summary>
        private IDataServerTag Subscribed(string name)
        {
            var states = new BlockingCollection<RobApi2ConnectionState>();
            _server.Connection.ConnectionChanged += (s, e) => states.Add(e.ConnectionState);
            IDataServerTag tag = _server.AddServerGroup(name).AddTag(name);
            WaitFor(() => tag.Value != null);
            RobApi2ConnectionState state;
            while (states.TryTake(out state, 10000) && state != RobApi2ConnectionState.WebsocketOpen) { }
            Assert.Equal(RobApi2ConnectionState.WebsocketOpen, state);
            return tag;
        }

        [Fact]
        public void IoTagWrittenFromTheGuiThreadReachesTheController()
        {
            IDataServerTag ready = Subscribed("RW.IO.doReady");
            // A button press: the write runs on a thread whose WinForms context only that thread serves.
            var gui = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                ready.Value = "0";
            }) { IsBackground = true };
            gui.SetApartmentState(ApartmentState.STA);
            gui.Start();
            Assert.True(gui.Join(10000), "the GUI thread hangs in the write");
            WaitFor(() => "0".Equals(ready.Value));
        }

        [Fact]
        public void AnalogTagRefusesText()
        {
            _rws.AddSignal("aoFlow", "AO", "1.5");
            IDataServerTag flow = Subscribed("RW.IO.aoFlow");
            var changes = new BlockingCollection<object>();
            flow.OnDataChanged += tag => changes.Add(tag.Value);
            flow.Value = "abc";
            flow.Value = "2.5";
            Assert.True(changes.TryTake(out object changed, 10000));
            Assert.Equal("2.5", changed);
        }

        [Fact]
        public void RapidPersistentTagReadsItsValue()
        {
            IDataServerTag index = _server.AddServerGroup("Rapid").AddTag("RW.PER.T_ROB1.nProgramIndex");
            WaitFor(() => index.Value != null);
            Assert.Equal("3", index.Value.ToString());
        }

        [Fact]
        public void NamesOutsideIoAndPersistentsAreRefused()
        {
            IDataServerGroup group = _server.AddServerGroup("Other");
            Assert.ThrowsAny<Exception>(() => group.AddTag("RW.IO.a.b"));
            Assert.ThrowsAny<Exception>(() => group.AddTag("RW.XY.doReady"));
            Assert.ThrowsAny<Exception>(() => _server.AddServerGroup(""));
        }
    }
}
