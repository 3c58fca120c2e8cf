/*
 * Keeps live copies of bus and unit properties. Create seeds them once and controller
 * subscriptions then keep them up to date. Create walks the buses and units of the retained IO
 * configuration, stores each properties object it receives, and subscribes to that item's state
 * changes. Each handler replaces the cached entry under a lock and then raises the matching event.
 * Unit entries are keyed as "bus/unit".
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Retained {
	public sealed class RobRetainedIOState : IDisposable {
		List<uint> _subscriptions = new List<uint>();
		Dictionary<string, RobIOUnitProperties> _unitProps = new Dictionary<string, RobIOUnitProperties>();
		Dictionary<string, RobIOBusProperties> _busProps = new Dictionary<string, RobIOBusProperties>();
		
		public event Action IOSystemStateChanged;
		public event Action<string, RobIOBusProperties> IOBusStateChanged;
		public event Action<string, string, RobIOUnitProperties> IOUnitStateChanged;

		internal static async Task<RobRetainedIOState> Create(RobControllerConnection conn) {
			using (conn.BlockRestart()) {
				RobRetainedIOState state = new RobRetainedIOState();
				var ioCfg = await conn.GetRetained().IOConfiguration;
				// The system-state subscription is attempted only when CheckVersion(6, 4, 0)
				// passes, and a failure is ignored.
				if (conn.CheckVersion(6, 4, 0)) {
					try {
						uint subscr = await conn.IO.SubscribeOnIOSystemState(() => state.OnIOSystemStateChanged());
						state._subscriptions.Add(subscr);
					}
					catch {
						// Ignore it - this event is just a nice-to-have
					}
				}
				foreach (var bus in ioCfg.Buses) {
					try {
						var busProps = await conn.IO.TryGetIOBusProperties(bus.Name);
						// A null result means no properties are available, so that bus gets
						// neither a cache entry nor a subscription.
						if (busProps == null)
							continue;
						state._busProps[bus.Name] = busProps;
						// Each foreach iteration has its own bus variable, so each callback
						// updates the entry for the bus it was registered for.
						uint subscr = await conn.IO.SubscribeOnIOBusState(bus.Name, props => state.OnIOBusStateChanged(bus.Name, props));
						state._subscriptions.Add(subscr);
					}
					catch {
						// Ignore the commands not available if sysparam/grunit/eio are not present
					}
				}
				foreach (var unit in ioCfg.Units) {
					try {
						var unitProps = await conn.IO.TryGetIOUnitProperties(unit.Bus, unit.Name);
						if (unitProps == null)
							continue;
						// The key format must match the one used in GetIOUnitProperties and
						// OnIOUnitStateChanged.
						state._unitProps[unit.Bus + "/" + unit.Name] = unitProps;
						uint subscr = await conn.IO.SubscribeOnIOUnitState(unit.Bus, unit.Name, false, props => state.OnIOUnitStateChanged(unit.Bus, unit.Name, props));
						state._subscriptions.Add(subscr);
					}
					catch {
						// Ignore the commands not available if sysparam/io are not present
					}
				}
				return state;
			}
		}

		public RobIOBusProperties GetIOBusProperties(string bus) {
			// This lock pairs with OnIOBusStateChanged, which replaces entries from subscription
			// callbacks.
			lock (_busProps) {
				if (_busProps.TryGetValue(bus, out RobIOBusProperties props))
					return props;
			}
			return null;
		}

		public RobIOUnitProperties GetIOUnitProperties(string bus, string unit) {
			lock (_unitProps) {
				if (_unitProps.TryGetValue(bus + "/" + unit, out RobIOUnitProperties props))
					return props;
			}
			return null;
		}

		private void OnIOSystemStateChanged() {
			IOSystemStateChanged?.Invoke();
		}

		private void OnIOBusStateChanged(string bus, RobIOBusProperties props) {
			lock (_busProps) {
				_busProps[bus] = props;
			}
			// The event is raised after the lock is released, with the same properties object that
			// was just cached.
			IOBusStateChanged?.Invoke(bus, props);
		}

		private void OnIOUnitStateChanged(string bus, string unit, RobIOUnitProperties props) {
			lock (_unitProps) {
				_unitProps[bus + "/" + unit] = props;
			}
			IOUnitStateChanged?.Invoke(bus, unit, props);
		}

		/// <summary>
		/// Only the bus and unit handlers are detached here.
		/// </summary>
		public void Dispose() {
			this.IOBusStateChanged = null;
			this.IOUnitStateChanged = null;
		}
	}
}
