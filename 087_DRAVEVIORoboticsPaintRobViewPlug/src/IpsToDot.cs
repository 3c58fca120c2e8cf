using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Timers;
using System.Xml;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsExplorer
{
	/// <summary>
	/// Renders a device tree as a Graphviz picture plus a client-side image map, regenerated on a
	/// timer on a background thread; the map lets a point on the picture be resolved back to a
	/// device name.
	/// </summary>
	public class IpsToDot : IDisposable
	{
		#region DotProgress

		static string RED = "red";
		static string GREEN = "green";
		static string GRAY = "dimgray";
		static string BLUE = "blue";
		static string LIGHTBLUE = "lightblue";

		internal delegate void NewImageDelegate(Image image);

		internal delegate void DotProgressDelegate(string message, bool done = false);

		internal event NewImageDelegate OnNewImage;
		internal event DotProgressDelegate OnProgressUpdate;
		internal event DotProcessExitDelegate OnProcessExit;
		internal delegate void DotProcessExitDelegate(string message);
		private event EventHandler UpdateThreadCompleted;

		#endregion DotProgress

		/// <summary>
		/// graph generation tool which is used.
		/// </summary>
		public enum GraphGenTool
		{
			/// <summary>
			/// Hierarchical or layered drawings of directed graphs
			/// </summary>
			dot,

			/// <summary>
			/// Radial layout "Graphs" made with concentric circles.
			/// </summary>
			twopi,

			/// <summary>
			/// Spring model layouts
			/// </summary>
			neato,

			/// <summary>
			/// embedding black box graph structures into a circular layout,
			/// but gradually clusters nodes together
			/// </summary>
			circo,

			/// <summary>
			/// variant of neato which use it faster and without node overlap.
			/// </summary>
			fdp
		}

		private int _updateinterval = (7000);
		private Thread _updateThread;
		private System.Timers.Timer _updateTimer;
		private Hashtable _mappings = new Hashtable();
		private int _findNext;
		private ThreadStart _threadStart;
		private Process _dotProcess;

		private string _graphVizDir;
		private string _rootDevice = String.Empty;

		private int _imageWidth = 250;
		private int _imageHeight = 200;

		private GraphGenTool _graphGenTool;

		private IMachine _machine;
		private Image _treeImage;
		private XmlDocument _xmlDocument = new XmlDocument();
		private bool _nodeClustering;
		private Semaphore _createNewUpdateThreadSemaphore = new Semaphore(1, 1);

		private bool _active = true;
		private GraphPicType _graphPicType = GraphPicType.gif;
		private List<string> _excludeList = new List<string>();
		private bool _aborted = false;
		private static List<string> _clusters = new List<string>();

		public IpsToDot()
		{
			_graphVizDir = PluginAPI.RobView.API.GUI.PathToGraphVizDot;
			Init();
		}

		internal bool Active
		{
			get { return _active; }
			set { _active = value; if (_updateTimer != null) { _updateTimer.Start(); } }
		}

		internal List<string> ExcludeList
		{
			get { return _excludeList; }
			set { _excludeList = value; }
		}

		public bool NodeClustering { get => _nodeClustering; set => _nodeClustering = value; }

		public Image TreeImage => _treeImage;

		public IMachine Machine { set => _machine = value; }

		public GraphGenTool GraphGenToolAlgo
		{
			get { return _graphGenTool; }
			set { _graphGenTool = value; }
		}

		public GraphPicType GraphicType
		{
			get { return _graphPicType; }
			set { _graphPicType = value; }
		}

		public string RootDevice
		{
			set { _rootDevice = value; DrawImage(); }
		}

		public int UpdateInterval
		{
			get { return _updateinterval; }
			set { _updateinterval = value; if (_updateTimer != null) { _updateTimer.Interval = value; } }
		}

		/// <summary>
		/// GraphPicType
		/// </summary>
		public enum GraphPicType
		{
			png,
			jpg,
			gif
		}

		internal void Init()
		{
			_dotProcess = new Process();

			UpdateThreadCompleted += IpsToDot_UpdateThreadCompleted;
			_threadStart = new ThreadStart(DotUpdateOnUpdateThread);
			_updateTimer = new System.Timers.Timer();
			_updateTimer.Interval = _updateinterval;
			_updateTimer.Elapsed += _updateTimer_Elapsed;
		}

		private void IpsToDot_UpdateThreadCompleted(object sender, EventArgs e)
		{
			StartUpdateTimer();
		}

		private void _updateTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			RunUpdateThread();
		}

		private void RunUpdateThread()
		{
			StopUpdateTimer();
			// Only one update thread may run at a time; if the slot is not free within 100 ms the
			// timer is rearmed instead, so a busy render delays the next one rather than queueing
			// it.
			if (_createNewUpdateThreadSemaphore.WaitOne(100))
			{
				StartUpdateThread();
			}
			else
			{
				StartUpdateTimer();
			}
		}

		private void StartUpdateThread()
		{
			_updateThread = new Thread(_threadStart);
			_updateThread.Name = "DotUpdateThread";
			_updateThread.Start();
			_aborted = false;
		}

		public void DrawImage()
		{
			AbortUpdateThread();
			// Set after the abort so the replacement thread's completion does not report "Process
			// Done."; StartUpdateThread clears it again once the new thread is started.
			_aborted = true;
			RunUpdateThread();
		}

		private void AbortUpdateThread()
		{
			if (_updateThread != null)
			{
				_updateThread.Abort();
			}
		}

		private void DotUpdateOnUpdateThread()
		{
			if (_active)
			{
				try
				{
					RunDotProcess();
					if (!_aborted) FireExitMessage("Process Done.");
				}
				catch (ThreadAbortException ex)
				{
					Logger.Internal.LogMessage(Severity.Debug, "DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsExplorer", $"{_updateThread.Name}: {ex.Message}");
				}
				catch (Exception ex)
				{
					Logger.Internal.LogException(ex);
				}
				finally
				{
					// An aborted thread must not rearm the timer, because DrawImage has already
					// started its replacement; the semaphore is still released so that replacement
					// can proceed.
					if (_updateThread.ThreadState != System.Threading.ThreadState.Aborted &&
						_updateThread.ThreadState != System.Threading.ThreadState.AbortRequested)
					{
						if (UpdateThreadCompleted != null)
							UpdateThreadCompleted(this, EventArgs.Empty);
					}

					_createNewUpdateThreadSemaphore.Release();
				}
			}
			else
			{
				// When inactive the slot is released and the timer rearmed, so polling continues
				// and resumes drawing once Active is set again.
				_createNewUpdateThreadSemaphore.Release();
				StartUpdateTimer();
			}
		}

		private void StartUpdateTimer()
		{
			if (_updateTimer != null)
			{
				_updateTimer.Stop();
				_updateTimer.Start();
			}
		}

		private void StopUpdateTimer()
		{
			if (_updateTimer != null)
			{
				_updateTimer.Stop();
			}
		}

		private bool IPSisConnected()
		{
			return _machine?.IPS != null && _machine.IPS.Connected;
		}

		/// <summary>
		/// The same process object is started twice: once for the picture and once for the map.
		/// Both read the same DOT text, so the map coordinates match the picture.
		/// </summary>
		private void RunDotProcess()
		{
			if (IPSisConnected())
			{
				string dotStructure = make_dot(_machine.IPS, _rootDevice);

				FireDotProgress($"Generating image...", true);

				SetDotProcessFileName();

				SetImageExtension();

				StartDotProcess();

				string command = CreateCommand(dotStructure);

				GenerateImage(command);

				// This needs to be done to vacate the buffer but is not used for anything
				GetStandardErrorString();

				GenerateMapFile(command);

				// This needs to be done to vacate the buffer but is not used for anything
				GetStandardErrorString();

				GetMapping();

				if (OnNewImage != null && _treeImage != null)
					OnNewImage(_treeImage);
			}
		}

		private string CreateCommand(string dot_structure)
		{
			// The trailing 0x1A character follows the graph text; size is given in inches as
			// width,height. Every node's tooltip and URL are set to its own name, so the map's
			// href attribute carries the device name that click lookup returns.
			return
				$"digraph G {{size=\"{_imageWidth} ,{_imageHeight}\"ranksep=1.0;nodesep=.2;charset=Latin1;node[fontsize = 13, height = 1.4, width = 1.4, fixedsize = true, tooltip=\"\\N\", URL=\"\\N\"]{dot_structure}}}\x1A";
		}

		private void GetStandardErrorString()
		{
			if (_dotProcess.StartInfo.RedirectStandardError)
			{
				_dotProcess.StandardError.ReadToEnd();
			}
		}

		private void GenerateMapFile(string command)
		{
			// Mappings are cleared before the map is rendered, so a click during rendering finds
			// no device rather than a region from the previous layout.
			lock (_mappings)
			{
				_mappings.Clear();
			}

			try
			{
				// Only the arguments change; FileName and the stream redirection set by
				// StartDotProcess are reused for this second run.
				_dotProcess.StartInfo.Arguments = "-T cmapx";
				_dotProcess.Start();
				_dotProcess.StandardInput.Write(command);
				_xmlDocument.Load(_dotProcess.StandardOutput.BaseStream);
			}
			catch (ArgumentException ae)
			{
				Logger.Internal.LogException(ae);
			}
		}

		private void GenerateImage(string command)
		{
			try
			{
				_dotProcess.StandardInput.Write(command);
				// The previous image is disposed only after the replacement has been read
				// successfully.
				Image newImage = Image.FromStream(_dotProcess.StandardOutput.BaseStream);
				DisposeImage();
				_treeImage = newImage;
			}
			catch (ArgumentException ae)
			{
				Logger.Internal.LogException(ae);
			}
		}

		private void DisposeImage()
		{
			if (_treeImage != null)
			{
				_treeImage.Dispose();
			}
		}

		private void StartDotProcess()
		{
			_dotProcess.StartInfo.CreateNoWindow = true;
			_dotProcess.StartInfo.RedirectStandardOutput = true;
			_dotProcess.StartInfo.UseShellExecute = false;
			// RedirectStandardOutput is assigned twice; the second assignment has no effect.
			_dotProcess.StartInfo.RedirectStandardOutput = true;
			_dotProcess.StartInfo.RedirectStandardError = false;
			_dotProcess.StartInfo.RedirectStandardInput = true;
			_dotProcess.StartInfo.WorkingDirectory = _graphVizDir;
			_dotProcess.Start();
		}

		private void SetImageExtension()
		{
			switch (_graphPicType)
			{
				case GraphPicType.png:
					_dotProcess.StartInfo.Arguments = "-T png";
					break;

				case GraphPicType.jpg:
					_dotProcess.StartInfo.Arguments = "-T jpg";
					break;

				case GraphPicType.gif:
					_dotProcess.StartInfo.Arguments = "-T gif";
					break;

				default:
					_dotProcess.StartInfo.Arguments = "-T gif";
					break;
			}
		}

		private void SetDotProcessFileName()
		{
			switch (_graphGenTool)
			{
				case GraphGenTool.dot:
					// The tool path is built by plain concatenation, so the configured Graphviz
					// folder must end with a path separator.
					_dotProcess.StartInfo.FileName = _graphVizDir + @"bin\dot.exe";
					break;

				case GraphGenTool.twopi:
					_dotProcess.StartInfo.FileName = _graphVizDir + @"bin\twopi.exe";
					break;

				case GraphGenTool.neato:
					_dotProcess.StartInfo.FileName = _graphVizDir + @"bin\neato.exe";
					break;

				case GraphGenTool.circo:
					_dotProcess.StartInfo.FileName = _graphVizDir + @"bin\circo.exe";
					break;

				case GraphGenTool.fdp:
					_dotProcess.StartInfo.FileName = _graphVizDir + @"bin\fdp.exe";
					break;

				default:
					_dotProcess.StartInfo.FileName = _graphVizDir + @"bin\dot.exe";
					break;
			}
		}

		private void GetMapping()
		{
			string shape = null;
			string href = null;
			string title = null;
			string coords = null;

			try
			{
				lock (_mappings)
				{
					// Each child of the map element is one clickable area; its href is the device
					// name and becomes the key in the table.
					XmlNode mapnode = _xmlDocument.SelectSingleNode("/map");
					foreach (XmlNode node in mapnode.ChildNodes)
					{
						XmlAttribute attr = node.Attributes["shape"];
						if (attr != null)
						{
							shape = attr.Value;
						}
						attr = node.Attributes["href"];
						if (attr != null)
						{
							href = attr.Value;
						}
						attr = node.Attributes["title"];
						if (attr != null)
						{
							title = attr.Value;
						}
						attr = node.Attributes["coords"];
						if (attr != null)
						{
							coords = attr.Value;
						}
						// An attribute missing on one area keeps the value from the previous area,
						// since the locals are not reset per node. A duplicate href makes
						// Hashtable.Add throw, which the catch below logs; areas after it are then
						// not added.
						_mappings.Add(href, new Mapping(shape, href, title, coords));
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Internal.LogException(ex);
			}
		}

		/// <summary>
		/// The next search starts again at the first matching device.
		/// </summary>
		internal void ClearFindNext()
		{
			_findNext = 0;
		}

		/// <summary>
		/// The middle, in picture pixels, of the next device (by name) whose name contains the text;
		/// each call moves on to the following match, after the last back to the first. Point.Empty
		/// when no device matches.
		/// </summary>
		internal Point GetCoordinate(string searchString)
		{
			if (string.IsNullOrEmpty(searchString))
			{
				return Point.Empty;
			}
			lock (_mappings)
			{
				List<Mapping> found = new List<Mapping>();
				foreach (Mapping mapping in _mappings.Values)
				{
					if (mapping.Name != null && mapping.Name.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0)
					{
						found.Add(mapping);
					}
				}
				if (found.Count == 0)
				{
					return Point.Empty;
				}
				found.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
				return found[_findNext++ % found.Count].Center;
			}
		}

		public string PointToIpsDeviceName(Point imagePoint)
		{
			lock (_mappings)
			{
				foreach (Mapping mapping in _mappings.Values)
				{
					if (mapping.IsPointInRegion(imagePoint))
					{
						return mapping.Name;
					}
				}
			}
			// An empty string means no region contains the point.
			return "";
		}

		/// <summary>
		/// The Contains check stops recursion on circular references and prevents adding a shared
		/// child twice.
		/// </summary>
		private static void add_device(KeyList<IDevice> list, IDevice dev)
		{
			if (!list.Contains(dev))
			{
				list.Add(dev);
				foreach (IDeviceConnection conn in dev.Children)
				{
					IDevice cdev = conn.Device;
					add_device(list, cdev);
				}
			}
		}

		/// <summary>
		/// Adds devices outside the list that have a child inside it, one level upward only; the
		/// list is not extended transitively.
		/// </summary>
		private static void add_relations(KeyList<IDevice> list, IIPS ips)
		{
			List<IDevice> equipments = new List<IDevice>();

			// search all equipment devices with a reference to a device in the list
			foreach (IDevice dev in ips.Devices)
			{
				if (dev.Children != null && !list.Contains(dev))
				{
					foreach (IDeviceConnection conn in dev.Children)
					{
						if (list.Contains(conn.Device))
						{
							// A device with several children in the list is added to equipments
							// several times; the final Contains check removes the duplicates.
							equipments.Add(dev);
						}
					}
				}
			}

			// Add the equipment to the list
			foreach (IDevice equipment in equipments)
			{
				if (!list.Contains(equipment))
				{
					list.Add(equipment);
				}
			}
		}

		/*
		 * Create a dot string from a ips tree structure.
		 * The tree can be traversed in both directions and
		 * it may contain circular references. The initial list
		 * of nodes is found by searching downwards from the specified root device
		 * or all devices at top-level.
		 * From the list, the parent equipment nodes
		 * are added
		 *
		 * The list contains devices for the nodes to be drawn.
		 *
		 * Each device contains a list of references to other devices.
		 *
		 * The method make_dot initiates the list of nodes to be drawn by doing a
		 * downward search of the ips tree structure, starting at the root device.
		 * The resulting list of devices is then passed to the add_relations method
		 * which searches for devices with a connection to a device in the list.
		 */

		private string make_dot(IIPS ips, string root)
		{
			lock (_clusters)
			{
				_clusters.Clear();
			}

			FireDotProgress($"Analyzing {ips.IPAddress}...");

			//search the tree structure
			KeyList<IDevice> device_list = new KeyList<IDevice>();
			IDevice rootDevice = ips.FindDeviceByName(root);
			if (rootDevice == null)
			{
				// An unknown or empty root name falls back to drawing every device.
				device_list.AddRange(ips.Devices);
			}
			else
			{
				add_device(device_list, rootDevice);
				add_relations(device_list, ips);
			}

			string s = make_dot(device_list);

			//the root node is highlighted with a thick border line and a light blue fill
			if (rootDevice != null)
				s += "\"" + rootDevice.Name + "\"[style=\"setlinewidth(6),filled\"][fillcolor = " + LIGHTBLUE + "]";

			return s;
		}

		private bool ExcludeDevice(IDevice dev)
		{
			foreach (string excluded in ExcludeList)
			{
				// The match is case-insensitive and a substring match: an entry of "pump" excludes
				// "Pump1" and "Pump/Valve".
				var exclude = (excluded.ToLower().Trim());
				// The device name is excluded if the excluded string is in the device name
				if (dev.Name.ToLower().Contains(exclude))
				{
					return true;
				}
			}
			return false;
		}

		private string make_dot(KeyList<IDevice> list)
		{
			string s = string.Empty;

			foreach (IDevice dev in list)
			{
				FireDotProgress($"Analyzing {dev.Name}");
				//Check if the device should be excluded
				if (!ExcludeDevice(dev))
				{
					s += add_device(dev, NodeClustering);

					if (dev != null && dev.Children != null && dev.Children.Count > 0)
					{
						IDeviceConnection[] conns = new IDeviceConnection[dev.Children.Count];

						// This is to avoid Invalid Operation Exceptions while iterating the collection
						dev.Children.CopyTo(conns, 0);

						if (conns != null)
						{
							foreach (IDeviceConnection ic in conns)
							{
								FireDotProgress($"Analyzing {dev.Name}, ChildConnection: {ic.Name}");
								IDevice cd = ic.Device;
								// The child device is also checked for exclusion.
								if (!ExcludeDevice(cd))
								{
									// An edge is drawn only when the child is also in the drawn
									// list; the lookup compares ToString() of each element with
									// the child name.
									if (list[cd.Name] != null) // is cd inside our list
									{
										var name = ic.Name.ToLower();
										// Input-like connections get dir=back, so the arrow points
										// from the child to the parent.
										bool input = (name.Contains("input") || name == "target" || (ic.Signal != null && ((IIPSSignal)ic.Signal).Name == "Value"));
										s += add_link(dev, cd, ic.Name, input);
									}
								}
							}
						}
					}
				}
			}

			return s;
		}

		private static string label(IDevice dev, bool clusterNodes)
		{
			string name = dev.Name;
			int last_sep = name.LastIndexOf('/');
			// A separator at index 0 is ignored, so a name such as "/x" keeps its leading slash.
			// Example: "A/B/C" is shown as "C" when clustered, and as three lines otherwise.
			if (last_sep > 0)
			{
				if (clusterNodes)
				{
					name = name.Substring(last_sep + 1);
				}
				else
				{
					name = name.Replace('/', '\n');
				}
			}

			string lbl = $"label=\"{name}";

			IIPSSignal sig = (IIPSSignal)dev.FindSignalByName("Value");
			if (sig != null)
			{
				lbl += "\\n"; // new row

				string value_name = sig.Name.ToLower();
				if (value_name != "value" && value_name != "setpoint")
				{
					lbl += sig.Name + " : ";
				}
				lbl += $"{sig.Value:0.00} {sig.Unit}";
			}

			lbl += "\"";
			return lbl;
		}

		private static bool isAlarm(IDevice dev)
		{
			// A device counts as an alarm only when it has a connection named "Target".
			return dev.Children != null && dev.FindChildConnection("Target") != null;
		}

		private static bool getValue(ISignal sig)
		{
			if (sig != null)
			{
				object value = ((IIPSSignal)sig).Value;
				if (value is bool) return (bool)value;
			}

			return false;
		}

		private static string style(IDevice dev)
		{
			string st = "";

			if (isAlarm(dev))
			{
				st += "shape=diamond";

				st += ",style=filled, fillcolor=";
				bool enable = getValue(dev.FindSignalByName("Enable"));
				if (enable)
				{
					st += getValue(dev.FindSignalByName("Value")) ? RED : GREEN;
				}
				else
				{
					st += GRAY;
				}
			}
			else // Node
			{
				switch (dev.Problem)
				{
					case ProblemCode.InputError: // CommandError
					case ProblemCode.Unknown: // Unknow
						st += "shape=circle, color=" + GRAY;
						break;

					case ProblemCode.Disconnected: // ValueError
					case ProblemCode.Warning: // Deviation
					case ProblemCode.Fatal: // LimitError
						st += "shape=Mcircle, color=" + RED;
						break;

					default: // ok:
						st += "shape=circle, color=" + GREEN;
						break;
				}
			}

			return st;
		}

		private static string add_device(IDevice dev, bool clusterNodes)
		{
			string s = string.Empty;

			if (clusterNodes)
			{
				// Devices with the same AddressPath share a cluster number. Each emits its own
				// subgraph block, and Graphviz merges blocks that have the same name.
				int clusterID = GetClusterNumber(dev.AddressPath);
				s += "\nsubgraph cluster_" + clusterID.ToString() + "{";
			}

			s += "\"" + dev.Name + "\"";

			s += "[" + label(dev, clusterNodes) + "," + style(dev) + "]\n";

			if (clusterNodes)
			{
				s += "color=" + BLUE + " label = \"" + dev.AddressPath + "\" labeljust = \"l\" }";
			}

			return s;
		}

		private static int GetClusterNumber(string name)
		{
			int number;
			lock (_clusters)
			{
				if (_clusters.Contains(name))
				{
					number = _clusters.IndexOf(name);
				}
				else
				{
					_clusters.Add(name);
					number = _clusters.Count - 1;
				}
			}
			return number;
		}

		private static string add_link(IDevice parent, IDevice child, string link_name, bool input)
		{
			string s = string.Empty;

			s += "\"" + parent.Name + "\"" + "->" + "\"" + child.Name + "\"";
			s += "[label=\"" + link_name + "\"";
			bool connected = true;
			// value of the Connect attribute
			ISignal signal = parent.FindSignalByName("Connect");
			if (signal != null)
			{
				var value = ((IIPSSignal)signal).Value;
				// A null Connect value is treated as disconnected. A non-null value that is not a
				// bool makes this cast throw.
				connected = (value != null) ? (bool)value : false;
			}

			if (connected)
			{
				// try to check device number too
				signal = parent.FindSignalByName("DeviceNo");
				if (signal != null && ((IIPSSignal)signal).Value != null)
				{
					int number = (int)((IIPSSignal)signal).Value;
					// Example: parent "Pump" with DeviceNo 2 keeps a solid edge only to the child
					// "Pump2".
					if (child.Name != (parent.Name + number))
					{
						connected = false; // no number match
					}
				}
			}
			s += ",style=" + (connected ? "solid" : "dotted");
			s += ",dir=" + (input ? "back" : "forward");

			s += "]\n";
			return s;
		}

		private void FireDotProgress(string message, bool done = false)
		{
			if (OnProgressUpdate != null)
				OnProgressUpdate(message, done);
		}

		private void FireExitMessage(string message = "")
		{
			if (OnProcessExit != null)
				OnProcessExit(message);
		}

		public void Dispose()
		{
			if (_updateTimer != null)
			{
				_updateTimer.Stop();
				_updateTimer.Dispose();
			}
			if (_updateThread != null)
			{
				_updateThread.Abort();
			}
			if (_dotProcess != null)
			{
				_dotProcess.Dispose();
			}

			UpdateThreadCompleted = null;
		}
	}
}
