/*
 * Keeps one process-wide scanner that finds controllers through a Netscan adapter and answers
 * lookups by netscan id. The instance is built when the type initializes, and its constructor
 * registers the remote controller addresses read from configuration before any caller can scan.
 * GetControllers drives the adapter, and the Get methods that take a netscan id forward straight
 * to it. A separate table, guarded by a lock on the instance, keeps ControllerInfo objects that
 * callers hand in. The Changed event maps each subscribed delegate to the adapter cookies it owns,
 * so that removing the delegate can unsubscribe them.
 */
using DRAVEVIO.Robotics.Controllers.Discovery;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using DRAVEVIO.Robotics.Controllers.Internal.Adapters;
using System;
using System.Net;
using System.Threading;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class NetworkScanner : IUrlBoundObject
	{
		private static NetworkScanner _scanner = new NetworkScanner();
		private NetscanChangedEvent _changed = new NetscanChangedEvent();
		/// <summary>
		/// Maps netscan id to the first ControllerInfo added for it, and is read and written only
		/// under lock(this).
		/// </summary>
		private Hashtable _cache = new Hashtable();
		private Netscan _netscan = new Netscan();
		private Url _url = Url.Create("/Netscan");
		/// <summary>
		/// Holds the adapter cookies for each subscribed delegate, oldest first, so a delegate
		/// added twice holds two cookies.
		/// </summary>
		private Dictionary<EventHandler<NetworkWatcherEventArgs>, List<object>> listChanged = new Dictionary<EventHandler<NetworkWatcherEventArgs>, List<object>>();

		/// <summary>
		/// Runs once, from the static field initializer, so remote addresses are registered before
		/// Instance first returns.
		/// </summary>
		private NetworkScanner()
		{
			ConfigureRemoteControllers();
		}

		public static NetworkScanner Instance
		{
			get { return _scanner; }
		}

		public void AddCachedController(ControllerInfo controller)
		{
			if (controller == null)
				throw new ArgumentNullException("controller");

			// Id -1 is never cached. For any other id the first controller stored wins, and later
			// ones with the same id are ignored.
			if (controller.NetscanId != -1)
			{
				int key = controller.NetscanId;
				lock (this)
				{
					if (!_cache.ContainsKey(key))
						_cache.Add(key, controller);
				}
			}
		}

		public void AddRemoteController(IPAddress address)
		{
			if (address == null)
				throw new ArgumentNullException("address");

			_netscan.AddRemote(address);
		}

		/// <summary>
		/// Returns null when nothing was cached for the id, so callers must check the result rather
		/// than expect an exception.
		/// </summary>
		public ControllerInfo GetCachedController(int netscanId)
		{
			ControllerInfo result = null;

			lock (this)
			{
				if (_cache.ContainsKey(netscanId))
					result = (ControllerInfo)_cache[netscanId];
			}

			return result;
		}

		/// <summary>
		/// Blocks the calling thread for the configured delay between the two scans. A delay of
		/// zero or less runs them back to back.
		/// </summary>
		public List<ControllerInfo> GetControllers()
		{
			_netscan.Scan(); // Issue a network scan request

			// Wait for controllers to answer
			if (CapiConfig.Instance.NetworkScannerDelay > 0)
				Thread.Sleep(CapiConfig.Instance.NetworkScannerDelay);

			return _netscan.Scan(); // Update scanning result
		}

		public Level GetControllerLevel(int netscanId)
		{
			return _netscan.GetLevel(netscanId);
		}

		public ControllerInfo GetControllerInfo(int netscanId)
		{
			return _netscan.GetInfo(netscanId);
		}

		public DRAVEVIO.Robotics.Internal.ControllerType GetControllerType(int netscanId)
		{
			return _netscan.GetType(netscanId);
		}

		public int GetNetscanId(Url url)
		{
			return _netscan.GetId(url);
		}

		public event EventHandler<NetworkWatcherEventArgs> Changed
		{
			add
			{
                // The wrapper builds fresh NetworkWatcherEventArgs from the adapter state each
                // time the event fires, then calls the subscriber's delegate.
                EventHandler eventHandler = (sender, e) =>
                {
                    NetworkWatcherEventArgs ev = new NetworkWatcherEventArgs();
                    ev.Unpack(_netscan);

                    value(sender, ev);
                };

                object cookie = _netscan.Subscribe(EventId.NetscanChanged, this, eventHandler);

                List<object> listCookies = new List<object>();
                // TryGetValue sets listCookies to null for a delegate not seen before, and the
                // next check treats null like an empty list.
                listChanged.TryGetValue(value, out listCookies);

                if (listCookies == null || listCookies.Count == 0)
				{
                    listCookies = new List<object>();
                    listCookies.Add(cookie);
					listChanged.Add(value, listCookies);
					
				}
				else
                    listChanged[value].Add(cookie);
            }
			remove
			{
                List<object> listCookies = new List<object>();
                listChanged.TryGetValue(value, out listCookies);

				if (listCookies == null || listCookies.Count == 0)
					return;

                // Only the oldest cookie is released, so one remove undoes one add. Removing a
                // delegate that was never added does nothing.
                _netscan.Unsubscribe(listCookies[0]);

				if (listCookies.Count > 1)
					listChanged[value].Remove(listCookies[0]);
				else
					listChanged.Remove(value);
			}
		}

		private void ConfigureRemoteControllers()
		{
			try
			{
				// If any entry fails to parse, control drops to the catch, so the addresses after
				// it are not registered, but the scanner is still created.
				string[] controllers = CapiConfig.Instance.GetRemoteControllers();

				foreach (string controller in controllers)
				{
					AddRemoteController(IPAddress.Parse(controller));
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine("Failed to configure remote controllers", "NetworkScanner");
				CapiDebug.TraceException(e, "NetworkScanner");
			}

		}

		Url IUrlBoundObject.Url
		{
			get { return _url; }


		}
	}
}
