/*
 * Process-wide registry that maps each controller URL to a single ControllerLink, so every public
 * Controller for the same URL shares one internal Controller. The singleton is built by a static
 * initializer, which sets up the adapters, warms up the network scanner and starts a periodic
 * cleanup timer. On every timer tick, links whose external users have all been collected are
 * disposed and removed from the map. On domain unload or process exit, Shutdown blocks new
 * requests, stops the timer and disposes every link whether it is in use or not. The map is
 * guarded by lock(this), which is shared by lookups, cleanup and shutdown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	internal class ControllerManager
	{
        private ControllerManager()
        {
			ConfigureAdapters();
            _cleanupCycle = CapiConfig.Instance.ControllerManagerCleanupCycle;

            // Give the COM servers a chance to load. It should not make much difference
            // from a performance point of view because we need them anyway.
            NetworkScanner.Instance.GetControllers();
			System.Threading.Thread.Sleep(200);

            Trace.WriteLine(typeof(ControllerManager).Assembly.FullName, "[PCSdk]");

            AppDomain.CurrentDomain.DomainUnload += new EventHandler(OnDomainUnload);
            AppDomain.CurrentDomain.ProcessExit += new EventHandler(OnProcessExit);

            StartCleanup();
		}

        public static ControllerManager Instance
		{
			get { return _instance; }
		}


		public bool IsUnloading
		{
			get
			{
				return _unloadBlock;
			}
		}

		/// <summary>
		/// Once shutdown has started, every request throws InvalidOperationException.
		/// </summary>
		public Controller GetController(DRAVEVIO.Robotics.Controllers.Controller external)
		{
			if (!_unloadBlock)
			{
				return InternalGetController(external);
			}
			else
			{
				Trace.WriteLine("AppDomain is unloading, GetController( ... ) failed", "[ControllerManager.GetController()]");
				throw new InvalidOperationException();
			}
		}

		private static void ConfigureAdapters()
		{
			CapiConfig config = CapiConfig.Instance;
			Adapters.Manager.Init(config.Timeout, config.Slow);
		}

        /// <summary>
        /// Disposes the controller links.
        /// </summary>
        /// <param name="checkUsage">If then check if an item is used prior to Dispose it.</param>
        /// <returns>Unloaded url's</returns>
        private Stack<Url> DisposeControllerLinks(bool checkUsage)
		{
			// The disposed URLs are returned instead of being removed here, because removing
			// entries from a Dictionary while it is being enumerated throws.
			Stack<Url> unloadedUrlStack = new Stack<Url>();
			foreach (KeyValuePair<Url, ControllerLink> pair in _map)
			{
				ControllerLink link = pair.Value;
				// When checkUsage is false, every link is disposed, including links still in use.
				if (!checkUsage || !link.InUse())
				{
					link.Dispose();
					unloadedUrlStack.Push(pair.Key);
				}
			}
            return unloadedUrlStack;
        }

		private Controller InternalGetController(DRAVEVIO.Robotics.Controllers.Controller external)
		{
			Controller ctrl = null;
			Url url = external.Url;

			lock (this)
			{
				// The first request for a URL creates and connects the internal Controller while
				// the lock is held, so other lookups wait for it.
				if (!_map.ContainsKey(url))
				{
					_map.Add(url, new ControllerLink(new Controller(url)));
				}

				ControllerLink link = _map[url];
				ctrl = link.AddExternal(external);
			}
			return ctrl;
		}

		/// <summary>
		/// Runs on a thread-pool thread from the timer; _unloadBlock is volatile so that this
		/// callback sees the flag Shutdown sets.
		/// </summary>
		private void OnCleanup(object state)
		{
			string category = "[ControllerManager.OnCleanup()]";
			DateTime time = DateTime.Now;

			string message = "Start:" + (_unloadBlock ? "Blocked" : String.Empty);
            Trace.WriteLine(message, category);

			if (!_unloadBlock)
			{
				// Postpone unload if _map is locked, but release the Timer queue
				// immediately on exit
				lock (this)
				{
					Stack<Url> unloadedUrlStack = DisposeControllerLinks(true);
					if (unloadedUrlStack.Count > 0)
						RemoveLinks(unloadedUrlStack);
				}
			}

			double lapse = (DateTime.Now - time).TotalMilliseconds;
			message = "Stop, dT:" + lapse.ToString();
			Trace.WriteLine(message, category);
		}

		private void OnDomainUnload(object sender, EventArgs e)
		{
			TraceTimestamp("[ControllerManager.OnDomainUnload(->)]");
			Shutdown();
			TraceTimestamp("[ControllerManager.OnDomainUnload(<-)]");
		}

		private void OnProcessExit(object sender, EventArgs e)
		{
			TraceTimestamp("[ControllerManager.OnProcessExit(->)]");
			Shutdown();
			TraceTimestamp("[ControllerManager.OnProcessExit(<-)]");
		}

		private void RemoveLinks(IEnumerable<Url> urls)
		{
			foreach (Url url in urls)
			{
				_map.Remove(url);
			}
		}

		/// <summary>
		/// Runs at most once, because _unloadBlock is checked and then set; links disposed here
		/// stay in the map.
		/// </summary>
		private void Shutdown()
		{
			if (_unloadBlock)
			{
				return;
			}

			_unloadBlock = true;
			StopCleanup();

			// Abort cleanup and ensure that all objects are deleted
			lock (this)
			{
				// Stopped again inside the lock, after any cleanup pass that held the lock has
				// finished.
				StopCleanup();
				DisposeControllerLinks(false);
			}
		}

		private void StartCleanup()
		{
			// A cycle of 0 or less means no timer is created and links are never cleaned up
			// periodically.
			if (_cleanupCycle > 0)
			{
				// Due time and period are both _cleanupCycle milliseconds, so the first pass runs
				// one full cycle after start-up.
				_cleanupTimer = new System.Threading.Timer(new System.Threading.TimerCallback(OnCleanup), null, _cleanupCycle, _cleanupCycle);
			}

			string message = "CleanupCycle: " + _cleanupCycle.ToString();
			Trace.WriteLine(message, "[ControllerManager.StartCleanup()]");
		}

		private void StopCleanup()
		{
			if (_cleanupTimer != null)
			{
				_cleanupTimer.Dispose();
				_cleanupTimer = null;
			}
		}

		private static void TraceControllerNotFound(Url url)
		{
			string text = "Controller not found: " + url.ToString();
			Trace.WriteLine(text, "[ControllerManager]");
		}


		private static void TraceControllerCreated(Controller ctrl)
		{
			string text = "Controller created: " + ctrl.Url.ToString();
			Trace.WriteLine(text, "[ControllerManager]");
		}

		private static void TraceTimestamp(string category)
		{
			Trace.WriteLine(DateTime.Now.Ticks, category);
		}

		private static ControllerManager _instance = new ControllerManager();
		private int _cleanupCycle;
		private System.Threading.Timer _cleanupTimer;
		private Dictionary<Url, ControllerLink> _map = new Dictionary<Url, ControllerLink>();
		private volatile bool _unloadBlock;
	}
}
