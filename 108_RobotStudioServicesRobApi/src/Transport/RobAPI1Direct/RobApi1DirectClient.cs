/*
 * Keeps one TCP connection to a controller, optionally wrapped in TLS, and carries request,
 * subscribe and unsubscribe calls over the binary RobAPI message format. Connect or Reconnect
 * opens the socket and starts Run, which writes a connect message and then runs a blocking receive
 * loop on a thread-pool thread until the connection ends. Each outgoing call tags its message with
 * a transaction number and parks a callback or TaskCompletionSource in one of three pending
 * dictionaries; the receive loop removes the entry whose key matches a Response message and
 * completes it. Event messages are routed by event id to the subscription store, and on disconnect
 * or failure pending entries are completed or faulted so waiting callers resume.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.Transport.RobAPI1Direct
{
    internal class RobApi1DirectClient : IRobCommServer
    {
        /// <summary>
        /// Milliseconds used both as the socket receive timeout and as the idle interval after
        /// which the receive loop sends another keep-alive (AYA) message.
        /// </summary>
        private const int AyaTimeout = 5000;
        /// <summary>
        /// Static, so transaction numbers are shared by every client instance; each send takes
        /// Interlocked.Increment and casts it to ushort, so numbering wraps, e.g. 65536 becomes 0
        /// and 65537 becomes 1.
        /// </summary>
        private static int _transactionNo;
        /// <summary>
        /// Run writes this as the first message on each new connection, before the receive loop
        /// starts.
        /// </summary>
        private static readonly RobApiMessage ConnectMessage = RobApiMessageFactory.CreateFromRAM(RAMCauseOfTransmission.Cmd, 1, 0, RLMService.Control);
        private bool _isDisposed;
        /// <summary>
        /// Set by ForceDisconnect and DisposeAsync and cleared by Reconnect; the receive loop
        /// checks it only after each wait of up to 1000 ms.
        /// </summary>
        private bool _disconnect = false;
        private Action<RobApi1DirectClient> _onDisconnect;
        private bool _useTLS;
        private Action<bool> _networkStateHandler;
        private BinaryWriter _writer;
        private Stream _stream;
        private NetworkStream _networkStream;
        private RobApi1DirectSubscriptionStore _subscriptionDb;
        /// <summary>
        /// Used as the socket receive buffer size and reported by GetMaxMessageSize.
        /// </summary>
        private const int RobApiMaxMessageSize = 20480;
        private string _addressForLogging = "";
        /// <summary>
        /// Measures time since the last keep-alive was written or answered; the loop stops it while
        /// reading ElapsedMilliseconds and restarts it afterwards.
        /// </summary>
        private Stopwatch ayaWatchTimer = new Stopwatch();
        /// <summary>
        /// Keyed by transaction number; holds each SendCommand callback until its Response arrives
        /// or the connection drops.
        /// </summary>
        private ConcurrentDictionary<ushort, Action<RobApiResult>> _pendingTransactions = new ConcurrentDictionary<ushort, Action<RobApiResult>>();
        /// <summary>
        /// Subscribe and unsubscribe requests are also keyed by transaction number; the receive
        /// loop checks transactions first, then subscriptions, then unsubscriptions, so the first
        /// dictionary holding a number wins.
        /// </summary>
        private ConcurrentDictionary<ushort, TaskCompletionSource<RobEventData>> _pendingSubscriptions = new ConcurrentDictionary<ushort, TaskCompletionSource<RobEventData>>();
        private ConcurrentDictionary<ushort, TaskCompletionSource<RobEventData>> _pendingUnsubscriptions = new ConcurrentDictionary<ushort, TaskCompletionSource<RobEventData>>();
        /// <summary>
        /// Shared with the stream reader: its callbacks fill the message queue and set the signal,
        /// and RunReceiveLoop drains the queue.
        /// </summary>
        private ReadStateObject stateObject = new ReadStateObject();
        private AsyncRobApiStreamReader _streamReader = new AsyncRobApiStreamReader();
        private static readonly RobApiMessage AyaMessage = RobApiMessageFactory.CreateFromRAM(RAMCauseOfTransmission.AYA, 0xA00F0000, 0x803E0000, RLMService.AYA);

        /// <summary>
        /// onDisconnect is called when the connection ends so the owner can drop this client;
        /// connectionStateChanged gets true when Run starts and false when it ends;
        /// filterDuplicateEvents goes to the subscription store.
        /// </summary>
        public RobApi1DirectClient(Action<RobApi1DirectClient> onDisconnect, Action<bool> connectionStateChanged, bool useTLS, bool filterDuplicateEvents = false)
        {
            _onDisconnect = onDisconnect;
            _networkStateHandler = connectionStateChanged;
            _useTLS = useTLS;
            _subscriptionDb = new RobApi1DirectSubscriptionStore(filterDuplicateEvents);
        }

        public bool IsDisposed => _isDisposed;

        public void ForceDisconnect()
        {
            _disconnect = true;
        }

        /// <summary>
        /// async void, so callers cannot await it or see its exceptions; every failure, including a
        /// failed connect, is only logged.
        /// </summary>
        public async void Reconnect(string ipAddress, int portNo)
        {
            try
            {
                _disconnect = false;
                _addressForLogging = $"{ipAddress}:{portNo}";
                RobApi1DirectCommon.LogInfo("Reconnecting.", _addressForLogging);
                TcpClient tcpClient = CreateConnection(ipAddress, portNo);
                // Run is started before Resubscribe because its synchronous part writes the
                // connect message first, and its receive loop is what completes the subscribe
                // responses Resubscribe awaits; awaiting Run first would block until disconnect.
                var runTask = Run(tcpClient);

                await Resubscribe().ConfigureAwait(false);
                RobApi1DirectCommon.LogInfo("Reconnect - subscriptions restored.", _addressForLogging);

                await runTask.ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                RobApi1DirectCommon.LogError($"{ipAddress} threw {ex}");
            }
        }

        /// <summary>
        /// Unlike Reconnect, a failure to open the connection is thrown to the caller as a
        /// RobApiException with ROB_E_CONNECT; failures after that are handled inside Run.
        /// </summary>
        public void Connect(string ipAddress, int portNo)
        {
            _addressForLogging = $"{ipAddress}:{portNo}";
            RobApi1DirectCommon.LogInfo("Connecting...", _addressForLogging);
            try
            {
                TcpClient tcpClient = CreateConnection(ipAddress, portNo);
                // The Run task is discarded, so the receive loop keeps running in the background
                // and reports its end only through the state and disconnect callbacks.
                _ = Run(tcpClient).ConfigureAwait(false);
            }
            catch (Exception exc)
            {
                RobApi1DirectCommon.LogError($"{ipAddress} threw {exc}", _addressForLogging);
                throw new RobApiException(RobHResult.ROB_E_CONNECT, exc.Message);
            }
        }

        /// <summary>
        /// Subscriptions are restored one at a time, each awaiting the controller's response, so
        /// one unanswered request holds up the rest until Disconnect faults it.
        /// </summary>
        private async Task Resubscribe()
        {
            var subscriptions = _subscriptionDb.GetAllSubscriptionsForResubscribe();
            foreach (var subscription in subscriptions)
            {
                await SubscribeController(subscription);
            }
        }

        /// <summary>
        /// Sets _networkStream, _stream and _writer as side effects, so every later write goes to
        /// the newest connection.
        /// </summary>
        private TcpClient CreateConnection(string ipAddress, int portNo)
        {
            TcpClient tcpClient = new TcpClient();
            tcpClient.Connect(ipAddress, portNo);
            tcpClient.ReceiveBufferSize = RobApiMaxMessageSize;
            tcpClient.NoDelay = true;
            tcpClient.ReceiveTimeout = AyaTimeout;
            _networkStream = tcpClient.GetStream();

            if (_useTLS)
            {
                var sslStream = new SslStream(
                   _networkStream,
                   false,
                   (sender, certificate, chain, sslPolicyErrors) =>
                   {
                       RobApi1DirectCommon.LogInfo($"validationCB cert = {certificate.Subject} {certificate.Issuer}", _addressForLogging);
                       // The certificate is accepted only when the platform reports no policy
                       // errors; the callback otherwise just logs subject and issuer.
                       return sslPolicyErrors == SslPolicyErrors.None;
                   },
                   null,
                   EncryptionPolicy.RequireEncryption
                   );
                // Uses the given address as the TLS target host and blocks until the handshake
                // ends; a failed handshake throws out of Connect or Reconnect.
                sslStream.AuthenticateAsClient(ipAddress);
                _stream = sslStream;
            }
            else
            {
                _stream = _networkStream;
            }

            // Stream.Synchronized serializes writes, since SendCommand, the subscribe calls and
            // the receive loop's keep-alives can write from different threads.
            _writer = new BinaryWriter(Stream.Synchronized(_stream));

            return tcpClient;
        }

        /// <summary>
        /// Order: connect message, state true, receive loop until it returns, then state false and
        /// onDisconnect.
        /// </summary>
        private async Task Run(TcpClient tcpClient)
        {
            RobApi1DirectCommon.LogInfo("Run", _addressForLogging);

            _writer.Write(ConnectMessage);
            _networkStateHandler(true);

            // The blocking loop runs on a thread-pool thread; the await returns only when the loop
            // exits, for whatever reason.
            await Task.Run(() => RunReceiveLoop(tcpClient)).ConfigureAwait(false);

            RobApi1DirectCommon.LogInfo("Disconnected", _addressForLogging);
            _networkStateHandler(false);
            _onDisconnect?.Invoke(this); // Deregister from RobApi clientList after loop has ended.
        }

        /// <summary>
        /// Each pass may send a keep-alive, waits up to one second for the reader's signal, checks
        /// the three stop conditions, then dispatches every queued message.
        /// </summary>
        private void RunReceiveLoop(TcpClient tcpClient)
        {
            try
            {
                RobApiMessage robApiMessage = null;
                ayaWatchTimer.Start();

                // Forces a keep-alive on the first pass, right after the connect message.
                var forceAYA = true;
                //Read network stream asynchronous and add robapi messages to queue in state object
                _streamReader.Receive(_stream, stateObject);
                while (true)
                {
                    ayaWatchTimer.Stop();
                    // With AyaTimeout 5000 and the 1000 ms wait below, a quiet link gets a
                    // keep-alive about every 5 to 6 seconds.
                    if (ayaWatchTimer.ElapsedMilliseconds > AyaTimeout || forceAYA)
                    {
                        ayaWatchTimer.Reset();
                        forceAYA = false;
                        _writer.Write(AyaMessage);
                        RobApi1DirectCommon.LogTrace($"Timeout wrote {AyaMessage} elapsed {ayaWatchTimer.ElapsedMilliseconds}", _addressForLogging);
                    }
                    ayaWatchTimer.Start();
                    stateObject.signal.WaitOne(1000);
                    // Reset after waking so the next WaitOne blocks again; messages enqueued in
                    // between are still taken by the dequeue loop below.
                    stateObject.signal.Reset();

                    // Detect disconnection
                    if (stateObject.disconnected)
                    {
                        Disconnect(tcpClient, "Socket Disconnected");
                        return;
                    }

                    if (_isDisposed)
                    {
                        Disconnect(tcpClient, "Disposed.");
                        return;
                    }

                    if (_disconnect)
                    {
                        Disconnect(tcpClient, "Force disconnect.");
                        return;
                    }

                    // Handle received messages
                    while (stateObject.robapiMessages.TryDequeue(out robApiMessage))
                    {
                        if (robApiMessage.Rlm.RLMService != RLMService.BinEvent)
                            RobApi1DirectCommon.LogTrace($"Received {robApiMessage}", _addressForLogging);
                        
                        // A keep-alive from the controller is answered at once and restarts the
                        // idle timer, so no extra keep-alive goes out for another AyaTimeout.
                        if (robApiMessage is AreYouAliveMessage)
                        {
                            _writer.Write(AyaMessage);
                            RobApi1DirectCommon.LogTrace($"Wrote {AyaMessage}", _addressForLogging);
                            ayaWatchTimer.Reset();
                            ayaWatchTimer.Start();
                        }
                        else if (robApiMessage.Rlm.RLMService == RLMService.Control)
                        {
                            // A Control message with this RAMControl1 value is handled as a
                            // refused connection: state false and onDisconnect are raised and the
                            // loop ends; other Control messages are only logged.
                            if (robApiMessage.Ram.RAMControl1 == 0xC0048411)
                            {
                                _networkStateHandler(false);
                                _onDisconnect?.Invoke(this); // Deregister from RobApi clientList after loop has ended.
                                RobApi1DirectCommon.LogError("Rejected - too many connections", _addressForLogging);
                                return;
                            }

                            RobApi1DirectCommon.LogWarning($"Not handled {robApiMessage.Rlm.RLMService}: {robApiMessage}", _addressForLogging);
                        }
                        else if (robApiMessage.Rlm.RLMService == RLMService.Response)
                        {
                            // The transaction number echoed by the controller identifies which
                            // pending request this answers; only the first RAD is read.
                            var key = robApiMessage.Rlm.RLMTransactNo;
                            if (_pendingTransactions.TryRemove(key, out var action))
                            {
                                // ResponseStatus is filled by ReadRAD only for format type 2 RADs.
                                var res = new RobApiResult(robApiMessage.Rads[0].ResponseStatus, robApiMessage.Rads[0].DataAsString());
                                action(res);
                            }
                            else if (_pendingSubscriptions.TryRemove(key, out var subscription))
                            {
                                // The subscribe response text carries the event id that
                                // SubscribeController parses.
                                var res = new RobEventData
                                {
                                    Status = robApiMessage.Rads[0].EventStatus,
                                    Data = robApiMessage.Rads[0].DataAsString(),
                                    TimeStamp = robApiMessage.Rads[0].EventTime
                                };
                                subscription.SetResult(res);
                            }
                            else if (_pendingUnsubscriptions.TryRemove(key, out var unsubscription))
                            {
                                var res = new RobEventData
                                {
                                    Status = robApiMessage.Rads[0].EventStatus,
                                    Data = robApiMessage.Rads[0].DataAsString(),
                                    TimeStamp = robApiMessage.Rads[0].EventTime
                                };
                                unsubscription.SetResult(res);
                            }
                            else
                            {
                                RobApi1DirectCommon.LogWarning($"Not handled {robApiMessage.Rlm.RLMService}: {robApiMessage}", _addressForLogging);
                            }
                        }
                        else if (robApiMessage.Rlm.RLMService == RLMService.Send)
                        {
                            RobApi1DirectCommon.LogTrace($"Handling {robApiMessage.Rlm.RLMService} with {robApiMessage.Rads.Count} rads", _addressForLogging);

                            // One Send message can carry several events; each RAD is delivered
                            // separately to the subscriptions registered for its EventId.
                            foreach (var rad in robApiMessage.Rads)
                            {
                                RobEventData cbData = new RobEventData
                                {
                                    Status = rad.EventStatus,
                                    Data = rad.DataAsString(),
                                    TimeStamp = rad.EventTime
                                };
                                RobApi1DirectCommon.LogTrace($"-> Sending event with id={rad.EventId} data={cbData.Data}", _addressForLogging);
                                _subscriptionDb.Send(rad.EventId, cbData);
                            }
                        }
                        else if (robApiMessage.Rlm.RLMService == RLMService.BinEvent)
                        {
                            foreach (var rad in robApiMessage.Rads)
                            {
                                // The bytes are reinterpreted as UTF-16 chars, rounding up: 6
                                // bytes give 3 chars, 5 bytes give 3 chars whose last unfilled
                                // byte stays zero, and 0 bytes give one zero char since (0-1)/2 is
                                // 0 in integer division.
                                char[] bytesAsChars = new char[(rad.Data.Length - 1) / 2 + 1];
                                Buffer.BlockCopy(rad.Data, 0, bytesAsChars, 0, rad.Data.Length);
                                string stringValue = new string(bytesAsChars);

                                RobEventData cbData = new RobEventData
                                {
                                    Status = rad.EventStatus,
                                    Data = stringValue,
                                    TimeStamp = rad.EventTime
                                };
                                _subscriptionDb.Send(rad.EventId, cbData);
                            }
                        }
                        else
                        {
                            RobApi1DirectCommon.LogWarning($"RLMSvc Not handled {robApiMessage.Rlm.RLMService}: {robApiMessage}", _addressForLogging);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception, such as a write on a closed stream, ends the loop; Disconnect
                // fails the pending requests and the socket is then disposed.
                Console.WriteLine(exc);
                Disconnect(tcpClient, exc.Message);
                tcpClient.Dispose();
                RobApi1DirectCommon.LogError($"Tcp client exited with exception:{exc.Message}", _addressForLogging);
            }
        }

        /// <summary>
        /// Completes every pending entry so waiting callers resume: transactions get status -1 with
        /// no data, subscriptions fault with ROB_E_CONNECT carrying the reason, and unsubscriptions
        /// finish with Status -1 and the reason as Data.
        /// </summary>
        private void Disconnect(TcpClient tcpClient, string reason)
        {
            RobApi1DirectCommon.LogInfo("Removing pending transactions", _addressForLogging);
            // Drains by removing the first current key; on an empty dictionary FirstOrDefault
            // yields 0, TryRemove finds nothing and the loop ends.
            while (_pendingTransactions.TryRemove(_pendingTransactions.Keys.FirstOrDefault(), out var action))
            {
                action(new RobApiResult(-1, null));
            }

            while (_pendingSubscriptions.TryRemove(_pendingSubscriptions.Keys.FirstOrDefault(), out var subscription))
            {
                subscription.TrySetException(new RobApiException(RobHResult.ROB_E_CONNECT, reason));
            }

            while (_pendingUnsubscriptions.TryRemove(_pendingUnsubscriptions.Keys.FirstOrDefault(), out var unsubscription))
            {
                unsubscription.TrySetResult(new RobEventData { Status = -1, Data = reason });
            }

            tcpClient.Close();
            RobApi1DirectCommon.LogInfo($"Connection closed. Reason: {reason}", _addressForLogging);
        }

        public Task DisposeAsync(uint uid)
        {
            RobApi1DirectCommon.LogInfo("DisposeAsync", _addressForLogging);

            // Sets both stop flags and closes the streams; the receive loop notices after its
            // current wait, or sooner when the closed stream makes the reader signal a disconnect.
            _isDisposed = true;
            _disconnect = true;

            _writer?.Dispose();
            _stream.Dispose();

            // Transaction callbacks are called here with status -1 and then cleared, so the loop's
            // later Disconnect finds none to call again.
            foreach (var transaction in _pendingTransactions)
            {
                transaction.Value(new RobApiResult(-1, null));
            }

            _pendingTransactions.Clear();
            _pendingSubscriptions.Clear();

            return Task.CompletedTask;
        }

        /// <summary>
        /// Blocks the caller for up to one second waiting for the reply; returns null on timeout or
        /// a negative status.
        /// </summary>
        public RobCredentials GetBuiltinCredentials()
        {
            using (var ewh = new EventWaitHandle(false, EventResetMode.ManualReset))
            {
                RobCredentials cred = null;
                Action<RobApiResult> cb = res =>
                {
                    if (res.Status >= 0)
                    {
                        // The reply is split on spaces and words 1 and 3 are taken, e.g. "x U y P"
                        // gives user U and password P.
                        var words = res.Data.Split(' ');
                        cred = new RobCredentials(words[1], words[3]);
                    }
                    // Set can run after the using block has disposed the handle when the reply
                    // arrives after the wait, hence the ObjectDisposedException catch.
                    try
                    {
                        _ = ewh.Set();
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                };
                SendCommand(0, cb, "GET", "/controller", "RobAPIPwd", "", 1000);
                _ = ewh.WaitOne(1000);
                return cred;
            }
        }

        public int GetMaxMessageSize(uint uid) => RobApiMaxMessageSize;

        /// <summary>
        /// The call completes only when a Response with the same transaction number arrives, or
        /// when Disconnect or DisposeAsync complete it with status -1.
        /// </summary>
        public void SendCommand(uint uid, Action<RobApiResult> completeAction, string cmd, string url, string prop, string args, int timeout)
        {
            RobApi1DirectCommon.LogTrace($"Send uid={uid} cmd={cmd} url={url} prop={prop} args={args}", _addressForLogging);

            url = FixUrl(url);

            RobApiMessage robApiMessage = RobApiMessageFactory.CreateRequestMessage(cmd, url, prop, args);
            robApiMessage.Rlm.RLMTransactNo = (ushort)Interlocked.Increment(ref _transactionNo);
            // RAMControl1 carries the caller's uid on outgoing requests.
            robApiMessage.Ram.RAMControl1 = uid;
            // With more than 40 requests outstanding, the sender pauses once for 10 ms before
            // sending.
            if (_pendingTransactions.Count > 40)
                Thread.Sleep(10);

            // The callback is registered before the write so a fast response always finds it; if
            // the number is already pending, nothing is sent.
            if (_pendingTransactions.TryAdd(robApiMessage.Rlm.RLMTransactNo, completeAction))
            {
                _writer.Write(robApiMessage);
            }
        }

        public void SendIPCCommand(uint uid, ref RobEventParams rep, Action<RobApiResult> completeAction, string cmd, string url, string prop,
            string propArg, ref int proxy)
        {
            throw new NotSupportedException();
        }

        public void SendIPCMessage(uint uid, ref RobIPCHeaderInternal ipcHdr, byte[] data, Action<RobApiResult> completeAction)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Replaces the first path segment with /controller and keeps the rest: "/abc/rapid/tasks"
        /// becomes "/controller/rapid/tasks", and a single segment "/abc" becomes "/controller".
        /// </summary>
        private string FixUrl(string url)
        {
            var i = url.IndexOf('/', 1);
            if (i < 0)
            {
                return "/controller";
            }

            return $"/controller{url.Substring(i)}";
        }

        /// <summary>
        /// The store decides whether this url and prop need a controller subscription; the returned
        /// key is the cookie later passed to Unsubscribe.
        /// </summary>
        public uint Subscribe(uint uid, Action<RobApiResult> completeAction, string url, uint subscriptionType, uint pollTime, string prop, string propArg, ROBCTRL_EVENT_FILTER filter, RobContainData containData, Action<RobEventData> callback)
        {
            RobApi1DirectCommon.LogTrace($"Subscribing uid={uid} url={url} prop={prop} args={propArg}", _addressForLogging);

            url = FixUrl(url);
            var initialMirroring = filter.HasFlag(ROBCTRL_EVENT_FILTER.REF_EVENT_ON_MIRROR_CHANGE);

            var subParams = new RobApi1DirectSubscribeParams(uid, url, subscriptionType, pollTime, prop, propArg);
            var key = _subscriptionDb.AddSubscription(subParams, initialMirroring, callback, out var shouldSubscribeController);

            // completeAction gets status 0 once the controller answers, or -1 if the wait faults,
            // e.g. when Disconnect fails it with ROB_E_CONNECT.
            if (shouldSubscribeController)
            {
                // Send request to controller
                SubscribeController(subParams)
                    .ContinueWith(t => completeAction(t.Status == TaskStatus.RanToCompletion ? new RobApiResult(0, "") : new RobApiResult(-1, "")));
            }
            else
            {
                // The controller is already subscribed, so the new callback shares that
                // subscription; with the mirror-change filter it is given the last stored value at
                // once.
                RobApi1DirectCommon.LogWarning($"Subscribe: Already subscribed on {url} prop={prop}", _addressForLogging);

                if (filter.HasFlag(ROBCTRL_EVENT_FILTER.REF_EVENT_ON_MIRROR_CHANGE))
                {
                    _subscriptionDb.MirrorLastValue(key);
                }
            }

            return key;
        }

        /// <summary>
        /// Shared by Subscribe and Resubscribe; the task completes only after the controller's
        /// response arrives, and faults if Disconnect runs first.
        /// </summary>
        private async Task SubscribeController(RobApi1DirectSubscribeParams subParams)
        {
            var robApiMessage = RobApiMessageFactory.CreateSubscribeMessage(subParams.Url, subParams.Prop, subParams.PropArg, subParams.SubscriptionType, subParams.PollTime);
            robApiMessage.Rlm.RLMTransactNo = (ushort)Interlocked.Increment(ref _transactionNo);
            robApiMessage.Ram.RAMControl1 = subParams.Uid;
            var pendingTask = new TaskCompletionSource<RobEventData>();
            if (_pendingSubscriptions.TryAdd(robApiMessage.Rlm.RLMTransactNo, pendingTask))
            {
                _writer.Write(robApiMessage);
            }

            var res = await pendingTask.Task.ConfigureAwait(false);

            RobApi1DirectCommon.LogInfo($"Subscribed on controller for {subParams.Url} prop={subParams.Prop}: {res.Data}", _addressForLogging);
            // The third space-separated word, when numeric, is the event id: "a b 17" registers 17
            // for this subscription, so later Send or BinEvent RADs with EventId 17 reach its
            // callback.
            string[] parts = res.Data.Split(' ');
            if (parts.Length > 2 && int.TryParse(parts[2], out var eventId))
            {
                _subscriptionDb.RegisterEventId(subParams.Key, eventId);
            }
        }

        public void Unsubscribe(uint uid, Action<RobApiResult> completeAction, uint cookie, bool throwOnFail)
        {
            // Nothing is sent to the controller unless the store reports that the cookie's
            // controller subscription should end; the request then completes on a thread-pool task
            // and completeAction gets the response's EventStatus.
            var shouldUnsubscribe = _subscriptionDb.RemoveSubscription(cookie, out var url, out var eventId);
            if (shouldUnsubscribe)
            {
                var robApiMessage = RobApiMessageFactory.CreateUnsubscribeMessage(url, eventId);
                robApiMessage.Rlm.RLMTransactNo = (ushort)Interlocked.Increment(ref _transactionNo);
                robApiMessage.Ram.RAMControl1 = uid;

                Task.Run(async () =>
                {
                    var res = await UnsubscribeAsync(robApiMessage);
                    completeAction(new RobApiResult(res.Status, ""));
                    RobApi1DirectCommon.LogInfo($"Unsubscribed from controller for {url}: {res.Data}", _addressForLogging);
                });
            }
        }

        /// <summary>
        /// Registers the entry before writing so the receive loop can find it; the task completes
        /// with the controller's response or with Status -1 from Disconnect.
        /// </summary>
        private Task<RobEventData> UnsubscribeAsync(RobApiMessage message, Action<RobEventData> callback = null)
        {
            var pendingTask = new TaskCompletionSource<RobEventData>();
            if (_pendingUnsubscriptions.TryAdd(message.Rlm.RLMTransactNo, pendingTask))
            {
                _writer.Write(message);
            }

            return pendingTask.Task;
        }
    }
}
