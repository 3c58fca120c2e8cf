using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.CommStatus.IciTopology.ModelView
{
	/// <summary>
	/// Binding source for the version panel, holding the tree of node view models that starts at
	/// one root node.
	/// </summary>
	public class MainViewModel : BindableBase
	{
		private NodeModelView _selectedNode;
		private INode _node;
		private List<NodeModelView> _nodeModelView = new List<NodeModelView>();
		
		public MainViewModel(INode node)
		{
			_node = node;
			_nodeModelView.Add(new NodeModelView(node));
		}

		public string Title 
		{
			get
			{
				return _node.FullAddressPath;
			}
		}

		public List<NodeModelView> Nodes
		{
			get
			{
				return _nodeModelView;
			}
		}

		public NodeModelView SelectedNode
		{
			get { return _selectedNode; }
			set { SetProperty(ref this._selectedNode, value, "SelectedNode"); }
		}

		/// <summary>
		/// Sets the selected node with help from the all defined name.
		/// </summary>
		/// <param name="name">the name or the node/port to search for</param>
		internal void SetSelectedNode(string name)
		{
			// Every root is searched and each assignment overwrites the last, so only the last
			// root's result is kept; with no match it ends up null and clears the selection.
			foreach (var node in _nodeModelView)
			{
				SelectedNode = node.GetNodeByName(name);
			}
		}

		/// <summary>
		/// Find a node with given name
		/// </summary>
		/// <param name="name">The name to search for</param>
		/// <returns>the found node or null if not found</returns>
		internal NodeModelView FindNode(string name)
		{
			// Nodes match on FullAddressPath; the first match in tree order wins.
			foreach (var node in _nodeModelView)
			{
				var foundNode = node.GetNodeByName(name);
				if (foundNode != null)
				{
					return foundNode;
				}
			}
			return null;
		}

		/// <summary>
		/// Find a port with given name
		/// </summary>
		/// <param name="name">The name to search for</param>
		/// <returns>the found port or null if not found</returns>
		internal PortViewModel FindPort(string name)
		{
			// Ports match on "host address path/port name"; the first match in tree order wins.
			foreach (var node in _nodeModelView)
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
}
