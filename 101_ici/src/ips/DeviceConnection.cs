/*
 * Binds a name and an index to a Signal and lets the connection be used as the Device that owns
 * that signal.
 */
using System;
using DRAVEVIO.Robotics.Paint.Logging;

namespace ici.ips {
	/// <summary>
	/// A named connection to the signal of a device.
	/// </summary>
	public class DeviceConnection {
        #region public readonly fields

		public readonly string Name;
		internal readonly int Index;

	
        #endregion

        #region readonly members

		internal DeviceConnection(string name, int index, Signal signal) {
			Name = name;
			Index = index;
			_signal = signal;
		}
	#endregion
	#region accessors
	private Signal _signal = null;
	public Signal Signal {
		get { return _signal; }
	}

	/// <summary>
	/// Gives null for a null connection or one without a signal, so callers can convert it without
	/// checking first.
	/// </summary>
	public static implicit operator Device(DeviceConnection child) {
		if (child == null || child.Signal == null)
			return null;
		return child.Signal.Owner;
	}

	public override string ToString() {
		return Name;
	}

	#endregion

        #region functions
        #endregion
        #region implemented events
        #endregion
	}
}
