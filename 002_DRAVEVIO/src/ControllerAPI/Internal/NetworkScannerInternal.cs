/*
 * Process-wide network scanner, created once as a static singleton. Its constructor registers the
 * remote controller addresses listed in CapiConfig with the netscan adapter. It keeps a
 * lock-guarded cache of ControllerInfo keyed by netscan id and forwards scan, lookup and
 * change-subscription calls to that adapter. Changed wraps each handler so that it receives
 * arguments unpacked from the adapter.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using DRAVEVIO.Robotics.Controllers;
    using DRAVEVIO.Robotics.Controllers.Discovery;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Net;
    using System.Threading;

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class NetworkScannerInternal : IUrlBoundObject
    {
		/// <summary>
		/// Maps a netscan id to its ControllerInfo; every access goes through _lock.
		/// </summary>
		private Hashtable _cache = new Hashtable();
		private Adapters.NetscanAdapter _netscan = new Adapters.NetscanAdapter();
		private static NetworkScannerInternal _scanner = new NetworkScannerInternal();
		private DRAVEVIO.Robotics.Url _url = DRAVEVIO.Robotics.Url.Create("/Netscan");
		private object _lock = new object();
        private Dictionary<EventHandler<NetworkWatcherEventArgs>, List<object>> listChanged = new Dictionary<EventHandler<NetworkWatcherEventArgs>, List<object>>();

        private NetworkScannerInternal() => ConfigureRemoteControllers();

		public static NetworkScannerInternal Instance
		{
			get
			{
				return _scanner;
			}
		}

		public void AddCachedController(ControllerInfo controller)
		{
			if (controller != null)
			{
				// An id of -1 is never cached, and the first controller stored under an id is
				// kept.
				if (controller.NetscanId != -1)
				{
					int netscanId = controller.NetscanId;
					lock (_lock)
					{
						if (!_cache.ContainsKey(netscanId))
						{
							_cache.Add(netscanId, controller);
						}
					}
				}
			}
			else
			{
				throw new ArgumentNullException("controller");
			}
		}

		public void AddRemoteController(IPAddress address)
		{
			if (address != null)
			{
				_netscan.AddRemote(address);
			}
			else
			{
				throw new ArgumentNullException("address");
			}
		}

		public ControllerInfo GetCachedController(int netscanId)
		{
			ControllerInfo info = null;
			lock (_lock)
			{
				if (_cache.ContainsKey(netscanId))
				{
					info = (ControllerInfo)_cache[netscanId];
				}
			}
			return info;
		}

		public List<ControllerInfo> GetControllers()
		{
            // Two scans are made, with the configured delay between them when it is positive, and
            // only the second result is returned.
            _netscan.Scan();

            if (CapiConfig.Instance.NetworkScannerDelay > 0)
            {
                Thread.Sleep(CapiConfig.Instance.NetworkScannerDelay);
            }

            return _netscan.Scan();
        }

		public Level GetControllerLevel(int netscanId) => _netscan.GetLevel(netscanId);

		public event EventHandler<NetworkWatcherEventArgs> Changed
		{
			add
			{
				// Wraps the caller's handler so that each notification builds fresh
				// NetworkWatcherEventArgs from the adapter's current state.
				EventHandler eh = (s, e) => 
				{
					NetworkWatcherEventArgs args = new NetworkWatcherEventArgs();
					args.Unpack(_netscan);
					value(s, args);
				};

				object watchId = _netscan.Subscribe(Adapters.EventId.NetscanChanged, this, eh);
				
				// Each add stores one more watch id under the same delegate, so adding a handler
				// twice keeps two subscriptions.
				listChanged.TryGetValue(value, out List<object> list);
				// Lists never stay empty because remove deletes the key along with its last id, so
				// this branch only meets missing keys.
				if (list == null || list.Count == 0)
				{
					list = new List<object>();
					list.Add(watchId);
					listChanged.Add(value, list);
				}
				else
				{
                    listChanged[value].Add(watchId);
				}
            }
			remove
			{
                if (listChanged.TryGetValue(value, out List<object> list))
                {
                    if (list != null && list.Count != 0)
                    {
                        // The oldest watch id is released first; a handler added twice needs two
                        // removes before it stops firing.
                        _netscan.Unsubscribe(list[0]);

                        if (list.Count > 1)
                        {
                            listChanged[value].Remove(list[0]);
                        }
                        else
                        {
                            listChanged.Remove(value);
                        }
                    }
				}
            }
		}

		public ControllerInfo GetControllerInfo(int netscanId) => _netscan.GetInfo(netscanId);

		public ControllerType GetControllerType(int netscanId) => _netscan.GetType(netscanId);

		public int GetNetscanId(DRAVEVIO.Robotics.Url url) => _netscan.GetId(url);

		private void ConfigureRemoteControllers()
		{
			try
			{
				// A parse failure stops the loop, so addresses after a bad entry are not
				// registered; the error is traced and construction still completes.
				foreach (string str in CapiConfig.Instance.GetRemoteControllers())
				{
					this.AddRemoteController(IPAddress.Parse(str));
				}
			}
			catch (Exception exception)
			{
				System.Diagnostics.Trace.WriteLine("Failed to configure remote controllers", "NetworkScanner");
				CapiDebug.TraceException(exception, "NetworkScanner");
			}
		}

		DRAVEVIO.Robotics.Url IUrlBoundObject.Url => _url;
	}
}
