using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.RWS
{
    /// <summary>
    /// The RWS subscriptions of one connection over one websocket. Subscription ids start at
    /// 100000, so the connection can tell them from RobApi1 cookies. Subscriptions made while
    /// disconnected are sent when Connect opens the websocket; events go to the handlers of their
    /// resource, on the context each subscription gave.
    /// </summary>
    internal class RwsSubscriptionManager : IRwsSubscriptionManager
    {
        private class Subscription
        {
            public string Resource;
            public Action<IRwsResponseItem> Handler;
            public Action<byte[]> BinaryHandler;
            public SynchronizationContext Context;
            public RwsEventPriority Priority;
            public bool SuppressInitialEvent;
        }

        private readonly RobControllerConnectionRWS _conn;
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);
        private readonly Dictionary<uint, Subscription> _subscriptions = new Dictionary<uint, Subscription>();
        private uint _nextId = 100000;
        private IRwsWebSocket _webSocket;

        public RwsSubscriptionManager(RobControllerConnectionRWS conn)
        {
            _conn = conn;
        }

        public event EventHandler ConnectionClosed;

        public async Task Connect()
        {
            await _semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                if (_webSocket != null)
                    return;
                var ws = _conn.RobApiContext.CreateRwsWebSocket(_conn.RwsClient, _conn.SynchronizationContext);
                ws.DataReceived += OnDataReceived;
                ws.BinaryDataReceived += OnBinaryDataReceived;
                ws.WebSocketClosed += OnWebSocketClosed;
                _webSocket = ws;
                foreach (var sub in _subscriptions.Values.GroupBy(s => s.Resource).Select(g => g.First()).ToList())
                    await ws.Subscribe(sub.Resource, sub.Priority, sub.SuppressInitialEvent).ConfigureAwait(false);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task Disconnect()
        {
            await _semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                var ws = _webSocket;
                _webSocket = null;
                if (ws == null)
                    return;
                ws.DataReceived -= OnDataReceived;
                ws.BinaryDataReceived -= OnBinaryDataReceived;
                ws.WebSocketClosed -= OnWebSocketClosed;
                await ws.Disconnect().ConfigureAwait(false);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<uint> Subscribe(string resource, Action<IRwsResponseItem> eventHandler, SynchronizationContext syncCtx, RwsEventPriority prio, bool suppressInitialEvent, Action<byte[]> binaryHandler)
        {
            await _semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                bool first = !_subscriptions.Values.Any(s => s.Resource == resource);
                uint id = _nextId++;
                var subscription = new Subscription
                {
                    Resource = resource,
                    Handler = eventHandler,
                    BinaryHandler = binaryHandler,
                    Context = syncCtx,
                    Priority = prio,
                    SuppressInitialEvent = suppressInitialEvent
                };
                lock (_subscriptions)
                    _subscriptions[id] = subscription;
                if (first && _webSocket != null)
                {
                    try
                    {
                        await _webSocket.Subscribe(resource, prio, suppressInitialEvent).ConfigureAwait(false);
                    }
                    catch
                    {
                        lock (_subscriptions)
                            _subscriptions.Remove(id);
                        throw;
                    }
                }
                return id;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task Unsubscribe(uint id)
        {
            await _semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                if (!_subscriptions.TryGetValue(id, out var sub))
                    return;
                lock (_subscriptions)
                    _subscriptions.Remove(id);
                if (_webSocket != null && !_subscriptions.Values.Any(s => s.Resource == sub.Resource))
                    await _webSocket.Unsubscribe(sub.Resource).ConfigureAwait(false);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        private List<Subscription> Snapshot()
        {
            lock (_subscriptions)
                return _subscriptions.Values.ToList();
        }

        private void OnDataReceived(object sender, RwsDataReceivedEventArgs e)
        {
            foreach (var sub in Snapshot().Where(s => s.Resource == e.Resource && s.Handler != null))
                Dispatch(sub.Context, () => sub.Handler(e.Item));
        }

        private void OnBinaryDataReceived(object sender, RwsBinaryDataReceivedEventArgs e)
        {
            foreach (var sub in Snapshot().Where(s => s.BinaryHandler != null))
                Dispatch(sub.Context, () => sub.BinaryHandler(e.Data));
        }

        private void OnWebSocketClosed(object sender, EventArgs e)
        {
            ConnectionClosed?.Invoke(this, EventArgs.Empty);
        }

        private static void Dispatch(SynchronizationContext ctx, Action action)
        {
            if (ctx != null)
                ctx.Post(_ => Helper.SafeCallback(action), null);
            else
                Helper.SafeCallback(action);
        }
    }
}
