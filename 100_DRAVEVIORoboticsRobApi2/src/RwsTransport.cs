using DRAVEVIO.Robotics.RobApi2.Parser;
using DRAVEVIO.Robotics.RobApi2.Subscription;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobApi2
{
    /// <summary>
    ///   Rws HTTP transport implementation.
    /// </summary>
    internal class RwsTransport : IDisposable
    {
        #region fields

        /// <summary>
        ///   The connection changed event delegate.
        /// </summary>
        private EventHandler<ConnectionChangedEventArgs> _connectionChangedEventDelegate;

        /// <summary>
        /// Non-null while a reconnect attempt is scheduled. Null means none is pending.
        /// </summary>
        private Timer _reconnectTimer;

        /// <summary>
        ///   The connection state
        /// </summary>
        private RobApi2ConnectionState _connectionState;

        /// <summary>
        ///   The rob HTTP client implementation to use.
        /// </summary>
        private IRobHttpClient _robHttpClient;

        /// <summary>
        ///   The subscription implemented using web sockets.
        /// </summary>
        private Subscription.Subscription _subscription;

        /// <summary>
        ///   The factory to use to create default http client.
        /// </summary>
        private ITransportFactory _factory;

        /// <summary>
        ///   The host id.
        /// </summary>
        private string _hostId;

        /// <summary>
        ///   The user
        /// </summary>
        private string _user;

        /// <summary>
        ///   The password
        /// </summary>
        private string _password;

        /// <summary>
        ///   A value indicating whether this object is disposed.
        /// </summary>
        private bool _disposed;

        /// <summary>
        ///   Lock object
        /// </summary>
        private object _lockObject = new object();

        #endregion fields

        #region constructors

        /// <summary>
        ///   Initializes a new instance of the <see cref="RwsTransport"/> class.
        /// </summary>
        /// <param name="hostId">
        ///   The host id.
        /// </param>
        /// <param name="user">
        ///   The user name.
        /// </param>
        /// <param name="password">
        ///   The users password.
        /// </param>
        /// <param name="factory">
        ///   The factory for default objects.
        /// </param>
        internal RwsTransport(string hostId, string user, string password, ITransportFactory factory)
        {
            _factory = factory;
            _hostId = hostId;
            _user = user;
            _password = password;

            // The subscription is given this transport, and its connection changes are filtered
            // through _subscription_ConnectionChanged before reaching listeners.
            _subscription = new Subscription.Subscription(this, factory);
            _subscription.ConnectionChanged += _subscription_ConnectionChanged;
        }

        #endregion constructors

        #region events

        /// <summary>
        ///   Raised when connectionchanges to disconnected due to unhandled reason.
        /// </summary>
        internal event EventHandler<ConnectionChangedEventArgs> ConnectionChanged
        {
            add
            {
                _connectionChangedEventDelegate += value;
            }
            remove
            {
                _connectionChangedEventDelegate -= value;
            }
        }

        #endregion events

        #region properties

        /// <summary>
        ///   Gets the host id
        /// </summary>
        public string HostId
        {
            get { return _hostId; }
        }

        /// <summary>
        ///   Gets the password
        /// </summary>
        public string Password
        {
            get { return _password; }
        }

        /// <summary>
        ///   Gets the user id.
        /// </summary>
        public string User
        {
            get { return _user; }
        }

        /// <summary>
        /// Created on first use and then reused for every request of this instance. A new Guid
        /// string is passed on each creation.
        /// </summary>
        private IRobHttpClient HttpClient
        {
            get
            {
                if (_robHttpClient == null)
                {
                    _robHttpClient = _factory.GetHttpClient(_user, _password, Guid.NewGuid().ToString());
                }

                return _robHttpClient;
            }
        }
        #endregion properties

        #region methods

        #region public methods
    
        #region internal methods

        /// <summary>
        /// Get data from the resource identified by the parameter
        /// </summary>
        /// <param name="path">The RW path, which can be absolute or relative</param>
        /// <returns>An application state object</returns>
        internal async Task<AppState> GetAppStateAsync(string path)
        {
            var result = await GetAsync(path);
            // This throws outside GetAsync, so an error status is not wrapped and does not set the
            // Error state.
            result.HttpResponseMessage.EnsureSuccessStatusCode();
            return await result.ResultToAppState();
        }

        /// <summary>
        /// get the result of calling GET to the specified resource.
        /// </summary>
        /// <param name="path">The resource to call</param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        internal async Task<TransportResult> GetAsync(string path)
        {
            try
            {
                var url = string.Empty;
                if (!path.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                {
                    url = string.Format("http://{0}/{1}", this._hostId, path);
                }
                else
                {
                    url = path;
                }

                // A malformed url throws UriFormatException here before any request is made. It
                // lands in the general catch and leaves the connection state unchanged.
                var uri = new Uri(url);
                Logger.LogDebugMessage("getAsync", url);
                var result = await HttpClient.DoGet(url);
                // Any response, including 4xx and 5xx, counts as connected, because the status
                // code is not checked here.
                SetConnectionState(RobApi2ConnectionState.StatlessConnected);
                return new TransportResult(result);
            }
            catch (HttpRequestException requestException)
            {
                throw UpdateConnectionStateAndThrowException(requestException);
            }
            catch (TaskCanceledException taskCanceledException)
            {
                throw UpdateConnectionStateAndThrowException(taskCanceledException);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                Logger.LogDebugMessage(this.GetType().Name, path);
                throw;
            }
        }

        /// <summary>
        /// Post data to the subscription and get the result. Parameter haves in key, value format.
        /// </summary>
        /// <param name="path">The RW path, which can be absolute or relative.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>The <see cref="Task{TransportResult}">awaitable</see> result.</returns>
        internal async Task<TransportResult> PostAsync(string path, IEnumerable<KeyValuePair<string, string>> parameters)
        {
            string url = string.Empty;

            try
            {
                if (!path.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                {
                    url = string.Format("http://{0}/{1}", this._hostId, path);
                }
                else
                {
                    url = path;
                }

                Logger.LogDebugMessage("PostAsync", url);
                var request = new HttpRequest(url);
                // A null dictionary throws here and goes to the general catch. An empty one sends
                // an empty form: the parameters, once added, take the entity's place.
                request.SetEntity(string.Empty);
                foreach (var parameter in parameters)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                    Logger.LogDebugMessage("PostAsync::Params", string.Format("{0}: {1}", parameter.Key, parameter.Value));
                }

                var result = await HttpClient.DoPost(request);

                SetConnectionState(RobApi2ConnectionState.StatlessConnected);
                return new TransportResult(result);
            }
            catch (HttpRequestException requestException)
            {
                throw UpdateConnectionStateAndThrowException(requestException);
            }
            catch (TaskCanceledException taskCanceledException)
            {
                throw UpdateConnectionStateAndThrowException(taskCanceledException);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                Logger.LogDebugMessage(this.GetType().Name, path);
                throw;
            }
        }

        /// <summary>
        /// Post data to the subscription and get the result. Param_requests need to be in KeyValuePair string,string format.
        /// </summary>
        /// <param name="path">The RW path, which can be absolute or relative.</param>
        /// <param name="parameters">The parameters</param>
        /// <returns>The <see cref="Task{TransportResult}">TransportResult</see></returns>
        internal async Task<TransportResult> PutAsync(string path, Dictionary<string, string> parameters)
        {
            string url = string.Empty;
            try
            {
                if (!path.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                {
                    url = string.Format("http://{0}/{1}", this._hostId, path);
                }
                else
                {
                    url = path;
                }

                Logger.LogDebugMessage("PutAsync", url);
                var request = new HttpRequest(url);
                foreach (var parameter in parameters)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                    Logger.LogDebugMessage("PutAsync::Params", string.Format("{0}: {1}", parameter.Key, parameter.Value));
                }

                var result = await HttpClient.DoPut(request);
                SetConnectionState(RobApi2ConnectionState.StatlessConnected);
                return new TransportResult(result);
            }
            catch (HttpRequestException requestException)
            {
                throw UpdateConnectionStateAndThrowException(requestException);
            }
            catch (TaskCanceledException taskCanceledException)
            {
                throw UpdateConnectionStateAndThrowException(taskCanceledException);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                Logger.LogDebugMessage(this.GetType().Name, path);
                throw;
            }
        }

        /// <summary>
        /// Put the stream as the raw body of the resource, e.g. a file to the file service.
        /// </summary>
        /// <param name="path">The RW path, which can be absolute or relative.</param>
        /// <param name="stream">The body.</param>
        /// <returns>The <see cref="Task{TransportResult}">TransportResult</see></returns>
        internal async Task<TransportResult> PutAsync(string path, Stream stream)
        {
            string url = path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ? path : string.Format("http://{0}/{1}", this._hostId, path);
            try
            {
                Logger.LogDebugMessage("PutAsync", url);
                var request = new HttpRequest(url);
                request.SetEntity(stream);
                var result = await HttpClient.DoPut(request);
                SetConnectionState(RobApi2ConnectionState.StatlessConnected);
                return new TransportResult(result);
            }
            catch (HttpRequestException requestException)
            {
                throw UpdateConnectionStateAndThrowException(requestException);
            }
            catch (TaskCanceledException taskCanceledException)
            {
                throw UpdateConnectionStateAndThrowException(taskCanceledException);
            }
        }

        /// <summary>
        ///   The delete.
        /// </summary>
        /// <param name="subscriptionResourceUrl">
        ///   The path.
        /// </param>
        /// <returns>
        ///   The <see cref="Task{String}">awaitable</see> result.
        /// </returns>
        internal async Task<string> DeleteAsync(string subscriptionResourceUrl)
        {
            try
            {
                // The url is used exactly as given, with no host prefix. The response is disposed
                // after its body is read.
                using (HttpResponseMessage response = await HttpClient.DoDelete(subscriptionResourceUrl))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        SetConnectionState(RobApi2ConnectionState.StatlessConnected);
                        Logger.LogDebugMessage("RwsTransport ,RemoveResourceFromSubscriptionGroup(...)", string.Format("req='{0}', res='{1}, ", response.ReasonPhrase , response.RequestMessage) );
                        return await response.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        Logger.LogMessage(Severity.Error, "RwsTransport ,RemoveResourceFromSubscriptionGroup(...)", string.Format("req='{0}', res='{1}, ", response.ReasonPhrase, response.RequestMessage));
                        // An error status yields null rather than an exception, and the connection
                        // state is left unchanged.
                        return null;
                    }
                }
            }
            catch (HttpRequestException e)
            {
                throw UpdateConnectionStateAndThrowException(e);
            }
            catch (TaskCanceledException t)
            {
                throw UpdateConnectionStateAndThrowException(t);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                Logger.LogDebugMessage("RwsTransport", subscriptionResourceUrl);
                throw;
            }
        }
        #endregion internal methods

        #region private methods

        /// <summary>
        /// Updates the connection state and throw exception.
        /// </summary>
        /// <param name="ex">The exception</param>
        /// <returns>New exception</returns>
        private Exception UpdateConnectionStateAndThrowException(Exception ex)
        {
            this.SetConnectionState(RobApi2ConnectionState.Error);
            return new RobApi2ConnectionException(ex.Message, ex);
        }

        /// <summary>
        ///   Notifies subscribers about connection changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void _subscription_ConnectionChanged(object sender, ConnectionChangedEventArgs e)
        {
            // WebsocketConnecting is never forwarded to listeners and never starts a reconnect.
            if (e.ConnectionState == RobApi2ConnectionState.WebsocketConnecting)
            {
                return;
            }

            // A reconnect is scheduled only when there is something to resubscribe, the socket
            // closed with an error, and no attempt is already pending. The timer is one-shot: it
            // fires once after 50 ms, and Timeout.Infinite disables the period.
            if (_subscription.HaveSubscriptions() 
             && e.ConnectionState == RobApi2ConnectionState.WebsocketErrorClosed 
             && _reconnectTimer == null)
            {
                _reconnectTimer = new Timer(ReconnectWebSocket, null, 50, Timeout.Infinite);
            }

            SetConnectionState(e.ConnectionState);
        }

        /// <summary>
        /// Runs on a timer thread. Each failed pass reschedules itself, so the timer stays alive
        /// until a reconnect succeeds or the transport is disposed.
        /// </summary>
        private async void ReconnectWebSocket(object state)
        {
            try
            {
                // Probes the controller with a plain GET before touching the socket. This also
                // moves the state to StatlessConnected or Error.
                TransportResult response = await GetAsync("/");
                if (response.IsSuccessStatusCode)
                {
                    await Task.Delay(500);
                    bool reconnected = await _subscription.Reconnect();
                    if (reconnected)
                    {
                        // Disposing and clearing the timer lets the next WebsocketErrorClosed
                        // schedule a fresh attempt.
                        _reconnectTimer.Dispose();
                        _reconnectTimer = null;
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }

            // Reached when the probe returns a non-success status, when Reconnect returns false,
            // or after a logged exception. The next try comes 5000 ms later, again as a one-shot.
            try
            {
                _reconnectTimer.Change(5000, Timeout.Infinite);
            }
            catch (ObjectDisposedException)
            {
                // The transport was disposed during this pass; release any client created meanwhile.
                if (_robHttpClient != null)
                {
                    _robHttpClient.Dispose();
                    _robHttpClient = null;
                }
            }
        }

        /// <summary>
        /// Set the connection state
        /// </summary>
        /// <param name="robApi2ConnectionState">The state</param>
        private void SetConnectionState(RobApi2ConnectionState robApi2ConnectionState)
        {
            ////if the method was called with the same state is the current we should not notify
            if (_connectionState == robApi2ConnectionState)
            {
                return;
            }

            // Relies on the declared order of RobApi2ConnectionState: once a web socket state is
            // reached, a successful plain HTTP call must not downgrade it to StatlessConnected.
            // Reordering the enum changes which states are protected.
            if (_connectionState >= RobApi2ConnectionState.WebsocketOpen
             && robApi2ConnectionState == RobApi2ConnectionState.StatlessConnected)
            {
                return;
            }

            Logger.LogDebugMessage("RwsTransport", string.Format("ConnectionState:{0}", robApi2ConnectionState));
            _connectionState = robApi2ConnectionState;
            // Listeners run synchronously on the calling thread, which may be a request
            // continuation, the subscription's callback or the reconnect timer.
            if (_connectionChangedEventDelegate != null)
            {
                _connectionChangedEventDelegate(this, new ConnectionChangedEventArgs(_connectionState));
            }
        }

        #endregion private methods

        #region subscription wrappers

        /// <summary>
        /// Add a event for which a subscription should be subscribe to
        /// </summary>
        /// <param name="httpEventSubscription">The http event</param>
        /// <param name="token">A token whit which cancellation can be requested</param>
        /// <returns>A task</returns>
        internal async Task AddSubscription(HttpEventSubscription httpEventSubscription, CancellationToken token = default(CancellationToken))
        {
            await _subscription.AddSubscription(httpEventSubscription, token);
        }

        /// <summary>
        /// Remove a subscription
        /// </summary>
        /// <param name="httpEventSubscription">The http event</param>
        /// <param name="token">A token whit which cancellation can be requested</param>
        /// <returns>A task</returns>
        internal Task RemoveSubscription(HttpEventSubscription httpEventSubscription, CancellationToken token = default(CancellationToken))
        {
            return _subscription.RemoveSubscription(httpEventSubscription, token);
        }
        #endregion subscription wrappers

        /// <summary>
        /// Get the cookies.
        /// </summary>
        /// <returns>Cookies</returns>
        internal System.Net.CookieCollection GetCookies()
        {
            // Cookies are looked up by the bare host URI. This creates the HTTP client if no
            // request has been made yet.
            var host = new Uri(string.Format(@"http://{0}", this._hostId));
            return HttpClient.GetCookies(host);
        }

        /// <summary>
        /// Dispose is called from the default dispose method and will dispose all
        /// disposable members, only if the dispoase is called with diposing = true.
        /// </summary>
        /// <param name="disposing">A value indiciating whether the dispose should dispose all members.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first.
            if (this._disposed)
            {
                return;
            }

            if (disposing)
            {
                if (_subscription != null)
                {
                    _subscription.Dispose();
                }

                // Stops any pending reconnect attempt from firing.
                if (_reconnectTimer != null)
                {
                    _reconnectTimer.Dispose();
                }

                if (_robHttpClient != null)
                {
                    _robHttpClient.Dispose();
                    // Cleared so the reference to the disposed client is not kept.
                    _robHttpClient = null;
                }
            }

            this._disposed = true;
        }

        /// <summary>
        /// Dispose all disposable members.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion public methods
        
        #endregion methods
    }
}
