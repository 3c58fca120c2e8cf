/*
 * Wraps IPS nodes, ports and module infos in bindable view models that form a tree: a
 * NodeModelView holds module-info view models and builds PortViewModels for its ports, and each
 * PortViewModel builds NodeModelViews for the nodes behind it. Lookups by name walk this tree
 * depth first, matching nodes on FullAddressPath and ports on the host path plus port name, and
 * return the first match or null. The mock node, port and module-info classes build a fixed
 * in-memory tree that SampleData wraps in a MainViewModel, with the first node selected, so the
 * views have data without a live IPS.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.CommStatus.IciTopology.ModelView
{
	/// <summary>
	/// Add in class to make ItemViewModel more easy to use
	/// </summary>
	internal class MockModuleInfo : IModuleInfo
	{
		/// <summary>
		/// Stores the given values as they are; the properties only return them.
		/// </summary>
		public MockModuleInfo(InfoCategory infoCategory, string p, Version version)
		{
			this.infoCategory = infoCategory;
			name = p;
			_version = version;
		}

		private InfoCategory infoCategory;
		public InfoCategory Category
		{
			get { return infoCategory; }
		}

		private string name;
		public string Name
		{
			get { return name; }
		}

		Version _version = null;
		public Version Version
		{
			get { return _version; }
		}
	}

	/// <summary>
	/// Add in class to make ItemViewModel more easy to use
	/// </summary>
	class MockNode : INode
	{
		/// <summary>
		/// Port i gets i child nodes with no ports, so MockNode(name, 4) has ports 0 to 3 holding
		/// 0, 1, 2 and 3 child nodes, six in all.
		/// </summary>
		public MockNode(string name, int p)
		{
			this.name = name;
			for (int i = 0; i < p; i++)
			{
				_ports.Add(new MockPort("MockPort " + i, i, this));
			}

			//Add some modules the PowerPac ips used for testing
			if (p > 1)
			{
				_moduleInfos.Add(new MockModuleInfo(InfoCategory.Firmware, "mrtk", new Version(1, 0, 0, 0)));
				_moduleInfos.Add(new MockModuleInfo(InfoCategory.System, "bcpuBsp", new Version(1, 0, 0, 0)));
				_moduleInfos.Add(new MockModuleInfo(InfoCategory.Application, "McoB-02", new Version(1, 0, 0, 0)));
				_moduleInfos.Add(new MockModuleInfo(InfoCategory.Library, "IPS", new Version(1, 0, 0, 0)));
				_moduleInfos.Add(new MockModuleInfo(InfoCategory.Hardware, "MCOB_02_TOP.rbf", new Version(1, 0, 0, 0)));
			}
		}

		private string name;
		public string Address
		{
			get { return name; }
		}

		public event EventHandler StateChanged;

		private List<MockPort> _ports = new List<MockPort>();
		public IEnumerable<IPort> Ports
		{
			get { return _ports; }
		}

		public NodeState State
		{
			get { return NodeState.Online; }
		}

		private List<MockModuleInfo> _moduleInfos = new List<MockModuleInfo>();
		public IEnumerable<IModuleInfo> ModuleInfos
		{
			get
			{
				return _moduleInfos;
			}
		}

		public string FullAddressPath
		{
			// Every mock node returns this same fixed path, whatever its name.
			get { return "lan11:10.47.89.213/can1:mac5"; }
		}

		public bool ConfigLoadedCorrectly()
		{
			// Both configuration checks throw NotSupportedException, so mock nodes cannot go
			// through code that calls them, such as the form's MachineChanged.
			throw new NotSupportedException();
		}

		public bool ConfigLoadedCorrectlyCheckChildren()
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Add in class to make ItemViewModel more easy to use
	/// </summary>
	internal class MockPort : IPort
	{
		public MockPort(string p, int nodes, MockNode parent)
		{
			_parent = parent;
			name = p;

			for (int i = 0; i < nodes; i++)
			{
				// Each child node is named after this port and built with zero ports, which ends
				// the recursion one level down.
				_nodes.Add(new MockNode(p + " Node", 0));
			}
		}

		private string name;
		public string Name
		{
			get { return name; }
		}

		public string NetworkType
		{
			// A port named MockPort 2 reports NetworkType MockPort 2.
			get { return "NetworkType " + name; }
		}

		MockNode _parent;
		public INode HostNode
		{
			get { return _parent; }
		}

		private List<MockNode> _nodes = new List<MockNode>();
		public IEnumerable<INode> Nodes
		{
			get { return _nodes; }
		}
	}

	/// <summary>
	/// View Model representing a module info
	/// </summary>
	public class ModuleInfoViewModel : BindableBase
	{
		private IModuleInfo _moduleInfo;
		public ModuleInfoViewModel(IModuleInfo moduleInfo)
		{
			_moduleInfo = moduleInfo;
		}

		public string Category
		{
			get
			{
				return _moduleInfo.Category.ToString();
			}
		}

		public string Name
		{
			get
			{
				return _moduleInfo.Name;
			}
		}

		public string Version
		{
			get
			{
				// A missing version yields an empty string rather than null, so bindings show a
				// blank value.
				if (_moduleInfo.Version != null)
				{
					return "" + _moduleInfo.Version.ToString();
				}
				return "";
			}

		}
	}

	/// <summary>
	/// View Model representing a node
	/// </summary>
	public class NodeModelView : BindableBase
	{
		private INode _node;
		public NodeModelView(INode node)
		{
			_node = node;
			_moduleInfo = new List<ModuleInfoViewModel>();
			// Nodes start expanded; the module-info view models are built once here, from the
			// node's list at construction time.
			IsExpanded = true;

			foreach (var info in node.ModuleInfos)
			{
				_moduleInfo.Add(new ModuleInfoViewModel(info));
			}

		}

		public bool IsExpanded { get; set; }

		public bool IsSelected { get; set; }

		public Brush StateColor
		{
			get
			{
				// Maps Offline to yellow, Online to green, Deleted to red and any other state to
				// aqua, creating a new brush on each read.
				switch (_node.State)
				{
				case NodeState.Offline:
					return new SolidColorBrush(Colors.Yellow);
				case NodeState.Online:
					return new SolidColorBrush(Colors.Green);
				case NodeState.Deleted:
					return new SolidColorBrush(Colors.Red);
				default:
					return new SolidColorBrush(Colors.Aqua);
				}
			}
		}

		public string Address
		{
			get
			{
				return _node.Address;
			}
		}

		public string State
		{
			get
			{
				return "" + _node.State.ToString();
			}
		}

		public IEnumerable<PortViewModel> Ports
		{
			get
			{
				// Each read wraps the node's current ports in new PortViewModel objects, which in
				// turn build new child NodeModelViews, so the whole subtree is rebuilt per read.
				List<PortViewModel> ports = new List<PortViewModel>();
				foreach (var port in _node.Ports)
				{
					ports.Add(new PortViewModel(port, this));
				}
				return ports;
			}
		}

		private List<ModuleInfoViewModel> _moduleInfo;

		public IEnumerable<ModuleInfoViewModel> ModuleInfos
		{
			get { return _moduleInfo; }
		}

		internal NodeModelView GetNodeByName(string name)
		{
			// Checks this node first, then each port's nodes in order, so the first match in
			// depth-first order is returned, or null if nothing matches.
			if (name == _node.FullAddressPath)
			{
				return this;
			}
			foreach (var port in Ports)
			{
				var foundNode = port.GetNodeByName(name);
				if (foundNode != null)
				{
					return foundNode;
				}
			}
			return null;
		}

		/// <summary>
		/// A node never matches a port key itself; it only passes the search down to its ports.
		/// </summary>
		internal PortViewModel GetPortByName(string name)
		{
			foreach (var port in Ports)
			{
				var foundPort = port.GetPortByName(name);
				if (foundPort != null)
				{
					return foundPort;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// View Model representing a port
	/// </summary>
	public class PortViewModel : BindableBase
	{
		private NodeModelView _parent;
		private IPort _port;
		private List<NodeModelView> _nodes;
		public PortViewModel(IPort port, NodeModelView parent)
		{
			_port = port;
			_parent = parent;
			_nodes = new List<NodeModelView>();
			// Child node view models are built once here from the port's node list, unlike
			// NodeModelView.Ports, which rebuilds on each read.
			IsExpanded = true;

			foreach (var node in port.Nodes)
			{
				_nodes.Add(new NodeModelView(node));
			}
		}

		public bool IsExpanded { get; set; }

		public bool IsSelected { get; set; }

		public NodeModelView HostNode
		{
			get
			{
				return _parent;
			}
		}
		public string Name
		{
			get { return _port.Name; }
		}

		public string NetworkType
		{
			get { return _port.NetworkType; }
		}

		public IEnumerable<NodeModelView> Nodes
		{
			get { return _nodes; }
		}

		/// <summary>
		/// Searches only the nodes behind this port, not its host node.
		/// </summary>
		internal NodeModelView GetNodeByName(string name)
		{
			foreach (var node in _nodes)
			{
				var foundNode = node.GetNodeByName(name);
				if (foundNode != null)
				{
					return foundNode;
				}
			}
			return null;
		}

		internal PortViewModel GetPortByName(string name)
		{
			// The port key is the host node's FullAddressPath joined to the port name with "/".
			if (_port.HostNode.FullAddressPath + "/" + this.Name == name)
			{
				return this;
			}
			foreach (var node in _nodes)
			{
				var foundPort = node.GetPortByName(name);
				if (foundPort != null)
				{
					return foundPort;
				}
			}
			return null;
		}
	}

	public class SampleData : BindableBase
	{
		public SampleData()
		{
			// Builds a main node with four mock ports and selects its view model, the only entry
			// in Nodes.
			MainNode = new MainViewModel(new MockNode("MainNode", 4));
			MainNode.SelectedNode = MainNode.Nodes[0];
		}

		public MainViewModel MainNode { get; set; }
	}
}
