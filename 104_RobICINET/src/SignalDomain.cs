/*
 * Keeps the list of subscribed signals for a RobICI connection and sends each incoming "Signal"
 * notification to the signals whose handle matches. ExecuteSubscription and
 * ExecuteRemoveSubscription update the shared _subscriptions list from the server replies, and all
 * access to that list locks on it. On disconnect every subscribed signal is marked Unavailable. On
 * reconnect a background task resubscribes the signals that are not Good and sends the update rate
 * again. Notifications that carry only a trigger time set a clock offset, which later value
 * notifications use to turn server trigger times into local ticks.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace RobICI.NET
{
	public class SignalDomain
	{
		RobIciConnection _robIciConnection;
		/// <summary>
		/// Counts reconnects. A resubscribe pass keeps the value it started with and stops retrying
		/// once a later reconnect has raised it.
		/// </summary>
		int _resubscribeGeneration;

		internal SignalDomain(RobIciConnection robIciConnection)
		{
			_robIciConnection = robIciConnection;

			_robIciConnection.ConnectionChanged += _robIciConnection_ConnectionChanged;
			_robIciConnection.SetupCallback(OnSubscriptionChange);
		}

		private void _robIciConnection_ConnectionChanged(object sender, RobIciConnectionEventArgs e)
		{
			if (e.Connected)
			{
				// Incremented before the count check, so a pass still retrying from an earlier
				// reconnect stops even when this reconnect has nothing to resubscribe.
				System.Threading.Interlocked.Increment(ref _resubscribeGeneration);
				if (_subscriptions.Count > 0)
				{
					// Runs off the connection event thread, because a pass can sleep 2 s between
					// retries and SetUpdateRate blocks on a request.
					Task.Run(() =>
					{
						try
						{
							ResubscribeSignals();
							// Sends the last rate the server confirmed, which is -1 if the
							// previous SetUpdateRate reply had no integer rate.
							SetUpdateRate(_updateRate);
						}
						catch (Exception ex)
						{
							Log.LogException(ex);
						}
					});
				}
			}
			else
			{
				// Making every signal non-Good means the next resubscribe pass retries all of
				// them.
				lock (_subscriptions)
				{
					foreach (var sub in _subscriptions)
					{
						sub.Quality = SignalQuality.Unavailable;
					}
				}
			}
		}

		/// <summary>
		/// Retries every non-Good signal; if any fail, the whole pass repeats after 2 s, until all
		/// succeed, a connection exception ends it or a later reconnect takes over.
		/// </summary>
		private void ResubscribeSignals()
		{
			Action resubscribeLater = null;
			int generation = System.Threading.Volatile.Read(ref _resubscribeGeneration);
		retry:
			resubscribeLater = null;

			Signal[] signals = null;
			lock (_subscriptions)
			{
				// Takes a snapshot so Resubscribe runs outside the lock. The check at 83 skips any
				// signal that was unsubscribed after the snapshot.
				signals = _subscriptions.ToArray();
			}

			foreach (var s in signals)
			{
				if (s.Quality == SignalQuality.Good)
					continue;
				try
				{
					lock (_subscriptions)
					{
						if (!_subscriptions.Contains(s))
							continue;
					}
					//try subscribe again with previously values
					if (!s.Resubscribe())
					{
						//Not possible to resubscribe, try again later
						resubscribeLater = () =>
						{
							System.Threading.Thread.Sleep(2000);
						};
						Log.LogMessage("SignalDomain::ResubscribeSignals", "Not possible to resubscribe on {0}", s.Path);
					}
				}
				catch (RobIciConnectionException)
				{
					//Subscrition lost while updateing subscriptions throw is thrown
					return;
				}
				catch (Exception ex)
				{
					Log.LogException(ex);
				}
			}
			if (resubscribeLater != null)
			{
				// After a failed pass it waits 2 s and repeats from a fresh snapshot. Signals that
				// became Good are skipped, so only the ones still failing are retried.
				resubscribeLater();
				// A later reconnect starts its own pass, so this one stops.
				if (generation == System.Threading.Volatile.Read(ref _resubscribeGeneration))
					goto retry;
			}
		}

		/// <summary>
		/// Used to get timestamp for "local_time_in_ticks" see ROBIC 3.13.2.3.2.2
		/// </summary>
		internal static long local_time_now
		{
			get { return DateTime.Now.Ticks; }
		}

		/// <summary>
		/// Signals whose subscribe reply held an integer handle. Several Signal objects can share
		/// one handle. The list is also the lock that guards itself.
		/// </summary>
		List<Signal> _subscriptions = new List<Signal>();

		public IEnumerable<Signal> GetSignals()
		{
			// Returns null, not an empty list, when Execute gives no response. The Signal.List
			// request waits up to ten minutes.
			var list = new List<Signal>();
			var request = new JsonRpc.Request("Signal.List");
			var response = _robIciConnection.Execute(request, new TimeSpan(0, 10, 0));
			if (response != null)
			{
				foreach (var token in response.Result.Children())
				{
					var info = JsonConvert.DeserializeObject<SignalInfo>(token.ToString());
					list.Add(new Signal(info.path, info.type, info.unit, this));
				}
				return list;
			}
			return null;
		}

		private class SignalInfo
		{
			public string path;
			public string unit;
			public JTokenType type;
		}

		/// <summary>
		/// Starts at 200. After each SetUpdateRate it holds the rate the server echoed back, or -1.
		/// </summary>
		int _updateRate = 200;
		object _lockObject = new object();

		/// <summary>
		/// A null response, or a reply whose "rate" is missing or not an integer, stores -1 in
		/// _updateRate.
		/// </summary>
		public void SetUpdateRate(int updateRate)
		{
			var request = new JsonRpc.Request("Signal.Subscription");

			var param = new JObject(new JProperty("rate", updateRate));

			request.Parameters = param;
			var r = _robIciConnection.Execute(request, TimeSpan.FromSeconds(1));

			var rate = r?.Result?["rate"];
			this._updateRate = rate != null && rate.Type == JTokenType.Integer ? (int)rate : -1;
		}

		public SubscriptionStatus GetSubscriptionStatus()
		{
			var request = new JsonRpc.Request("Signal.Subscription");


			var response = _robIciConnection.Execute(request, new TimeSpan(0, 1, 0));

			if (response != null)
			{
				return JsonConvert.DeserializeObject<SubscriptionStatus>(response.Result.ToString());
			}
			return null;
		}

		internal JsonRpc.Response Execute(JsonRpc.Request request, TimeSpan timeSpan)
		{
			return _robIciConnection.Execute(request, timeSpan);
		}

		/// <summary>
		/// If other subscribed signals share this handle, only the local entry is removed and no
		/// request is sent, so the server keeps the subscription for them, and null is returned.
		/// For example, with two signals on handle 7, removing one finds two matches and drops only
		/// that one locally. Otherwise the signal leaves the list only if the server reply carries
		/// a handle.
		/// </summary>
		internal JsonRpc.Response ExecuteRemoveSubscription(JsonRpc.Request request, Signal signal)
		{
			if (signal.Handle != null)
			{
				var signals = GetSignalByHandle(signal.Handle.Value);
				if (signals.Count() > 1)
				{
					lock (_subscriptions)
					{
						_subscriptions.Remove(signal);
					}
					return null;
				}
			}

			JsonRpc.Response response = _robIciConnection.Execute(request, new TimeSpan(0, 1, 0));
			var handle = response?.Result?["handle"];
			if (handle != null)
			{
				lock (_subscriptions)
				{
					_subscriptions.Remove(signal);
				}
			}
			return response;
		}

		/// <summary>
		/// The signal is added once, and only when the reply's handle is a non-null integer. Any
		/// other reply leaves the list unchanged and is returned as it came.
		/// </summary>
		internal JsonRpc.Response ExecuteSubscription(JsonRpc.Request request, Signal signal)
		{
			var response = _robIciConnection.Execute(request, new TimeSpan(0, 1, 0));
			var handle = response?.Result?["handle"];
			if (handle != null)
			{
				if (handle.Value<int?>() != null)
				{
					lock (_subscriptions)
					{
						if (!_subscriptions.Contains(signal))
							_subscriptions.Add(signal);
					}
				}
			}
			return response;
		}

		/// <summary>
		/// "calculate local_time_in_ticks from trigtime" see ROBIC 3.13.2.3.2.2
		/// </summary>
		internal long GetLocalTrigtime(long? trigtime)
		{
			long local_trigtime = local_time_now;
			if (trigtime != null && _timediff != null)
				local_trigtime = trigtime.Value + _timediff.Value;
			return local_trigtime;
		}

		/// <summary>
		/// Local ticks minus the server trigger time, after the division by 100. Stays null until
		/// the first single-element entry arrives.
		/// </summary>
		long? _timediff = null;

		private void OnSubscriptionChange(JsonRpc.Notification notification)
		{
			OnSubscriptionChange(notification, false);
		}

		/// <summary>
		/// Each parameter entry is an array. [handle, value] or [handle, value, trigtime] updates a
		/// value, and [trigtime] alone syncs the clock. Server times are divided by 100 in both
		/// paths, so the offset and the trigger times use the same scale.
		/// </summary>
		private void OnSubscriptionChange(JsonRpc.Notification notification, bool rerun)
		{
			if (notification.Method.StartsWith("Signal"))
			{
				foreach (JArray value in notification.Parameters)
				{

					if (value.Count > 1)
					{
						int? handle = (int?)value[0];
						long now = local_time_now;
						if (value.Count > 2)
						{
							long? val = (long?)value[2];
							if (val != null)
								val = val.Value / 100;
							now = GetLocalTrigtime(val);
						}

						if (handle != null)
						{
							var signals = GetSignalByHandle(handle.Value);
							if (signals != null && signals.Count() != 0)
							{
								foreach (var signal in signals)
								{
									try
									{
										// Converted once per signal, since signals sharing a
										// handle may declare different types. A failed conversion
										// is logged and the other signals still get the value.
										object obj = Utility.Convert(value[1], signal.RobIciInternalType);
										signal.OnSubscriptionChange(now, obj);
									}
									catch (Exception ex)
									{
										Log.LogException(ex);
									}
								}
							}
							else
							{
								// A handle that matches no subscribed signal is retried once,
								// after 500 ms. The rerun flag blocks any further retry, so a
								// handle still unknown then is dropped.
								if (!rerun)
								{
									//if notification arrives before signal is returned from subscribe, retry
									Task.Run(async () =>
									{
										try
										{
											await Task.Delay(500);
											OnSubscriptionChange(notification, true);
										}
										catch (Exception ex)
										{
											Log.LogException(ex);
										}

									});
								}
							}
						}
					}
					else
					{
						long? trigtime = (long?)value[0];
						if (trigtime != null)
						{
							trigtime = trigtime.Value / 100;
							_timediff = SignalDomain.local_time_now - trigtime.Value; //timediff used to calculate local_time_in_ticks
						}

					}
				}
			}
		}

		private Signal[] GetSignalByHandle(int value)
		{
			lock (_subscriptions)
			{
				//signal maybe created but Signal.Subscribe has not returned handle yet
				return _subscriptions.Where(x => x.Handle != null && x.Handle.Value == value).ToArray();
			}
		}
	}

	public class SubscriptionStatus
	{
		[JsonProperty("rate")]
		public int Rate { get; set; }
		[JsonProperty("interfaces")]
		public int Interfaces { get; set; }
		[JsonProperty("subscribers")]
		public int Subscribers { get; set; }
	}
}
