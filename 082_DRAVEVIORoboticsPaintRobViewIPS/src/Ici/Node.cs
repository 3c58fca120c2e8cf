using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS.Ici
{
    /// <summary>
    /// An ICI node of the IPS network, seen through the plug-in INode interface.
    /// </summary>
    internal class Node : INode
    {
        private readonly ici.IciNode _node;

        public Node(ici.IciNode node)
        {
            _node = node;
        }

        public string Address
        {
            get { return _node.Address; }
        }

        public IEnumerable<IPort> Ports
        {
            get { return _node.AttachedPorts.Select(p => (IPort)new Port(p)).ToList(); }
        }

        /// <summary>
        /// A node still starting is shown as offline.
        /// </summary>
        public NodeState State
        {
            get { return _node.State == ici.NodeState.Startup ? NodeState.Offline : (NodeState)Enum.Parse(typeof(NodeState), _node.State.ToString()); }
        }

        public IEnumerable<IModuleInfo> ModuleInfos
        {
            get { return _node.ModuleInfoList.Select(m => (IModuleInfo)new ModuleInfo(m)).ToList(); }
        }

        public string FullAddressPath
        {
            get { return _node.FullAddressPath; }
        }

        public bool ConfigLoadedCorrectly()
        {
            return _node.IsConfigLoaded;
        }

        public bool ConfigLoadedCorrectlyCheckChildren()
        {
            return ConfigLoadedCorrectly() && Ports.All(p => p.Nodes.All(n => n.ConfigLoadedCorrectlyCheckChildren()));
        }

        public override string ToString()
        {
            return _node.ToString();
        }
    }

    /// <summary>
    /// A port of an ICI node and the nodes attached to it.
    /// </summary>
    internal class Port : IPort
    {
        private readonly ici.IciPort _port;

        public Port(ici.IciPort port)
        {
            _port = port;
        }

        public INode HostNode
        {
            get { return new Node(_port.HostNode); }
        }

        public string Name
        {
            get { return _port.PortName; }
        }

        public string NetworkType
        {
            get { return _port.NetworkType; }
        }

        public IEnumerable<INode> Nodes
        {
            get { return _port.AttachedNodes.Select(n => (INode)new Node(n)).ToList(); }
        }
    }

    /// <summary>
    /// A module (application, library, firmware ...) reported by an ICI node.
    /// </summary>
    internal class ModuleInfo : IModuleInfo
    {
        private readonly ici.ModuleInfo _info;

        public ModuleInfo(ici.ModuleInfo info)
        {
            _info = info;
        }

        public InfoCategory Category
        {
            get { return (InfoCategory)Enum.Parse(typeof(InfoCategory), _info.Category.ToString()); }
        }

        public string Name
        {
            get { return _info.Name; }
        }

        public Version Version
        {
            get { return _info.Version; }
        }
    }
}
