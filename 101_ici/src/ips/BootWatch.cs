/*
 * Tracks how far each online node under the client node has got with loading its configuration,
 * and passes each step on to subscribers. The static dictionary is built when the type is first
 * used (init_once). on_node_state_change adds a placeholder entry and queues one track_progress
 * worker when a node goes online; when the node leaves, it removes the entry and reports the
 * node's last state. Each worker polls config_info once a second, stores each new snapshot and
 * raises the static progress event until load_complete is set. BootWatch instances subscribe to
 * that event and forward only progress from nodes under their root node.
 */
using System;
using DRAVEVIO.Robotics.Paint.Logging;
using System.Collections.Generic;
using System.Threading;

namespace ici.ips {
	public class BootWatch : IDisposable {
		/// <summary>
		/// Starts tracking node.
		/// </summary>
		/// <param name="state">The node to track.</param>
		private static void track_progress(object state) {
			// The state always comes from the QueueUserWorkItem call in on_node_state_change, so
			// it is an IciNode.
			IciNode node = state as IciNode;
			Log.Msg(Log.Severity.Debug, "Bootwatch (starting) : " + node.ToString());
			config_info last_info = null;
			// Each pass waits for a config_info object other than the previous one, stores it,
			// notifies subscribers with the previous snapshot (null on the first pass) and repeats
			// until the stored snapshot reports load_complete.
			do {
				if (!_runBootWatch)
					return;
				config_info info = config_info.GetFrom(node);
				// Null means nothing has been reported yet, and the same object means nothing has
				// changed; in both cases the worker keeps polling.
				while (info == null || info == last_info) {

					
					Thread.Sleep(1000);
					if (!_runBootWatch)
						return;

					info = config_info.GetFrom(node);
					// A snapshot fetched here with status false ends tracking without storing it
					// or notifying anyone, so the dictionary keeps its earlier value.
					if (info != null && !info.status) {
						return;
					}
				}
				// The lock is needed because on_node_state_change, GetState and update_client read
				// or change this dictionary from other threads.
				lock (m_cfg_loaded)
					m_cfg_loaded[node] = info;
				try {
					// A subscriber exception is wrapped and logged, so the loop goes on tracking
					// this node.
					if (_OnProgress != null)
						_OnProgress(node, last_info);
				} catch (Exception ex) {
					ex = new IciException("Bootwatch (delivery exception!) : " + node.ToString(), ex);
					util.LogException(ex, true);

				}
				last_info = info;
			} while (!last_info.load_complete);
			Log.Msg(Log.Severity.Debug, "Bootwatch (done) : " + node.ToString());
		}

        /// <summary>
        /// Workers check the flag before each poll and return at their next check; StartBootWatch
        /// only sets the flag again and does not restart workers that have ended.
        /// </summary>
        public static void StopBootWatch()
        {
            _runBootWatch = false;
        }

		public static void StartBootWatch()
        {
			_runBootWatch = true;
        }

		private static bool _runBootWatch = true;
		/// <summary>
		/// If a node is online the kickstart registers it and all nodes attached to it.
		/// This config information building is necessary to start additional bootwatch threads.
		/// </summary>
		/// <param name="node"></param>
		private static void kick_start(IciNode node) {
			// An online node is passed to the state-change handler so it gets a worker; then the
			// scan recurses through its attached ports. An exception logs and stops the scan below
			// this node only.
			if (node.State == NodeState.Online) {
				on_node_state_change(node, NodeState.Online, NodeState.Unavailable);
				try {
					foreach (IciPort port in node.AttachedPorts)
						foreach (IciNode sub_node in port.AttachedNodes)
							kick_start(sub_node);
				} catch (Exception) {
					Log.Msg(Log.Severity.Debug, "Bootwatch (kickstart) : " + node.ToString() + " failed");
				}
			}
		}

		/// <summary>
		/// The state argument is ignored; the scan always restarts from the client node.
		/// </summary>
		private static void kick_start(object state) {
			kick_start(IciClientNode.Instance);
		}

		/// <summary>
		/// Initialize tracking.
		/// When a node is going online the event on_node_state_change will call `track_progress`
		/// </summary>
		/// <returns></returns>
		private static Dictionary<IciNode, config_info> init_once() {
			m_cfg_loaded = new Dictionary<IciNode, config_info>();
			// The subscription comes before the scan, so a node that goes online during the scan
			// is still caught; the ContainsKey check prevents a second worker.
			IciClientNode.Instance.OnStateChange += new OnStateChangeDelegate(on_node_state_change);
			// The handler takes the same lock again on this thread, which Monitor allows.
			lock (m_cfg_loaded)
				kick_start(IciClientNode.Instance);
			return m_cfg_loaded;
		}

