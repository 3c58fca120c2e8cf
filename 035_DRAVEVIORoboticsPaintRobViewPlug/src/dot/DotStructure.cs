/*
 * Turns a machine's IPS node tree into the body of a Graphviz digraph, which DotProcess wraps and
 * passes to the layout tool. MakeDot starts at the IPS root node, and AddNode and AddPort call
 * each other recursively, depth-first. Each node writes its own statement. Then, for each port
 * that has nodes, it writes an edge to the port, the port's statement, and an edge and subtree for
 * every attached node. Nodes are drawn as boxes colored by state, and ports as egg shapes labeled
 * with their name.
 */
using System.Linq;
using System.Text;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.CommStatus.IciTopology.dot
{
    public class DotStructure
    {
        public DotStructure(IMachine machine)
        {
            _machine = machine;
        }

        #region Variables

        private static string RED = "red";
        private static string YELLOW = "yellow";
        private static string GREEN = "green";
        private static string GRAY = "dimgray";

        #endregion

        #region Methods

        /// <summary>
        /// MakeDot dereferences both the machine and its IPS, so callers check this first, as
        /// DotProcess does.
        /// </summary>
        internal bool CanRun()
        {
            {
                return _machine != null && _machine.IPS != null;
            }
        }

        internal string MakeDot()
        {
            {
                StringBuilder sb = new StringBuilder();
                INode mainNode = _machine.IPS.Node;
                AddNode(mainNode, sb);
                return sb.ToString();
            }
        }

        /// <summary>
        /// For a root with path A and a port P1 holding node B, the output is: A's box, the edge A
        /// to A/P1 labeled P1, the egg A/P1, the edge A/P1 to B, and then B's box and B's own
        /// ports. Ports with null or empty node lists produce nothing.
        /// </summary>
        private static void AddNode(INode mainNode, StringBuilder sb)
        {
            sb.AppendLine(CreateNode(mainNode));

            foreach (IPort port in mainNode.Ports)
            {
                if (port.Nodes != null && port.Nodes.Count() > 0)
                {
                    // Nodes are keyed by FullAddressPath while ports are keyed by
                    // "HostNode.FullAddressPath/Name", so the two kinds of record cannot share an id.
                    sb.Append("\"" + mainNode.FullAddressPath + "\"->");
                    sb.AppendLine(CreatePortLink(port));
                    AddPort(port, sb);
                }
            }
        }

        private static void AddPort(IPort port, StringBuilder sb)
        {
            sb.AppendLine(CreatePort(port));
            foreach (INode node in port.Nodes)
            {
                sb.Append("\"" + port.HostNode.FullAddressPath + "/" + port.Name + "\"->");
                sb.AppendLine(CreateNodeLink(node));
                AddNode(node, sb);
            }
        }

        private static string CreateLabel(INode node)
        {
            {
                return "label=\"" + node.Address + " \"";
            }
        }

        private static string CreateLabel(IPort port)
        {
            {
                return "label=\"" + port.Name + "\"";
            }
        }

        private static string CreateStyle(INode node)
        {
            {
                // Any state not listed here is drawn green.
                switch (node.State)
                {
                    case NodeState.Unavailable:
                        return "shape=box, color=" + GRAY;

                    case NodeState.ErrorInConfig:
                        return "shape=box, color=" + RED;

                    case NodeState.Deleted:
                        return "shape=box, color=" + RED;

                    case NodeState.Replaced:
                    case NodeState.Duplicated:
                        return "shape=box, color=" + YELLOW;

                    default:
                        return "shape=box, color=" + GREEN;
                }
            }
        }

        private static string CreateStyle(IPort port)
        {
            {
                return "shape=egg";
            }
        }

        private static string CreateNode(INode node)
        {
            // The node id is FullAddressPath. CreateNodeLink reuses it as an edge head, so both
            // must produce the same quoted string.
            return "\"" + node.FullAddressPath + "\"[" + CreateLabel(node) + ","
                + CreateStyle(node) + "]";
        }

        private static string CreateNodeLink(INode node)
        {
            return "\"" + node.FullAddressPath + "\"" + "[dir=forward]";
        }

        private static string CreatePort(IPort port)
        {
            return "\"" + port.HostNode.FullAddressPath + "/" + port.Name + "\"[" + CreateLabel(port)
                + "," + CreateStyle(port) + "]";
        }

        private static string CreatePortLink(IPort port)
        {
            // Edge head and label for the edge from a node to its port; the caller has already
            // written the tail and the arrow.
            return "\"" + port.HostNode.FullAddressPath + "/" + port.Name + "\"" + "[label=\""
                + port.Name + "\",dir=forward]";
        }
        #endregion

        #region Private Fields

        private IMachine _machine;

        #endregion Private Fields
    }
}
