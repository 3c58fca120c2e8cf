using System;
using System.Collections;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.Logging;
using System.Text;
using System.Runtime.InteropServices;

namespace ici.ips {
	public struct CalibrationArgument {
		public float MinVal;
		public float MaxVal;
		public float Default;
		public byte Unit;
		public string Name;

		public override string ToString() {
			IpsUnit unit = (IpsUnit)(uint)Unit;
			object value = unit.Convert(Default);
			return string.Format("{0} : {1} [{2}]", Name, value.ToString(), unit.Text);
		}
	}

	/// <summary>
	/// A calibrator has a name - i.e RevolutionCounter.
	/// It also has several calibrations session which are the seperate calibrations for devices.
	/// </summary>
	public class Calibrator {
		#region static decl
		/// <summary>
		/// Entries decoded from the node's reply to command 262 with subcommand 0.
		/// </summary>
		private struct cal_info {
			public uint cal_id;
			public string cal_name;
		}
		private static Dictionary<IciNode, IList<cal_info>> _map = new Dictionary<IciNode, IList<cal_info>>();
		private static List<Calibrator> _calibrators = new List<Calibrator>();

		/// <summary>
		/// Returns each calibrator name found in scope once; names are matched without regard to
		/// case.
		/// </summary>
		public static Calibrator[] GetCalibrators(IciNode scope) {
			List<Calibrator> list = new List<Calibrator>();
			lock (_map) {
				update_map_recursive(scope);
				foreach (KeyValuePair<IciNode, IList<cal_info>> kvp in _map)
					if (kvp.Key.BelongsTo(scope)) {
						if (kvp.Value != null) {
							foreach (cal_info cal in kvp.Value)
								list_add(list, find_or_create(cal.cal_name));
						}
					}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Get all calibration sessions for this calibrator.
		/// </summary>
		/// <returns></returns>
		public Calibration[] GetCalibrations(IciNode scope) {
			List<Calibration> list = new List<Calibration>();
			get_calibrations_recursive(list, scope);
			return list.ToArray();
		}

		private Calibrator(string cal_name) {
			_cal_name = cal_name;
			_calibrators.Add(this);
		}

		/// <summary>
		/// Calibrators are shared per case-insensitive name across all nodes and are never removed
		/// from _calibrators.
		/// </summary>
		private static Calibrator find_or_create(string cal_name) {
			foreach (Calibrator cal in _calibrators)
				if (string.Compare(cal._cal_name, cal_name, true) == 0)
					return cal;
			return new Calibrator(cal_name);
		}

		/// <summary>
		/// Maps a node-specific calibrator id to the shared Calibrator; gives null if the node does
		/// not list the id.
		/// </summary>
		internal static Calibrator find_or_create(IciNode node, uint cal_id) {
			IList<cal_info> list = null;
			lock (_map) {
				update_map(node);
				_map.TryGetValue(node, out list);
			}
			if (list != null) {
				foreach (cal_info info in list)
					if (info.cal_id == cal_id) {
						return find_or_create(info.cal_name);
					}
			}
			return null;
		}

		/// <summary>
		/// Also removes entries for nodes below node, so they are queried again when they return.
		/// </summary>
		internal static void DropNode(IciNode node) {
			List<IciNode> removes = new List<IciNode>();
			lock (_map) {
				foreach (IciNode key in _map.Keys)
					if (key.BelongsTo(node))
						removes.Add(key);
				foreach (IciNode key in removes)
					_map.Remove(key);
			}
		}

		/// <summary>
		/// Add to list only if it does not exist.
		/// </summary>
		/// <param name="list"></param>
		/// <param name="cal"></param>
		private static void list_add(List<Calibrator> list, Calibrator cal) {
			if (!list.Contains(cal))
				list.Add(cal);
		}

		private static void update_map_recursive(IciNode scope) {
			update_map(scope);
			foreach (IciPort port in scope.AttachedPorts)
				foreach (IciNode node in port.AttachedNodes)
					update_map_recursive(node);
		}

		/// <summary>
		/// Ask node to obtain a list of all calibrations supported by this module.
		/// This will only be done once per node.
		/// If node is offline there will be silent exit.
		/// Called by implicit by find_or_create and get_cal_id.
		/// </summary>
		/// <param name="node"></param>
		private static void update_map(IciNode node) {
			// A failed command adds no entry, so the next call retries; a "cmd not found" reply
			// stores null and is never asked again.
			if (!_map.ContainsKey(node)) {
				IList<cal_info> list = null;
				// The response starts out holding the expected result type, and cmd.execute
				// replaces it with the decoded value.
				object response = typeof(cal_info[]);
				if (cmd_exec(node, 262, (byte)0, ref response)) {
					if (response != null)
						list = response as IList<cal_info>;
					_map.Add(node, list);
				}
			}
		}

		/// <summary>
		/// Find the cal id which is also the index of the calibrator.
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		private uint get_cal_id(IciNode node) {
			IList<cal_info> list = null;
			lock (_map) {
				update_map(node);
				_map.TryGetValue(node, out list);
			}
			if (list != null) {
				foreach (cal_info info in list)
					if (string.Compare(info.cal_name, _cal_name, true) == 0) {
						return info.cal_id;
					}
			}
			// Zero means the node has no calibrator of this name; get_calibrations then skips the
			// node.
			return 0;
		}

		private void get_calibrations_recursive(List<Calibration> list, IciNode scope) {
			get_calibrations(list, scope);
			foreach (IciPort port in scope.AttachedPorts)
				foreach (IciNode node in port.AttachedNodes)
					get_calibrations_recursive(list, node);
		}

		/// <summary>
		/// Return list of all calibrations for this calibrator for the given node.
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		private void get_calibrations(List<Calibration> list, IciNode node) {
			uint cal_id = get_cal_id(node);
			if (cal_id != 0) {
				object[] args = { (byte)1, cal_id };
				object response = typeof(string[]);
				if (cmd_exec(node, 262, args, ref response)) {
					foreach (string device_name in response as string[]) {
						list.Add(Calibration.find_or_create(node, cal_id, device_name));
					}
				}
			}
		}

		internal static bool cmd_exec(IciNode node, int command, object request, ref object response) {
			try {
				string err = cmd.execute(node, command, request, ref response);
				// A node without calibration support answers "cmd not found", which counts as
				// success with a null response.
				if (err == "cmd not found") {
					response = null;
					err = null;
				}
				return err == null;
			} catch { }
			return false;
		}

		#endregion
		#region members
		private string _cal_name = null;
		#endregion
		#region accessors

		public string Name {
			get { return _cal_name; }
		}
		public override string ToString() {
			return Name;
		}
		#endregion
	}


	/// <summary>
	/// The calibration session shows the status and progress of a calibration currently running on the device.
	/// It also allows the client to open an already existing calibration report for reading.
	/// </summary>
	public class Calibration {
		#region static decl
		/// <summary>
		/// Raised from the multicast callback for every update received.
		/// </summary>
		public static event ChangedEventHandler<Calibration> OnProgress = null;
		private static List<Calibration> _calibrations = new List<Calibration>();

		public static Calibration[] GetCalibrations(Device device) {
			List<Calibration> list = new List<Calibration>();
			if (device != null) {
				foreach (Calibration cal in _calibrations)
					if (cal.Device == device)
						list.Add(cal);
			}
			return list.ToArray();
		}

		/// <summary>
		/// Look for an existing (started) calibration session. If it does not exists create one in stopped/cancelled state.
		/// </summary>
		/// <param name="node"></param>
		/// <param name="cal_id">Index of the calibrator in the modules calibrator list. Can be discovered by Calibrator.find_or_create</param>
		/// <param name="device_name">All calibration is for a specific device e.g "IRC5/1" </param>
		/// <returns></returns>
		internal static Calibration find_or_create(IciNode node, uint cal_id, string device_name) {
			// Sessions are keyed by node, calibrator id and device name, the device name without
			// regard to case.
			foreach (Calibration cal in _calibrations) {
				if (cal._node == node && cal._cal_id == cal_id && string.Compare(cal._device_name, device_name, true) == 0)
					return cal;
			}
			return new Calibration(node, cal_id, device_name);
		}

		/// <summary>
		/// Called by Devices when it leaves the network. 
		/// If the device is an onenet node it will remove all related calibrations.
		/// </summary>
		/// <param name="node"></param>
		internal static void DropNode(IciNode node) {
			List<Calibration> removes = new List<Calibration>();
			// Matches sessions on node and on any node below it.
			foreach (Calibration calib in _calibrations) {
				if (calib._node.BelongsTo(node)) {
					removes.Add(calib);
				}
			}
			foreach (Calibration calib in removes) {
				_calibrations.Remove(calib);
			}
			Calibrator.DropNode(node);
		}

		private  static void mcast_init() {
			if (!_initialized) {
				// The multicast subscription is made once, when the first session is created.
				cmd.misc_mcast_subscribe(2, typeof(mcast_data), mcast_callback);
				_initialized = true;
			}
		}

		[StructLayout(LayoutKind.Sequential, Pack=1, CharSet=CharSet.Ansi)]
		private struct mcast_data {
			public uint cal_id;								/* Index of calibrator	*/
			public string device_name;				/* Name of device */
			public byte status;							/* CalibrationState */
			public float percent_done;
			public string report_text;
		}
		private static bool _initialized = false;

		/// <summary>
		/// Updates for devices not seen before create a new session.
		/// </summary>
		private static void mcast_callback(IciNode server, object mcast) {
			mcast_data cal = (mcast_data)mcast;
			Calibration c = find_or_create(server, cal.cal_id, cal.device_name);
			CalibrationState s = (CalibrationState)cal.status;
			// A new report buffer starts only when a session enters Executing; later text is
			// appended to it.
			if (s == CalibrationState.Executing && c._state != CalibrationState.Executing)
				c._report = new StringBuilder();
			c._state = s;
			c._progress = cal.percent_done;
			if (c._report != null)
				c._report.Append(cal.report_text);
			if (OnProgress != null)
				OnProgress(c);
		}

		#endregion
		#region members
		private IciNode _node = null;
		private uint _cal_id = 0;
		private string _device_name = null;
		private CalibrationState _state = CalibrationState.Unknown;
		private float _progress = 0.0f;
		private StringBuilder _report = null;
		#endregion
		#region constructor

		private Calibration(IciNode node, uint cal_id, string device_name) {
			mcast_init();
			_node = node;
			_cal_id = cal_id;
			_device_name = device_name;
			_state = CalibrationState.Unknown;
			_progress = 0.0f;
			_calibrations.Add(this);
		}

		#endregion
		#region accessors


		public Device Device {
			get {
				return IciClientNode.Instance.FindDevice(_node, _device_name);
			}
		}

		public string HostDeviceName {
			get {
				Device dev = Device;
				if (dev == null)
					return null;
				return dev.ipsHostName;
			}
		}

		public Calibrator Calibrator {
			get {
				return Calibrator.find_or_create(_node, _cal_id);
			}
		}

		public CalibrationState State {
			get { return _state; }
		}

		public float PercentDone {
			get { return _progress; }
		}

		/// <summary>
		/// Read the report.
		/// If state is CalibrationState.Executing - the report is read from current memory buffer.
		/// else the text is read from previous calibration session. If you want to read earlier calibration report (from file) there has to be an active 
		/// session and the report need to be read from that session. Then you can set the report text.
		/// For a started session you can always set the report. After a new session is started the report from the new session get read.
		/// </summary>
		public string Report {
			get {
				if (_report == null)
					_report = get_old_report();
				return _report == null ? string.Empty : _report.ToString();
			} set {
				// Setting any value while not Executing clears the cached report, so the next read
				// fetches the stored one again.
				if (State != CalibrationState.Executing)
					_report = null;
			}
		}

		private StringBuilder get_old_report() {
			object[] args = { (byte)5, _cal_id, _device_name };
			object response = typeof(string);
			if (Calibrator.cmd_exec(_node, 262, args, ref response)) {
				if (response != null)
					return new StringBuilder(response as string);
			}
			return null;
		}
		/// <summary>
		/// If module has no arguments the result is null.
		/// </summary>
		/// <returns></returns>
		public CalibrationArgument[] GetArguments() {
			CalibrationArgument[] arguments = null;
			object[] args = { (byte)2, _cal_id, _device_name };
			object response = typeof(CalibrationArgument[]);
			if (Calibrator.cmd_exec(_node, 262, args, ref response)) {
				arguments = response as CalibrationArgument[];
			}
			return arguments;
		}
		/// <summary>
		/// Start calibration given the arguments that should be
		/// null or same size as returned by GetArguments.
		/// </summary>
		/// <param name="arguments"></param>
		/// <returns></returns>
		public bool Start(float[] arguments) {
			// The float arguments follow the subcommand, calibrator id and device name; for
			// example, two arguments give a five-element request.
			object[] args = { (byte)3, _cal_id, _device_name };
			if (arguments != null) {
				List<object> list = new List<object>(args);
				foreach (float arg in arguments)
					list.Add(arg);
				args = list.ToArray();
			}
			string err = cmd.execute(_node, 262, args);
			return err == null;
		}

		/// <summary>
		/// Cancel session if cancelable.
		/// </summary>
		/// <returns></returns>
		public bool Cancel() {
			// The cancel request carries no calibrator id, only the device name.
			object[] args = { (byte)4, _device_name };
			string err = cmd.execute(_node, 262, args);
			return err == null;
		}
		#endregion

		#region functions
		#endregion
		#region implemented events
		#endregion
		#region implemented abstract members
		#endregion

	}
}
