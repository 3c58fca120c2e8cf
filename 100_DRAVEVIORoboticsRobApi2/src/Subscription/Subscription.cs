using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.Robotics.RobApi2.Parser;

namespace DRAVEVIO.Robotics.RobApi2.Subscription
{
    /// <summary>
    /// Owns one websocket, one server-side subscription group and a keep-alive timer, so it must be
    /// disposed to stop the timer and close the socket.
    /// </summary>
    public class Subscription : IDisposable
    {

        /// <summary>
        /// Raised by SetConnectionState for each real state change except a change to Error, on
        /// whatever thread made the change, often a websocket callback.
        /// </summary>
        internal event EventHandler<ConnectionChangedEventArgs> ConnectionChanged;

        /// <summary>
        /// Registered subscriptions; the list object itself is the Monitor lock for every read and
        /// write, and entries are added only after the server accepted them.
        /// </summary>
        private List<HttpEventSubscription> _httpEventSubscriptions = new List<HttpEventSubscription>();
        /// <summary>
        /// Group id from the POST response; null or empty means no group exists, which sends the
        /// next AddSubscription through InitialSubscribe. OnClose resets it to null, and it is
        /// volatile because socket callback threads write it while add calls read it.
        /// </summary>
        private volatile string _subscriptionGrup = string.Empty;

        /// <summary>
        /// Guards the cookie and credential setup in Connect and the body of the close handler.
        /// </summary>
        private object _lockObject = new object();

        /// <summary>
        /// Period after which the one-shot keep-alive timer fires; it is re-armed to this value on
        /// open and on every message.
        /// </summary>
        private int _timeoutInMilliseconds = 3000;

        private RwsTransport _transport;

        private IWebSocket _websocket;

        private Timer _keepAliveTimer;

        private bool _disposed;

        /// <summary>
        /// One permit, so only one add or remove runs at a time and two concurrent first adds
        /// cannot each POST and create two groups.
        /// </summary>
        private SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        private ITransportFactory _factory;

        /// <summary>
        /// Set by the open handler; Reconnect waits on it to learn that the socket actually opened.
        /// </summary>
        private AutoResetEvent _connectedEvent = new AutoResetEvent(false);

        /// <summary>
        /// Last value given to SetConnectionState; DeleteFromSubscriptionGroup reads it to decide
        /// whether the server group can still be reached.
        /// </summary>
        private RobApi2ConnectionState _connectionState;

        internal Subscription(RwsTransport _transport, ITransportFactory factory)
        {
            _factory = factory;
            this._transport = _transport;
            // Due time and period of -1 mean the timer is created disarmed and does not fire until
            // the open or message handler arms it.
            _keepAliveTimer = new Timer(this.KeepAliveTimerCallback, null, -1, -1);
        }

        /// <summary>
        /// Creates the websocket only once and attaches the four handlers then; later calls reuse
        /// the same instance, so handlers are never attached twice, and then connect.
        /// </summary>
        private void InitWebsocketPoll()
        {
            SetConnectionState(RobApi2ConnectionState.WebsocketConnecting);
            string str = $"ws://{this._transport.HostId}/poll";
            string[] protocols = new string[] { "robapi2_subscription" };
            if (_websocket == null)
            {
                _websocket = _factory.GetWebSocket(str, protocols);
                _websocket.OnOpen += new System.EventHandler(_websocket_OnOpen);
                _websocket.OnError += new EventHandler<WebSocketSharp.ErrorEventArgs>(_websocket_OnError);
                _websocket.OnMessage += new System.EventHandler<WebSocketSharp.MessageEventArgs>(_websocket_OnMessage);
                _websocket.OnClose += new EventHandler<WebSocketSharp.CloseEventArgs>(_websocket_OnClose);
            }
            Connect();
        }

        /// <summary>
        /// Copies the transport's ABBCX cookie and its user and password onto the socket so the
        /// poll endpoint sees the same login as the HTTP calls, then connects.
        /// </summary>
        private void Connect()
        {
            SetConnectionState(RobApi2ConnectionState.WebsocketConnecting);
            CookieCollection cookies = _transport.GetCookies();
            Cookie cookie = cookies["ABBCX"];
            lock (_lockObject)
            {
                _websocket.SetCookie(new WebSocketSharp.Net.Cookie(cookie.Name, cookie.Value));
                _websocket.SetCredentials(_transport.User, _transport.Password, false);
            }
            _websocket.Connect();
        }

