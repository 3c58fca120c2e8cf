/*
 * Keeps one controller subscription group and a websocket that pushes its events. The first
 * AddSubscription, or the first after the group id is cleared, waits for controller startup and
 * POSTs the resource to the subscription endpoint. It then takes the group id from the reply and
 * opens the poll websocket; later calls PUT further resources into that group. Each websocket
 * message is parsed into an AppState stamped with its arrival ticks and handed to every registered
 * HttpEventSubscription handler. A one-slot semaphore serializes add and remove, and the handler
 * list has its own lock. Close and error clear the group id, so Reconnect can rebuild the group
 * from the remembered subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.Robotics.RobApi2.Parser;

namespace DRAVEVIO.Robotics.RobApi2.Paint.Subscription
{
    public class Subscription : IDisposable
    {
        private RwsTransport _transport;
        private IWebSocket _websocket;
        /// <summary>
        /// Armed for _timeoutInMilliseconds on open and on each message; its callback only re-arms
        /// or disarms it.
        /// </summary>
        private Timer _keepAliveTimer;
        private bool _disposed = false;
        private ITransportFactory _factory;
        /// <summary>
        /// Last state set. ConnectionChanged fires only when it changes, and never for Error.
        /// </summary>
        private RobApi2ConnectionState _connectionState;

        internal event EventHandler<ConnectionChangedEventArgs> ConnectionChanged;

        /// <summary>
        /// Subscriptions that receive every message and that Reconnect replays; locked on itself.
        /// </summary>
        private List<HttpEventSubscription> _httpEventSubscriptions = new List<HttpEventSubscription>();
        /// <summary>
        /// Group id from the first subscription reply. Null or empty means the next AddSubscription
        /// starts a new group. Volatile because websocket callbacks clear it from other threads.
        /// </summary>
        private volatile string _subscriptionGrup = string.Empty;
        /// <summary>
        /// Shared by Connect and _websocket_OnClose, so socket setup and close cleanup do not
        /// overlap.
        /// </summary>
        private object _lockObject = new object();
        private int _timeoutInMilliseconds = 3000;
        /// <summary>
        /// Allows only one add or remove to talk to the controller at a time, so a group is created
        /// once before later subscriptions join it.
        /// </summary>
        private SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        internal Subscription(RwsTransport _transport, ITransportFactory factory)
        {
            _factory = factory;
            this._transport = _transport;
            // Created disarmed; _websocket_OnOpen starts it.
            _keepAliveTimer = new Timer(KeepAliveTimerCallback, null, Timeout.Infinite, -1);
        }

        /// <summary>
        /// Reuses an existing socket and its handlers; a new one is created only after
        /// _websocket_OnClose or StopWebsocket has cleared the field.
        /// </summary>
        private void InitWebsocketPoll()
        {
            SetConnectionState(RobApi2ConnectionState.WebsocketConnecting);
            string url = string.Format("ws://{0}/poll", _transport.HostId);
            string[] subProtocols = { "robapi2_subscription" };
            if (_websocket == null)
            {
                _websocket = _factory.GetWebSocket(url, subProtocols);
                _websocket.OnOpen += _websocket_OnOpen;
                _websocket.OnError += _websocket_OnError;
                _websocket.OnMessage += _websocket_OnMessage;
                _websocket.OnClose += _websocket_OnClose;
            }
            Connect();
        }

        private void Connect()
        {
            SetConnectionState(RobApi2ConnectionState.WebsocketConnecting);

            // Copies the transport's session cookies and credentials onto the socket so it joins
            // the same session as the HTTP requests; the second cookie is optional.
            CookieCollection cookies = _transport.GetCookies();
            lock (_lockObject)
            {
                var cookie = cookies["ABBCX"];
                _websocket.SetCookie(cookie.Name, cookie.Value);
                cookie = cookies["-http-session-"];
                if (cookie != null)
                {
                    _websocket.SetCookie(cookie.Name, cookie.Value);
                }
                _websocket.SetCredentials(_transport.User, _transport.Password, false);
            }
            _websocket.Connect();
        }

        /// <summary>
        /// Returns at once while the socket is alive. Otherwise it replays every remembered
        /// subscription: the first call finds the group id cleared and builds a new group and
        /// socket, and the rest join that group. The list gains no duplicates, because
        /// AddToSubscriptionList ignores entries already present.
        /// </summary>
        internal async Task<bool> Reconnect()
        {
            if (_websocket != null && _websocket.IsAlive)
            {
                return true;
            }


            // The calls are collected under the lock and run after it, because an await cannot
            // appear inside a lock statement.
            List<Func<Task>> funcs = new List<Func<Task>>();
            lock (_httpEventSubscriptions)
            {
                foreach (var inf in _httpEventSubscriptions)
                {
                    // Local copy, so each delegate captures its own subscription.
                    var temp = inf;
                    funcs.Add(new Func<Task>(async () =>
                    {
                        await AddSubscription(temp, new CancellationToken());
                    }));
                }
            }
            try
            {
                foreach (var f in funcs)
                {
                    await f();
                }
            }
            catch (RobApi2Exception)
            {
                // Clearing the group makes the next attempt start a fresh group rather than join a
                // partly rebuilt one.
                _subscriptionGrup = null;
                throw ;
            }
            catch (RobApi2NotWorkingCorrectlyException)
            {
                _subscriptionGrup = null;
                throw;
            }

            return true;
        }

        /// <summary>
        /// There are three outcomes. After an error the state becomes WebsocketErrorClosed. On code
        /// 1000, the standard normal closure, it becomes WebsocketClosed and the socket is kept for
        /// reuse. Any other code logs out, drops the socket and then reports WebsocketErrorClosed.
        /// </summary>
        private void _websocket_OnClose(object sender, ICloseEventArgs e)
        {
            lock (_lockObject)
            {
                Logger.LogDebugMessage(" Subscription_websocket_OnClose", String.Format("Code: {0}, Reason: {1}, WasClean: {2}.",
                        e.Code, e.Reason != null ? e.Reason : "null", e.WasClean), Severity.Debug);

                Logger.LogDebugMessage(" Subscription_websocket_OnClose", "Cleanup.",
                        Severity.DebugLevel2);

                if (_connectionState == RobApi2ConnectionState.Error)
                {
                    _subscriptionGrup = null;
                    SetConnectionState(RobApi2ConnectionState.WebsocketErrorClosed);
                    return;
                }

                _subscriptionGrup = null;

                if (e.Code == 1000)
                {
                    SetConnectionState(RobApi2ConnectionState.WebsocketClosed);
                    return;
                }

                // Logout runs on the thread pool and is waited for below, after the handlers are
                // detached. When it succeeds, LoggedOff is reported before WebsocketErrorClosed.
                var t = Task.Run(async () =>
                {
                    try
                    {
                        using (await _transport.Logout())
                        {
                            SetConnectionState(RobApi2ConnectionState.LoggedOff);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }
                });

                // Detaching the handlers and nulling the field makes the next InitWebsocketPoll
                // build a fresh socket.
                _websocket.OnOpen -= _websocket_OnOpen;
                _websocket.OnError -= _websocket_OnError;
                _websocket.OnMessage -= _websocket_OnMessage;
                _websocket.OnClose -= _websocket_OnClose;
                _websocket = null;
                t.Wait();
                SetConnectionState(RobApi2ConnectionState.WebsocketErrorClosed);
            }
        }

        private void _websocket_OnMessage(object sender, IMessageEventArgs e)
        {
            // Captured before parsing, so parse time does not shift the arrival time the
            // info-stream timing relies on.
            long reciveTime = DateTime.Now.Ticks;
            SetConnectionState(RobApi2ConnectionState.WebsocketOpen);
            Logger. LogDebugMessage(GetType().Name + " _websocket_OnMessage", e.Data, Severity.DebugLevel2);

            // Each message pushes the keep-alive deadline 3000 ms further out.
            _keepAliveTimer.Change(_timeoutInMilliseconds, Timeout.Infinite);
            if (e != null && e.IsText)
            {
                try
                {
                    // Parse and handler failures are logged here and never reach the websocket
                    // library.
                    AppState appState = XHTMLAppStateParser.ToAppState(e.Data);
                    appState.ArrivalTimeTicks = reciveTime;
                    UnpackSubscription(appState);
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }
        }
        /// <summary>
        /// Clears the group and the field at once, then detaches the handlers and closes the socket
        /// on the thread pool without waiting, so the caller returns immediately.
        /// </summary>
        internal void StopWebsocket()
        {
            _subscriptionGrup = null;
            var tempWebSocket = _websocket;
            _websocket = null;
            if (tempWebSocket == null)
                return;
            Task.Run(() =>
            {
                try
                {
                    tempWebSocket.OnOpen -= _websocket_OnOpen;
                    tempWebSocket.OnError -= _websocket_OnError;
                    tempWebSocket.OnMessage -= _websocket_OnMessage;
                    tempWebSocket.OnClose -= _websocket_OnClose;
                    tempWebSocket.Close();
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            });
        }

        /// <summary>
        /// Error is stored without raising an event; a following close turns it into
        /// WebsocketErrorClosed. The keep-alive timer is stopped.
        /// </summary>
        private void _websocket_OnError(object sender, IErrorEventArgs e)
        {
            SetConnectionState(RobApi2ConnectionState.Error);

            if (e.Exception != null)
                Logger.LogException(e.Exception);

            if (e.Message != null)
                Logger.LogDebugMessage(" Subscription_websocket_OnError", e.Message, Severity.Debug);

            if (_keepAliveTimer != null)
                _keepAliveTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        private void _websocket_OnOpen(object sender, EventArgs e)
        {
            Logger.LogDebugMessage("Subscription _websocket_OnOpen", e.ToString(), Severity.Debug);
            SetConnectionState(RobApi2ConnectionState.WebsocketOpen);
            _keepAliveTimer.Change(_timeoutInMilliseconds, Timeout.Infinite);
        }

        /// <summary>
        /// Takes a snapshot of the handler calls under the lock and runs them after it, in list
        /// order, on the calling thread. If one handler throws, the exception is logged and the
        /// others still run.
        /// </summary>
        private void UnpackSubscription(AppState appState)
        {
            List<Action> actions = new List<Action>();
            lock (_httpEventSubscriptions)
            {

                foreach (var subscription in _httpEventSubscriptions)
                {
                    actions.Add(new Action(() =>
                    {
                        try
                        {
                            subscription.Handler(appState);
                        }
                        catch (Exception ex)
                        {
                            Logger.LogException(ex);
                        }
                    }));
                }
            }
            foreach (var a in actions)
            {
                a();
            }
        }

        /// <summary>
        /// While a socket exists, the timer re-arms itself every _timeoutInMilliseconds; once the
        /// socket is gone, it stops.
        /// </summary>
        private void KeepAliveTimerCallback(object state)
        {
            if (_websocket != null)
            {
                bool alive = _websocket.IsAlive;

                if (_keepAliveTimer != null)
                {
                    _keepAliveTimer.Change(_timeoutInMilliseconds, Timeout.Infinite);
                }
            }
            else if (_keepAliveTimer != null)
            {
                _keepAliveTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        /// <summary>
        /// The form fields resources=1, 1=url and 1-p=priority describe one resource. On success,
        /// the group id is read from the raw reply, the subscription is registered and the reply's
        /// initial state goes to every handler. A WebException instead sends the error body, parsed
        /// as an AppState, to this subscription's handler only.
        /// </summary>
        private async Task InitialSubscribe(HttpEventSubscription httpEventSubscription)
        {
            try
            {
                List<KeyValuePair<string, string>> queryString = new List<KeyValuePair<string, string>>();

                queryString.Add(new KeyValuePair<string, string>("resources", "1"));
                queryString.Add(new KeyValuePair<string, string>("1", httpEventSubscription.Url));
                queryString.Add(new KeyValuePair<string, string>("1-p",
                    httpEventSubscription.Priority));

                using (TransportResult res = await _transport.PostAsync(string.Format("http://{0}/subscription",
                    _transport.HostId), queryString))
                {
                    if (!res.IsSuccessStatusCode)
                    {
                        await res.LogResponseError();
                        throw new RobApi2Exception("Not possible to setup subscription, status code:" +
                            res.HttpResponseMessage.StatusCode.ToString());
                    }

                    var appState = await res.ResultToAppState();

                    // Only a ResourceState reply sets the group. Any other reply leaves it empty,
                    // so the next AddSubscription tries to create a group again.
                    if (appState.State is ResourceState)
                    {
                        string result = await res.ReadContentAsync();
                        _subscriptionGrup = ParseSubscriptionGroupOld(result);
                        httpEventSubscription.SetSubscriptionGroup(_subscriptionGrup);
                        Logger.LogMessage(Severity.Info, GetType().Name + " ,InitialSubscrbe(...)",
                            string.Format(", Added: '{0}' to group {1}.",
                            httpEventSubscription.Url, _subscriptionGrup));
                        AddToSubscriptionList(httpEventSubscription);
                        UnpackSubscription(appState);
                    }
                }
            }
            catch (WebException e)
            {
                using (WebResponse response = e.Response)
                {
                    var httpResponse = (HttpWebResponse)response;
                    using (Stream data = response.GetResponseStream())
                    {
                       string text = new StreamReader(data).ReadToEnd();
                       httpEventSubscription.Handler(XHTMLAppStateParser.ToAppState(text));
                    }
                }
            }
        }

        /// <summary>
        /// Takes the text after "/poll/" up to the next double quote, or the next single quote if
        /// there is none. For example, a reply holding /poll/42" gives "42".
        /// </summary>
        private string ParseSubscriptionGroupOld(string locationHeader)
        {
            int posstart = locationHeader.IndexOf("/poll/") + "/poll/".Length;
            int posend = locationHeader.IndexOf("\"", posstart);
            if (posend == -1)
                posend = locationHeader.IndexOf("'", posstart);

            string res = locationHeader.Substring(posstart, posend - posstart);
            Logger.LogMessage(Severity.Info, GetType().Name + " ,ParseSubscriptionGroup(...)",
                " Group = " + res);
            return res;
        }

        /// <summary>
        /// Reads the group id from the "events" link instead: everything after "/poll/" to the end
        /// of its href. Throws when that link is missing.
        /// </summary>
        private string ParseSubscriptionGroup(ResourceState resourceState)
        {
            Link link = resourceState.GetLink("events");
            if (link == null)
            {
                throw new NullReferenceException("events links missing");
            }

            string href = link.Href;
            int posstart = href.IndexOf("/poll/") + "/poll/".Length;
            string res = href.Substring(posstart, href.Length - posstart);
            Logger.LogMessage(Severity.Info, GetType().Name + " ,ParseSubscriptionGroup(...)", " Group = " + res);
            return res;
        }

        /// <summary>
        /// Cancellation is checked both before and after the semaphore wait, because WaitAsync is
        /// not given the token. Exceptions are logged and rethrown, and a semaphore slot once taken
        /// is always released.
        /// </summary>
        internal async Task AddSubscription(HttpEventSubscription httpEventSubscription, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            try
            {
                await _semaphore.WaitAsync();
                token.ThrowIfCancellationRequested();

                if (string.IsNullOrEmpty(_subscriptionGrup))
                {
                    // Polls startup readiness up to 15 times, one second apart, then continues
                    // whether or not the controller reported ready.
                    int count = 15;
                    while (!await _transport.IsStartupReadyAsync() && count > 0)
                    {
                        await Task.Delay(1000);
                        token.ThrowIfCancellationRequested();
                        count--;

                    }
                    await InitialSubscribe(httpEventSubscription);
                    // Opened only after InitialSubscribe returns; if that throws, no socket is
                    // opened.
                    InitWebsocketPoll();
                    return;
                }

                await AddToSubscriptionGroup(httpEventSubscription);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                throw;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Entries already present, as judged by Contains, are ignored, so a Reconnect replay does
        /// not register a handler twice.
        /// </summary>
        private void AddToSubscriptionList(HttpEventSubscription httpEventSubscription)
        {
            lock (_httpEventSubscriptions)
            {
                if (_httpEventSubscriptions.Contains(httpEventSubscription))
                    return;
                _httpEventSubscriptions.Add(httpEventSubscription);
            }
        }

        /// <summary>
        /// One line per subscription, each showing the shared group id; returns null when the list
        /// is missing or building the lines throws.
        /// </summary>
        internal IList<string> GetSubscriptionDetails()
        {
            try
            {
                if (_httpEventSubscriptions != null)
                {
                    lock (_httpEventSubscriptions)
                    {
                        return _httpEventSubscriptions.Select(s => string.Format("url: {0}, group: {1}, haveSubscr: {2}", s.Url, _subscriptionGrup, HaveSubscriptions())).ToList();
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Uses the same semaphore and cancellation pattern as AddSubscription.
        /// </summary>
        internal async Task RemoveSubscription(HttpEventSubscription httpEventSubscription, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            try
            {
                await _semaphore.WaitAsync();
                token.ThrowIfCancellationRequested();
                await DeleteFromSubscriptionGroup(httpEventSubscription);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                throw;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Adds the subscription through a PUT to the group URL. The subscription is registered
        /// locally before the reply is checked for an invalid URI, and removed again if it is one.
        /// </summary>
        private async Task AddToSubscriptionGroup(HttpEventSubscription httpEventSubscription)
        {
            try
            {
                // Stamped before the PUT, so the subscription carries the group id even when the
                // request fails.
                httpEventSubscription.SetSubscriptionGroup(_subscriptionGrup);
                NameValueCollection queryparameters = new NameValueCollection();
                queryparameters.Add("resources", "1");
                queryparameters.Add("1", httpEventSubscription.Url);
                queryparameters.Add("1-p", httpEventSubscription.Priority);
                // PUTs to the group URL with the same three form fields InitialSubscribe posts.
                using (TransportResult res = await _transport.PutAsync(GetGroupUrl(), queryparameters))
                {
                    if (!res.IsSuccessStatusCode)
                    {
                        await res.LogResponseError();
                        throw new RobApi2Exception("Not possible to add to subscription, status code:" + res.HttpResponseMessage.StatusCode.ToString());
                    }

                    AddToSubscriptionList(httpEventSubscription);
                      var appstate = await res.ResultToAppState();
                   if (appstate != null)
                    {
                        if(appstate.Status!=null &&appstate.Status.Message.Contains("Invalid resource URI in Update Subscription request"))
                        {
                            lock (_httpEventSubscriptions)
                            {
                                _httpEventSubscriptions.Remove(httpEventSubscription);
                            }
                            throw new RobApi2NotWorkingCorrectlyException("Not possible to setup subscription:Invalid resource URI");
                        }
                        
                        // Handlers receive the reply's state on the thread pool without being
                        // awaited, so they may run after this method returns.
                        Task.Run(new Action(() =>
                        {
                            UnpackSubscription(appstate);
                        }));
                        
                    }
                        
                }
            }
            catch (RobApi2ConnectionException rex)
            {
                // An inner TaskCanceledException is logged as a timeout; every
                // RobApi2ConnectionException is rethrown.
                if (rex.InnerException != null && rex.InnerException is TaskCanceledException)
                {
                    Logger.LogDebugMessage("AddToSubscriptionGroup",
                        string.Format("timeout when setting up subscription on:{0}", httpEventSubscription.Url), Severity.Debug);
                }
                throw;
            }
        }

        /// <summary>
        /// Without an open socket, only the local entry is removed and the controller is not
        /// contacted. Otherwise the resource path is appended to the group URL, and the local entry
        /// is removed only after the DELETE succeeds.
        /// </summary>
        private async Task DeleteFromSubscriptionGroup(HttpEventSubscription httpEventSubscription)
        {
            if (_connectionState != RobApi2ConnectionState.WebsocketOpen)
            {
                lock (_httpEventSubscriptions)
                {
                    if (_httpEventSubscriptions.Contains(httpEventSubscription))
                    {
                        _httpEventSubscriptions.Remove(httpEventSubscription);
                    }
                }
                return;
            }
            try
            {

                string url = GetGroupUrl() + httpEventSubscription.Url;

                using (TransportResult res = await _transport.DeleteAsync(url))
                {
                    if (!res.IsSuccessStatusCode)
                    {
                        throw new
                            RobApi2Exception("Not possible to setup subscription, status code:" + res.HttpResponseMessage.StatusCode.ToString());
                    }
                    lock (_httpEventSubscriptions)
                    {
                        _httpEventSubscriptions.Remove(httpEventSubscription);
                    }
                }
            }
            catch (Exception e)
            {


                Logger.LogException(e);
                throw;
            }

        }

        /// <summary>
        /// Built from the host id and the group id; for example, group 42 gives a URL ending in
        /// /subscription/42.
        /// </summary>
        private string GetGroupUrl()
        {
            return string.Format("http://{0}/subscription/{1}", _transport.HostId, _subscriptionGrup);
        }

        /// <summary>
        /// A repeated state is ignored, and Error is recorded without raising ConnectionChanged.
        /// </summary>
        private void SetConnectionState(RobApi2ConnectionState robApi2ConnectionState)
        {
            if (_connectionState == robApi2ConnectionState)
                return;

            _connectionState = robApi2ConnectionState;
            if (_connectionState == RobApi2ConnectionState.Error)
            {
                return;
            }
            if (ConnectionChanged != null)
                ConnectionChanged(this, new ConnectionChangedEventArgs(_connectionState));
        }

        /// <summary>
        /// StopWebsocket runs only when the socket is open, and it clears the field itself; in any
        /// other state, a remaining socket is closed directly below. Calls after the first do
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_connectionState == RobApi2ConnectionState.WebsocketOpen)
                    {
                        StopWebsocket();
                    }
                    if (_keepAliveTimer != null)
                    {
                        _keepAliveTimer.Dispose();
                        _keepAliveTimer = null;
                    }

                    if (_httpEventSubscriptions != null)
                    {
                        lock (_httpEventSubscriptions)
                        {
                            _httpEventSubscriptions.Clear();
                        }
                    }

                    if (_websocket != null)
                    {
                        _websocket.Close();
                        _websocket = null;
                    }
                    if (_semaphore != null)
                    {
                        _semaphore.Dispose();
                    }
                }
                _disposed = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// True while at least one subscription is registered.
        /// </summary>
        internal bool HaveSubscriptions()
        {
            lock (_httpEventSubscriptions)
            {
                return _httpEventSubscriptions.Count > 0;
            }
        }
    }
}
