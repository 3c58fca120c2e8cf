using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.Robotics.RobApi2.Parser;
using System.Net;
using DRAVEVIO.Robotics.RobApi2.Paint.Subscription;
using System.IO;
using System.Collections.Specialized;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
	internal class RwsTransport : IDisposable
	{
		internal event EventHandler<ConnectionChangedEventArgs> ConnectionChanged;
		private object _lockObject = new object();
		private int _port = 80;
		/// <summary>
		/// Lets one restart sequence run its setup at a time. The permit is released once
		/// ReconnectWebSocket yields at its first await, not when reconnection finishes.
		/// </summary>
		private SemaphoreSlim _restartSemaphore = new SemaphoreSlim(1, 1);
		private int _timeoutInMilliseconds = 30000;
		private RobApi2ConnectionState _connectionState;
		private IRobHttpClient _robHttpClient;
		private Subscription.Subscription _subscription;
		private ITransportFactory _factory;
		private string _hostId;
		private string _user;
		private string _password;
		private bool _disposed = default;
		/// <summary>
		/// Each new restart cancels this source so that an older reconnect loop stops retrying. It
		/// is set to null once a reconnect succeeds.
		/// </summary>
		private CancellationTokenSource _cancellationTokenSource;
		/// <summary>
		/// Wait between reconnect attempts: 5000 after RobAPIOnline and 120000 after RobAPIOffline.
		/// It stays 0 until one of those or the setter assigns it, and with 0 the next attempt is
		/// scheduled without delay.
		/// </summary>
		private int _reconnectTimeout;
		private Timer _keepAliveTimer;

		/// <summary>
		/// hostId is stored with the port appended, so HostId and every built URI carry
		/// "host:port"; for example, "robot" with 80 gives "robot:80".
		/// </summary>
		internal RwsTransport(string hostId, string user, string password, ITransportFactory factory, int port = 80)
		{
			_factory = factory;
			_port = port;
			_hostId = hostId + ":" + port;
			_user = user;
			_password = password;

			_subscription = new Subscription.Subscription(this, factory);
			_subscription.ConnectionChanged += _subscription_ConnectionChanged;

			// Created disabled; SetConnectionState arms it as a one-shot timer.
			_keepAliveTimer = new Timer(KeepAliveTimerCallback,
								   null,
								   Timeout.Infinite,
								   Timeout.Infinite);

		}

        private void KeepAliveTimerCallback(object state)
        {
			// Relies on the enum's numeric order: only states ordered after StatlessConnected keep
			// the ping going. Otherwise the timer stays idle until the next applied state change.
			if ((_connectionState > RobApi2ConnectionState.StatlessConnected) && !_disposed)
			{
				// The returned task is not awaited, so the timer is rearmed straight away rather
				// than after the reply.
				GetAsync("/");
				_keepAliveTimer.Change(_timeoutInMilliseconds, Timeout.Infinite);
			}
		}

        public string HostId { get => _hostId; }
		public string Password { get => _password; }
		public string User { get => _user; }

		/// <summary>
		/// Built lazily under the lock with the stored credentials and a fresh Guid string. Setting
		/// _robHttpClient to null makes the next access build a new client.
		/// </summary>
		IRobHttpClient HttpClient
		{
			get
			{
				lock (_lockObject)
				{
					if (_robHttpClient == null)
					{
						_robHttpClient = _factory.GetHttpClient(_user, _password, Guid.NewGuid().ToString());
					}
				}
				return _robHttpClient;
			}
		}

		public RobApi2ConnectionState ConnectionState
		{
			get
			{
				return _connectionState;
			}
		}

		/// <summary>
		/// Throws HttpRequestException for a non-success status. It returns null when the body is
		/// blank.
		/// </summary>
		internal async Task<AppState> GetAppStateAsync(string path)
		{
			using (var res = await GetAsync(path))
			{
				res.HttpResponseMessage.EnsureSuccessStatusCode();
				return await res.ResultToAppState();
			}
		}



		internal async Task<TransportResult> GetAsync(string path)
		{
			try
			{
				var uri = string.Empty;
				if (!path.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
				{
					uri = $"http://{_hostId}/{path}";
				}
				else
				{
					uri = path;
				}

				// Built only to validate the URI. A malformed URI throws here and reaches the
				// generic catch, which logs and rethrows.
				var check = new Uri(uri); // url verification
				Logger.LogDebugMessage("getAsync", uri, Severity.DebugLevel2);


				var res = await HttpClient.DoGet(uri);

				// The logout request must not promote the state, because Logout sets LoggedOff
				// right after it.
				if (!(path.Equals("logout", StringComparison.OrdinalIgnoreCase)))
				{
					// Any reply, whatever its status, counts as contact. SetConnectionState
					// ignores this when the state is already at or above StatlessConnected.
					SetConnectionState(RobApi2ConnectionState.StatlessConnected);
				}
				return new TransportResult(res);
			}
			catch (HttpRequestException ex)
			{
				throw UpdateConnectionStateAndThrowException(ex);
			}
			catch (TaskCanceledException ex)
			{
				throw UpdateConnectionStateAndThrowException(ex);
			}
			catch (RobApi2NotWorkingCorrectlyException ex)
			{
				Logger.LogException(ex);
				// The restart runs in the background, and the caller still gets an exception.
				RestartConnection();
				throw new Exception("Wrong State", ex);
			}
			catch (Exception e)
			{
				Logger.LogExceptionAsDebug(e);
				Logger.LogDebugMessage(GetType().Name, path, Severity.Debug);
				throw;
			}
		}

		

		internal async Task<TransportResult> PostAsync(string path, List<KeyValuePair<string, string>> parameters)
		{

			try
			{
				var uri = string.Empty;

				if (!path.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
				{
					uri = $"http://{_hostId}/{path}";
				}
				else
				{
					uri = path;
				}
				Logger.LogDebugMessage("PostAsync", uri, Severity.DebugLevel2);

				var request = new HttpRequest(uri);
				// Null or empty parameters send the request without parameters; each pair that is
				// added is logged at DebugLevel3.
				if (parameters != null && parameters.Count > 0)
				{
					foreach (var item in parameters)
					{
						request.AddParameter(item.Key, item.Value);
						Logger.LogDebugMessage("PostAsync::Params", $"{item.Key}: {item.Value}", Severity.DebugLevel3);
					}
				}

				var res = await HttpClient.DoPost(request);
				SetConnectionState(RobApi2ConnectionState.StatlessConnected);
				return new TransportResult(res);
			}
			catch (HttpRequestException ex)
			{
				throw UpdateConnectionStateAndThrowException(ex);
			}
			catch (TaskCanceledException ex)
			{
				throw UpdateConnectionStateAndThrowException(ex);
			}
			catch (RobApi2NotWorkingCorrectlyException ex)
			{
				Logger.LogException(ex);
				RestartConnection();
				throw new Exception("Wrong State", ex);
			}
			catch (Exception e)
			{
				Logger.LogExceptionAsDebug(e);
				Logger.LogDebugMessage(GetType().Name, path, Severity.Debug);
				throw;
			}

		}

		/// <summary>
		/// Returns true only when the "value" property of the "$IS_STARTUP_READY" resource is
		/// exactly "YES", and in that case also raises the state to ConnectedAndControllerReady. A
		/// failed status, a blank body or a missing resource gives false, while exceptions from
		/// GetAsync propagate.
		/// </summary>
		internal async Task<bool> IsStartupReadyAsync()
		{
			using (var res = await GetAsync("ctrl/$IS_STARTUP_READY"))
			{
				if (res.IsSuccessStatusCode)
				{
					var resourceState = await res.ResultToAppState();
					if (resourceState != null)
					{
						if (resourceState.State is ResourceState site)
						{
							var resource = site.GetResource("$IS_STARTUP_READY");
							if(resource != null)
							{
								var resourceProperty = resource.GetResourceProperty("value");
								if (resourceProperty != null && resourceProperty.Value == "YES")
								{
									SetConnectionState(RobApi2ConnectionState.ConnectedAndControllerReady);
								}
								return resourceProperty != null && resourceProperty.Value == "YES";
							}
						}
					}
				}
			}
			return false;
		}

		internal void RestartConnection()
		{
			Logger.LogDebugMessage("RwsTransport", "RestartConnection", Severity.Debug);
			RestartConnectionInternal(0);
		}

		/// <summary>
		/// Schedules the restart on the thread pool and returns at once. sleepInterval adds a pause
		/// before the websocket is stopped, for example 2000 ms after a reconnect attempt hits
		/// RobApi2NotWorkingCorrectlyException.
		/// </summary>
		void RestartConnectionInternal(int sleepInterval = 0)
		{
#pragma warning disable CS4014 
			Task.Run(async () =>
			{
				try
				{
					await _restartSemaphore.WaitAsync();
					// Cancelling the previous source stops any reconnect loop still checking that
					// token before the new loop starts.
					if(_cancellationTokenSource != null)
					{
						_cancellationTokenSource.Cancel();
					}
					_cancellationTokenSource = new CancellationTokenSource();

					try
					{
						Logger.LogDebugMessage("RwsTransport", "RestartConnection: Logout", Severity.Debug);
						await Logout();
						await Task.Delay(300);
					}
					catch (Exception e)
					{
						Logger.LogExceptionAsDebug(e);
					}
					// Forces a new client, with a new Guid, on the next request.
					_robHttpClient = null;
					if(sleepInterval > 0)
					{
						await Task.Delay(sleepInterval);
					}
					try
					{
						Logger.LogDebugMessage("RwsTransport", "RestartConnection: _subscription.RestartConnection", Severity.Debug);
						_subscription.StopWebsocket();
					}
					catch (Exception e)
					{
						Logger.LogExceptionAsDebug(e);
					}

					Logger.LogDebugMessage("RwsTransport", "RestartConnection: _subscription.ReconnectWebSocket", Severity.Debug);
					// An async void call: control returns here at its first await, after which the
					// finally releases the semaphore.
					ReconnectWebSocket(_cancellationTokenSource.Token);
				}
				finally
				{
					_restartSemaphore.Release();
				}
			});
#pragma warning restore CS4014 // Due to this call not being awaited, execution of the current method continues before the call is completed. Consider applying the 'await' operator to the result of the call.      
		}

		internal void RobAPIOnline()
		{
			_reconnectTimeout = 5000;
		}

		internal void RobAPIOffline()
		{
			_reconnectTimeout = 120000;
		}

		internal async Task<TransportResult> PutAsync(string path, Stream stream)
		{
			var uri = string.Empty;

			if (!path.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
			{
				uri = $"http://{_hostId}/{path}";
			}
			else
			{
				uri = path;
			}
			Logger.LogDebugMessage("PutAsync", uri, Severity.DebugLevel2);

			var request = new HttpRequest(uri);
			request.SetEntity(stream);
			return await PutAsync(uri, request);
		}

		/// <summary>
		/// path is used only in the debug log of the generic catch; the request already holds the
		/// full URI.
		/// </summary>
		private async Task<TransportResult> PutAsync(string path, HttpRequest request)
		{
			try
			{
				var res = await HttpClient.DoPut(request);
				SetConnectionState(RobApi2ConnectionState.StatlessConnected);
				return new TransportResult(res);
			}
			catch (HttpRequestException ex)
			{
				Logger.LogDebugMessage("PutAsync", "catch (System.Net.Http.HttpRequestException ex)", Severity.Debug);
				throw UpdateConnectionStateAndThrowException(ex);
			}
			catch (TaskCanceledException tx)
			{
				Logger.LogDebugMessage("PutAsync", $"catch (TaskCanceledException tx) URI:{request.GetURI()}", Severity.Debug);
				throw UpdateConnectionStateAndThrowException(tx);

			}
			catch (RobApi2NotWorkingCorrectlyException ex)
			{
				Logger.LogException(ex);
				RestartConnection();
				throw new Exception("Wrong State", ex);
			}
			catch (Exception e)
			{
				Logger.LogExceptionAsDebug(e);
				Logger.LogDebugMessage(GetType().Name, path, Severity.Debug);
				throw;
			}
		}

		internal async Task<TransportResult> PutAsync(string path, NameValueCollection parameters)
		{
			var uri = string.Empty;

			if (!path.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
			{
				uri = $"http://{_hostId}/{path}";
			}
			else
			{
				uri = path;
			}
			Logger.LogDebugMessage("PutAsync", uri, Severity.DebugLevel2);

			var request = new HttpRequest(uri);
			if (parameters != null && parameters.HasKeys())
			{
				foreach (var key in parameters.AllKeys)
				{
					// For a key with several values, the NameValueCollection indexer returns them
					// as one comma-joined string.
					request.AddParameter(key, parameters[key]);
					Logger.LogDebugMessage("PutAsync::Params",
											$"{key}: {parameters[key]}",
											Severity.DebugLevel3);
				}
			}

			return await PutAsync(path, request);
		}
		/// <summary>
		/// Returns null for a non-success status; a non-success response is disposed here, while a
		/// successful one is handed to the returned result.
		/// </summary>
		internal async Task<TransportResult> DeleteAsync(string url)
		{

			try
			{
				// The url is sent as given, without the host prefix that the other methods add.
				var res = await HttpClient.DoDelete(url);
				{

					if (res.IsSuccessStatusCode)
					{
						SetConnectionState(RobApi2ConnectionState.StatlessConnected);
						return new TransportResult(res);
					}
				}

				res.Dispose();
				return null;

			}
			catch (HttpRequestException e)
			{
				throw UpdateConnectionStateAndThrowException(e);

			}
			catch (TaskCanceledException tx)
			{
				throw UpdateConnectionStateAndThrowException(tx);
			}
			catch (RobApi2NotWorkingCorrectlyException ex)
			{
				Logger.LogException(ex);
				RestartConnection();
				throw new Exception("Wrong State", ex);
			}
			catch (Exception e)
			{
				Logger.LogExceptionAsDebug(e);
				Logger.LogDebugMessage("RwsTransport", url, Severity.Debug);
				throw;
			}
		}
		internal async Task<TransportResult> Logout()
		{
			// If this GET throws, the timer and the state are left unchanged because the exception
			// propagates first.
			var result = await GetAsync("logout");

			_keepAliveTimer.Change(-1, Timeout.Infinite);
			SetConnectionState(RobApi2ConnectionState.LoggedOff);
			return result;


		}

		/// <summary>
		/// Sets Error and returns the wrapped exception, leaving the throw to the caller.
		/// </summary>
		private Exception UpdateConnectionStateAndThrowException(Exception ex)
		{
			SetConnectionState(RobApi2ConnectionState.Error);
			return new RobApi2ConnectionException(ex.Message, ex);
		}

		private void _subscription_ConnectionChanged(object sender, ConnectionChangedEventArgs e)
		{
			// Unknown is logged and otherwise ignored, so the current state stays as it is.
			if (e.ConnectionState == RobApi2ConnectionState.Unknown)
			{
				Logger.LogMessage(Severity.Info, "RwsTransport", "RobApi2ConnectionState.Unknown");
				return;
			}

			// A websocket close triggers a restart only while subscriptions exist, and the restart
			// is delayed by 50 ms. The reported state is forwarded afterwards in every non-Unknown
			// case.
			if (_subscription.HaveSubscriptions())
			{
				if (e.ConnectionState == RobApi2ConnectionState.WebsocketErrorClosed || e.ConnectionState == RobApi2ConnectionState.WebsocketClosed)
				{
					_robHttpClient = null;
#pragma warning disable CS4014 // Due to this call not being awaited, execution of the current method continues before the call is completed. Consider applying the 'await' operator to the result of the call
					Task.Delay(50).ContinueWith(d =>
					{
						RestartConnectionInternal();
					});
#pragma warning restore CS4014 // Due to this call not being awaited, execution of the current method continues before the call is completed. Consider applying the 'await' operator to the result of the call
				}
			}
			SetConnectionState(e.ConnectionState);
		}

		/// <summary>
		/// Each attempt probes the web server with GET "/", waits 500 ms for the websocket side,
		/// then asks the subscription to reconnect, and success ends the loop. A refused reply or
		/// an exception schedules another attempt after _reconnectTimeout unless the token has been
		/// cancelled.
		/// </summary>
		private async void ReconnectWebSocket(CancellationToken token)
		{
			Logger.LogMessage(Severity.Info, "RwsTransport", "ReconnectWebSocket");

			try
			{
				using (var result = await GetAsync("/"))
				{
					if (token.IsCancellationRequested)
					{
						return;
					}
					// Connection to the webserver
					if (result.IsSuccessStatusCode)
					{
						// Need to delay before websocket is ready
						await Task.Delay(500);
						if (token.IsCancellationRequested)
						{
							return;
						}
						if (await _subscription.Reconnect())
						{
							_cancellationTokenSource = null;
							return;
						}
					}
				}
			}
			catch (RobApi2NotWorkingCorrectlyException ex)
			{
				// Starts a full restart with a 2000 ms pause instead of retrying within this loop.
				Logger.LogException(ex);
				RestartConnectionInternal(2000);
				return;
			}
			catch (Exception e)
			{
				Logger.LogExceptionAsDebug(e);
			}


			// If no connection to the webcontroller repeat reconnect
#pragma warning disable CS4014 // Due to this call not being awaited, execution of the current method continues before the call is completed. Consider applying the 'await' operator to the result of the call.
			Task.Delay(_reconnectTimeout).ContinueWith(d =>
			{
				if (token.IsCancellationRequested)
				{
					return;
				}
				ReconnectWebSocket(token);
			});
#pragma warning restore CS4014 // Due to this call not being awaited, execution of the current method continues before the call is completed. Consider applying the 'await' operator to the result of the call.       
		}

		/// <summary>
		/// Example: from ConnectedAndControllerReady, a successful GET asks for StatlessConnected
		/// and is ignored, so the ready state survives. A move to Error is applied, rearms the
		/// keep-alive timer and raises ConnectionChanged.
		/// </summary>
		private void SetConnectionState(RobApi2ConnectionState robApi2ConnectionState)
		{
			if (_connectionState == robApi2ConnectionState)
			{
				return;
			}

			// Compares enum values numerically, so any state ordered at or above StatlessConnected
			// is treated as already connected.
			if (_connectionState >= RobApi2ConnectionState.StatlessConnected && robApi2ConnectionState == RobApi2ConnectionState.StatlessConnected)
			{
				return;
			}
			_keepAliveTimer.Change(_timeoutInMilliseconds, Timeout.Infinite);
			Logger.LogDebugMessage("RwsTransport", $"ConnectionState:{robApi2ConnectionState} on host: {_hostId}", Severity.Debug);

			_connectionState = robApi2ConnectionState;
			if (ConnectionChanged != null)
			{
				ConnectionChanged.Invoke(this, new ConnectionChangedEventArgs(_connectionState));
			}
		}

		internal async Task AddSubscription(HttpEventSubscription httpEventSubscription, CancellationToken token = default(CancellationToken))
		{
			await _subscription.AddSubscription(httpEventSubscription, token);
		}

		internal Task RemoveSubscription(HttpEventSubscription httpEventSubscription, CancellationToken token = default(CancellationToken))
		{
			return _subscription.RemoveSubscription(httpEventSubscription, token);
		}

		internal IList<string> GetSubscriptionDetails()
		{
			if (_subscription != null)
			{
				return _subscription.GetSubscriptionDetails();
			}
			return null;
		}

		internal int TimeoutInMilliseconds { get => _timeoutInMilliseconds; set => _timeoutInMilliseconds = value; }
		internal int ReconnectTimeout { get => _reconnectTimeout; set => _reconnectTimeout = value; }

		internal CookieCollection GetCookies()
		{
			var uri = new Uri(string.Format("http://{0}", _hostId));
			return HttpClient.GetCookies(uri);
		}
		/// <summary>
		/// Calls after the first do nothing. Disposing cancels a pending reconnect loop, then
		/// releases the timer, subscription, HTTP client and semaphore.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (_disposed)
				return;

			if (disposing)
			{
				var cancellationTokenSource = _cancellationTokenSource;
				if (cancellationTokenSource != null)
				{
					cancellationTokenSource.Cancel();
				}
				if (_keepAliveTimer != null)
				{
					_keepAliveTimer.Dispose();
				}
				if (_subscription != null)
				{
					_subscription.Dispose();
				}

				if (_robHttpClient != null)
				{
					_robHttpClient.Dispose();
					_robHttpClient = null;
				}

				if (_restartSemaphore != null)
				{
					_restartSemaphore.Dispose();
					_restartSemaphore = null;
				}

			}

			_disposed = true;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

	}
}