        /// <summary>
        /// Returns true at once if the socket is alive; otherwise waits up to 2000 ms for the open
        /// handler, returns false on timeout, and re-adds every stored subscription.
        /// </summary>
        internal async Task<bool> Reconnect()
        {
            if (_websocket.IsAlive)
                return true;
            // Reset before connecting so a signal left from an earlier open is not taken as proof
            // that this attempt succeeded.
            _connectedEvent.Reset();
            Connect();

            bool open = _connectedEvent.WaitOne(2000);
            if (!open)
                return false;

            // Snapshots the re-add calls under the lock and runs them after releasing it, since
            // each call awaits network I/O and a Monitor must be exited on the thread that entered
            // it.
            List<Func<Task>> subscribeList = new List<Func<Task>>();
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_httpEventSubscriptions, ref lockTaken);
                foreach (var item in _httpEventSubscriptions)
                {
                    subscribeList.Add(async () => await AddSubscription(item, default(CancellationToken)));
                }

            }
            finally
            {
                if (lockTaken) Monitor.Exit(_httpEventSubscriptions);
            }

            // Awaited one by one, so they pass the semaphore in order; the first failure
            // propagates and skips the remaining ones.
            foreach (var item in subscribeList)                
            {
                await item();
            }
            return true;

        }

        /// <summary>
        /// Drops the group id so the next add creates a new group, and reports WebsocketErrorClosed
        /// after an error, else WebsocketClosed; since Error itself is never raised, this is how
        /// listeners learn of an error.
        /// </summary>
        private void _websocket_OnClose(object sender, WebSocketSharp.CloseEventArgs e)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_lockObject, ref lockTaken);
                Logger.LogDebugMessage(" Subscription_websocket_OnClose", $"Code: {e.Code}, " +
                    $"Reason: {(e.Reason != null ? e.Reason : "null")}, WasClean: {e.WasClean}.");

                Logger.LogDebugMessage(" Subscription_websocket_OnClose", "Cleanup.");
                if (_connectionState == RobApi2ConnectionState.Error)
                {
                    _subscriptionGrup = null;
                    SetConnectionState(RobApi2ConnectionState.WebsocketErrorClosed);
                }
                else
                {
                    _subscriptionGrup = null;
                    SetConnectionState(RobApi2ConnectionState.WebsocketClosed);
                }

            }
            finally
            {
                if (lockTaken) Monitor.Exit(_lockObject);
            }
        }

        /// <summary>
        /// Any message counts as proof of life: it sets the state to open and re-arms the timer.
        /// Parse or dispatch failures are logged and swallowed, so one bad message does not stop
        /// later ones.
        /// </summary>
        private void _websocket_OnMessage(object sender, WebSocketSharp.MessageEventArgs e)
        {
            SetConnectionState(RobApi2ConnectionState.WebsocketOpen);
            Logger.LogDebugMessage(GetType().Name + " _websocket_OnMessage", e.Data);
            _keepAliveTimer.Change(_timeoutInMilliseconds, -1);
            if (e != null && e.IsText)
            {
                try
                {
                    AppState appState = XHTMLAppStateParser.ToAppState(e.Data);
                    UnpackSubscription(appState);
                }
                catch
                     (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }            
        }

        /// <summary>
        /// Records Error, which SetConnectionState stores without raising the event, and disarms
        /// the timer; a following close turns it into WebsocketErrorClosed.
        /// </summary>
        private void _websocket_OnError(object sender, WebSocketSharp.ErrorEventArgs e)
        {
            SetConnectionState(RobApi2ConnectionState.Error);
            if (e.Exception != null)
            {
                Logger.LogException(e.Exception);
            }
            if (e.Message != null)
            {
                Logger.LogDebugMessage(" Subscription_websocket_OnError", e.Message);
            }            
            _keepAliveTimer.Change(-1, -1);
        }        

        private void _websocket_OnOpen(object sender, System.EventArgs e)
        {
            // Signalled first so a Reconnect waiting on this event can proceed.
            _connectedEvent.Set();
            Logger.LogDebugMessage("Subscription _websocket_OnOpen", e.ToString());
            SetConnectionState(RobApi2ConnectionState.WebsocketOpen);
            _keepAliveTimer.Change(_timeoutInMilliseconds, -1);
        }

        /// <summary>
        /// Builds one wrapped call per subscription under the lock and runs them after releasing
        /// it, so handlers never run while the list is locked or being enumerated. Each handler
        /// gets the same AppState, and an exception from one is logged without stopping the rest.
        /// </summary>
        private void UnpackSubscription(AppState appState)
        {
            List<Action> exceptionList = new List<Action>(); ;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_httpEventSubscriptions, ref lockTaken);
                foreach (var item in _httpEventSubscriptions)
                {
                    Action action = null;
                    exceptionList.Add(action ?? (action = new Action(delegate
                    {
                        try
                        {
                            item.Handler(appState);
                        }
                        catch (Exception e)
                        {
                            Logger.LogException(e);
                        }
                    })));
                }

            }
            finally
            {
                if (lockTaken) Monitor.Exit(_httpEventSubscriptions);
            }
            foreach (var actions in exceptionList)
            {
                actions();
            }
            
        }

        /// <summary>
        /// Re-arms itself for another period while a websocket exists and disarms once the field is
        /// null.
        /// </summary>
        private void KeepAliveTimerCallback(object state)
        {
            if (_websocket != null)
            {
                bool isAlive = _websocket.IsAlive;
                _keepAliveTimer.Change(_timeoutInMilliseconds, -1);
            }
            else
            {
                _keepAliveTimer.Change(-1, -1);
            }
        }

        /// <summary>
        /// Form fields name one resource: "resources" is the count 1, "1" the URL and "1-p" its
        /// priority. A non-success status throws; on success the group id is taken from the raw
        /// body, stamped on the subscription, the subscription is recorded, and the initial state
        /// is sent to all handlers.
        /// </summary>
        private async Task InitialSubscribe(HttpEventSubscription httpEventSubscription)
        {
            try
            {

                Dictionary<string, string> subscribeContent = new Dictionary<string, string>();
                subscribeContent.Add("resources", "1");
                subscribeContent.Add("1", httpEventSubscription.Url);               
                subscribeContent.Add("1-p", httpEventSubscription.Priority);
                var result = await _transport.PostAsync($"http://{this._transport.HostId}/subscription", subscribeContent);
                if (!result.IsSuccessStatusCode)
                {
                    throw new RobApi2Exception("Not possible to setup subscription");
                }
                AppState appState = await result.ResultToAppState();
                ResourceState resourceState = appState.State as ResourceState;
                // If the body does not parse to a ResourceState, no group id is stored and the
                // subscription is not recorded.
                if (resourceState != null)
                {
                    this._subscriptionGrup = ParseSubscriptionGroupOld(await result.ReadContentAsync());
                    httpEventSubscription.SetSubscriptionGroup(_subscriptionGrup);
                    Logger.LogMessage(Severity.Info, this.GetType().Name + " ,InitialSubscrbe(...)", $", Added: '{httpEventSubscription.Url}'" +
                        $" to group {_subscriptionGrup}.");
                    AddToSubscriptionList(httpEventSubscription);
                    UnpackSubscription(appState);
                }

            }
            catch (WebException wexc)
            {
                // A WebException is not rethrown: its error body is parsed and passed only to this
                // subscription's handler.
                using (var response = (HttpWebResponse)wexc.Response)
                using (Stream responseStream = response.GetResponseStream())
                using (var reader = new StreamReader(responseStream))
                {
                    var errorBody = reader.ReadToEnd();
                    httpEventSubscription.Handler(XHTMLAppStateParser.ToAppState(errorBody));
                }
            }

            catch (Exception e)
            {
                Logger.LogException(e);
                throw;
            }
        }

        /// <summary>
        /// Returns the text after the first "/poll/" up to the next double quote, or single quote
        /// if none; for a body containing /poll/abc" the result is "abc".
        /// </summary>
        private string ParseSubscriptionGroupOld(string locationHeader)
        {
            int start = locationHeader.IndexOf("/poll/") + "/poll/".Length;
            int IndexOfPath = locationHeader.IndexOf("\"", start);
            if (IndexOfPath == -1)
            {
                IndexOfPath = locationHeader.IndexOf("\'", start);
            }
            string result = locationHeader.Substring(start, IndexOfPath - start);
            Logger.LogMessage(Severity.Info, GetType().Name + " ,ParseSubscriptionGroup(...)", $" Group = {result}");
            return result;
        }
        
        /// <summary>
        /// Takes the href of the "events" link and returns everything after "/poll/"; a missing
        /// link throws NullReferenceException.
        /// </summary>
        private string ParseSubscriptionGroup(ResourceState resourceState)
        {
            Link link = resourceState.GetLink("events");
            if (link == null)
            {
                throw new NullReferenceException("events links missing");
            }
            string locationHeader = link.Href;
            int start = locationHeader.IndexOf("/poll/") + "/poll/".Length;
            string result = locationHeader.Substring(start, locationHeader.Length - start);
            Logger.LogMessage(Severity.Info, GetType().Name + " ,ParseSubscriptionGroup(...)", $" Group = {result}");
            return result;
        }

        /// <summary>
        /// Cancellation is checked before and after waiting for the semaphore, but the wait itself
        /// takes no token. Every exception is logged and rethrown, and the permit is released in
        /// all cases.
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
                    /* The websocket is NOT connected we consider the subscription group to be null */
                    await InitialSubscribe(httpEventSubscription);
                    // The socket is opened only after InitialSubscribe has set the group id it
                    // will poll.
                    InitWebsocketPoll();
                }
                else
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
        /// Contains uses the subscription's Equals, so a subscription already present, for example
        /// on Reconnect, is not added twice.
        /// </summary>
        private void AddToSubscriptionList(HttpEventSubscription httpEventSubscription)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_httpEventSubscriptions, ref lockTaken);
                if (!_httpEventSubscriptions.Contains(httpEventSubscription))
                {
                    _httpEventSubscriptions.Add(httpEventSubscription);
                }
            }
            finally
            {
                if (lockTaken) Monitor.Exit(_httpEventSubscriptions);
            }
        }

        /// <summary>
        /// Same gating as AddSubscription: token checked around the semaphore wait, exceptions
        /// logged and rethrown, permit always released.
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
        /// Stamps the current group id on the subscription, PUTs the same three form fields to the
        /// group URL and records the subscription only after a success status.
        /// </summary>
        private async Task AddToSubscriptionGroup(HttpEventSubscription httpEventSubscription)
        {
            try
            {
                httpEventSubscription.SetSubscriptionGroup(_subscriptionGrup);
                Dictionary<string, string> subscriptionContent = new Dictionary<string, string>();
                subscriptionContent.Add("resources", "1");
                subscriptionContent.Add("1", httpEventSubscription.Url);
                subscriptionContent.Add("1-p", httpEventSubscription.Priority);
                var result = await _transport.PutAsync(GetGroupUrl(), subscriptionContent);
                if (!result.IsSuccessStatusCode)
                {
                    throw new RobApi2Exception("Not possible to setup subscription");
                }
                AddToSubscriptionList(httpEventSubscription);
                var appstate = await result.ResultToAppState();
                if (appstate != null)
                {
                    // Initial state is sent on the thread pool without awaiting, so
                    // AddSubscription can return before handlers see it.
                    var task = Task.Run(() => UnpackSubscription(appstate));
                }                
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                throw;
            }
        }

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
                string removeUri = GetGroupUrl() + httpEventSubscription.Url;
                string response = await _transport.DeleteAsync(removeUri);              
                if (response != null)
                {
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

        private string GetGroupUrl()
        {
            return $"http://{_transport.HostId}/subscription/{this._subscriptionGrup}";
        }
               
        /// <summary>
        /// A repeat of the current state does nothing, so a stream of messages raises
        /// ConnectionChanged only once; Error is stored but never raised.
        /// </summary>
        private void SetConnectionState(RobApi2ConnectionState robApi2ConnectionState)
        {
            if (_connectionState == robApi2ConnectionState)
            {
                return;
            }
            _connectionState = robApi2ConnectionState;
            if (_connectionState == RobApi2ConnectionState.Error)
            {
                return;
            }
            ConnectionChanged?.Invoke(this, new ConnectionChangedEventArgs(_connectionState));
        }
        
        /// <summary>
        /// Disposes the timer, closes the socket and disposes the semaphore only when called with
        /// true; any call after the first does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_keepAliveTimer != null)
                    {
                        _keepAliveTimer.Dispose();
                        _keepAliveTimer = null;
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
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Reads the count under the same Monitor as every other list access.
        /// </summary>
        internal bool HaveSubscriptions()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_httpEventSubscriptions, ref lockTaken);
                return _httpEventSubscriptions.Count > 0;
            }
            finally
            {
                if (lockTaken) Monitor.Exit(_httpEventSubscriptions);
            }                
        }
    }
}
