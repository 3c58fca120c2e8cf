/*
 * Process-wide discovery service that wraps a network scan adapter and caches controller info by
 * netscan id. When the single instance is created, it also adds remote controller addresses read
 * from configuration. Scans, lookups by id and change notifications pass through to the adapter.
 * The Changed event keeps subscription tokens per handler, so each removal cancels one earlier
 * addition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;

using DRAVEVIO.Robotics.Controllers.Discovery;

using DRAVEVIO.Robotics.Controllers;

using Adapters = DRAVEVIO.Robotics.Controllers.Adapters;

namespace Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	sealed class NetworkScanner : IUrlBoundObject
	{
		/// <summary>
		/// Created by the static field initializer, so configured remote controllers are registered
		/// when the type is first used.
		/// </summary>
		static NetworkScanner _scanner = new NetworkScanner();

		Hashtable _cache = new Hashtable();
		Adapters.Netscan _netscan = new Adapters.Netscan();
		Url _url = Url.Create("/Netscan");

		readonly Object _lock = new Object();

		private NetworkScanner()
		{
			ConfigureRemoteControllers();
		}

		public static NetworkScanner Instance
		{
			get
			{
				return _scanner;
			}
		}

		/// <summary>
		/// Null throws ArgumentNullException, an id of -1 is silently ignored, and for an id
		/// already cached the first stored entry is kept.
		/// </summary>
		public void AddCachedController(ControllerInfo controller)
		{
			if(controller != null)
			{
				if(controller.NetscanId != -1)
				{
					Int32 key = controller.NetscanId;

					lock(_lock)
					{
						if(_cache.ContainsKey(key) == false)
						{
							_cache.Add(key, controller);
						}
						else { }
					}
				}
				else
				{
					return;
				}
			}
			else
			{
				throw new ArgumentNullException(nameof(controller));
			}
		}

		public void AddRemoteController(IPAddress address)
		{
			if(address != null)
			{
				_netscan.AddRemote(address);
			}
			else
			{
				throw new ArgumentNullException(nameof(address));
			}
		}

		/// <summary>
		/// Returns null when the id is not cached.
		/// </summary>
		public ControllerInfo GetCachedController(Int32 netscanId)
		{
			ControllerInfo info = null;

			lock(_lock)
			{
				if(_cache.ContainsKey(netscanId))
				{
					info = (ControllerInfo)_cache[netscanId];
				}
				else { }
			}

			return info;
		}

		/// <summary>
		/// Scans twice with an optional configured delay in between and returns only the second
		/// result.
		/// </summary>
		public List<ControllerInfo> GetControllers()
		{
			_netscan.Scan();

			if(CapiConfig.Instance.NetworkScannerDelay > 0)
			{
				System.Threading.Thread.Sleep(CapiConfig.Instance.NetworkScannerDelay);
			}

			return _netscan.Scan();
		}

		public Level GetControllerLevel(Int32 netscanId)
		{
			return _netscan.GetLevel(netscanId);
		}

		public ControllerInfo GetControllerInfo(Int32 netscanId)
		{
			return _netscan.GetInfo(netscanId);
		}

		public ControllerType GetControllerType(Int32 netscanId)
		{
			return _netscan.GetType(netscanId);
		}

		public Int32 GetNetscanId(Url url)
		{
			return _netscan.GetId(url);
		}

		Dictionary<EventHandler<NetworkWatcherEventArgs>, List<object>> listChanged = new Dictionary<EventHandler<NetworkWatcherEventArgs>, List<object>>();
		/// <summary>
		/// Each add wraps the handler so the event arguments are unpacked from the adapter when the
		/// event is raised, and it stores the adapter token under that handler; adding the same
		/// handler twice gives two tokens and two subscriptions.
		/// </summary>
		public event EventHandler<NetworkWatcherEventArgs> Changed
		{
			add
			{
				EventHandler handler = (sender, e) =>
				{
					NetworkWatcherEventArgs args = new NetworkWatcherEventArgs();
					args.Unpack(_netscan);
					value(sender, args);
				};

				Object unsubscribeToken = _netscan.Subscribe(Adapters.EventId.NetscanChanged, this, handler);
				List<Object> objects = new List<object>();
				listChanged.TryGetValue(value, out objects);

				if(objects == null || objects.Count == 0)
				{
					objects = new List<object>();
					objects.Add(unsubscribeToken);
					listChanged.Add(value, objects);
				}
				else listChanged[value].Add(unsubscribeToken);
			}
			// Cancels the oldest token for the handler and drops the handler's entry when that was
			// its last one; an unknown handler does nothing.
			remove
			{
				List<Object> objects = new List<object>();
				listChanged.TryGetValue(value, out objects);

				if(objects == null || objects.Count == 0)
					return;

				_netscan.Unsubscribe(objects[0]);

				if(objects.Count > 1)
				{
					listChanged[value].Remove(objects[0]);
				}
				else listChanged.Remove(value);
			}
		}

		/// <summary>
		/// A configuration or parse failure is traced and stops the loop, so addresses after the
		/// failing one are not added.
		/// </summary>
		private void ConfigureRemoteControllers()
		{
			try
			{
				String[] ips = CapiConfig.Instance.GetRemoteControllers();

				foreach(String ip in ips)
				{
					AddRemoteController(IPAddress.Parse(ip));
				}
			}
			catch(Exception exception)
			{
				Trace.WriteLine("Failed to configure remote controllers", nameof(NetworkScanner));
				CapiDebug.TraceException(exception, nameof(NetworkScanner));
			}
		}

		Url IUrlBoundObject.Url
		{
			get
			{
				return _url;
			}
		}
	}
}