		/// <summary>
		/// When a new bootwatch client subscribes for progress like io window it must calls this to get actual config information.
		/// </summary>
		/// <param name="client_callback"></param>
		private static void update_client(OnProgressDelegate client_callback) {
			IciNode[] watched;
			lock (m_cfg_loaded) {
				// The keys are copied under the lock and the callbacks run outside it, so a slow
				// subscriber does not block the workers.
				watched = new IciNode[m_cfg_loaded.Count];
				m_cfg_loaded.Keys.CopyTo(watched, 0);
			}
			foreach (IciNode node in watched)
				client_callback(node, m_dummy_info);
		}

		private static OnProgressDelegate _OnProgress = null;
		private OnProgressDelegate m_progress_delegate = null;
		public static event OnProgressDelegate OnProgress {
			add {
				// A new subscriber at once gets one call per tracked node, with m_dummy_info as
				// the old state.
				_OnProgress += value;
				update_client(value);
			}
			remove {
				_OnProgress -= value;
			}
		}

		public static bool WaitForConfigComplete(Device dev) {
			return WaitForConfigComplete(dev, 30000);
		}

		/// <summary>
		/// Polls every 10 ms. Example: with timeout 25, the checks run at 25, 15 and 5; at -5 the
		/// loop exits and the result is false. Exceptions are logged and also give false.
		/// </summary>
		public static bool WaitForConfigComplete(Device dev, int timeout) {
			bool rc = false;
			int timeout_delta = 10;
			try {
				while (!dev.ConfigStructureComplete && timeout >= 0) {
					Thread.Sleep(timeout_delta);
					timeout -= timeout_delta;
				}
				rc = timeout >= 0;
			} catch (Exception ex) {
				Log.Exception(ex);
			}
			return rc;
		}
		
		public static config_info GetState(IciNode node) {
			config_info info = null;
			try {
				lock (m_cfg_loaded) {
					// Gives null for a null or untracked node; before the first real snapshot it
					// may give m_dummy_info.
					if (node == null || !m_cfg_loaded.TryGetValue(node, out info)) {
						info = null;
					}
				}
			} catch (Exception ex) {
				Log.Exception(ex);
			}
			return info;
		}

		
		public BootWatch(IciNode root_node, OnProgressDelegate progress_delegate) {
			m_root_node = root_node;
			m_progress_delegate = progress_delegate;
			// Subscribing runs update_client at once, so this instance is called for every node
			// already tracked.
			OnProgress += new OnProgressDelegate(BootWatch_OnProgress);
		}

		public void Dispose() {
			// A new delegate to the same method and target compares equal, so this removes the one
			// added in the constructor.
			OnProgress -= new OnProgressDelegate(BootWatch_OnProgress);
			m_progress_delegate = null;
			m_root_node = null;
		}

		IciNode m_root_node = null;
		public IciNode RootNode {
			get { return m_root_node; }
		}

		void BootWatch_OnProgress(IciNode progress_node, config_info old_state) {
			IciNode node = progress_node;
			// Walks up the ParentNode chain. Progress is forwarded only if the root node is the
			// progress node or one of its ancestors; after Dispose the root is null and nothing is
			// forwarded.
			while (node != null && node != m_root_node) {
				node = node.ParentNode;
			}
			if (node != null) {
				m_progress_delegate(progress_node, old_state);
			}
		}

		#region members

		/// <summary>
		/// This must stay above m_cfg_loaded, because static initializers run in order and
		/// init_once already stores this value.
		/// </summary>
		private static config_info m_dummy_info = new config_info();
		private static Dictionary<IciNode, config_info> m_cfg_loaded = init_once();

		public delegate void OnProgressDelegate(IciNode progress_node, config_info old_state);
		#endregion

		#region event handlers

		private static void on_node_state_change(IciNode node, NodeState newState, NodeState prev_state) {
			config_info info = null;
			// The client node itself is never tracked. Only a node not yet in the dictionary gets
			// a worker, so repeated online events start one worker; any other state removes the
			// entry and reports its last snapshot, even the placeholder.
			if (node != IciClientNode.Instance) {
				lock (m_cfg_loaded) {
					if (newState == NodeState.Online) {
						if (!m_cfg_loaded.ContainsKey(node))
						{
							m_cfg_loaded[node] = m_dummy_info;
							ThreadPool.QueueUserWorkItem(track_progress, node);
						}
					} else {
						info = GetState(node);
						m_cfg_loaded.Remove(node);
					}
				}
			}
			if (_OnProgress != null && info != null) {
				_OnProgress(node, info);
			}
		}
		#endregion
	}
}
