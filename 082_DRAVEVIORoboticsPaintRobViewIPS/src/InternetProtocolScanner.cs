using System;
using System.Collections.Generic;
using System.Net;
using ici;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Cache;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.Logging;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
    /// <summary>
    ///   Class to hold data that should be stored in cache file.
    /// </summary>
    public class IPSCacheData : CacheData
    {
        private List<BrushDeviceInfo> m_BrushDeviceInfo = new List<BrushDeviceInfo>();

        /// <summary>
        /// Gets or sets the brush information.
        /// </summary>
        /// <value>
        /// The brush information.
        /// </value>
        public List<BrushDeviceInfo> BrushDeviceInfo
        {
            get { return m_BrushDeviceInfo; }
            set { m_BrushDeviceInfo = value; }
        }
    }
    /// <summary>
    ///   Scanner to scan nodes for IPS.
    /// </summary>
    public class IPSScanner : PluginAPI.IPS.IPSScanner
    {
        /// <summary>
        ///   Scan a node for IPS.
        /// </summary>
        /// <param name = "node">Ipaddress of the Node to scan.</param>
        /// <returns>A List of IPSDatas</returns>
        public override List<IPSData> Scan(IPAddress node)
        {
            List<IPSData> data = new List<IPSData>();
            try
            {
                string ip_address = node.ToString();
                int port = -1;
                Version version = null;
                // IsHostIPS fills port and version when it recognizes the host; if it fails,
                // version stays null and the node is looked up among the nodes answering Who
                // instead.
                if (!DRAVEVIO.Robotics.Paint.IPS.Base.IPS.IsHostIPS(node, ref port, ref version))
                {      // Might be IC
                    IciNode[] nodes = IciClientNode.Instance.Who();
                    Logger.Internal.LogDebugMessage("IPSScanner", "Who returned {0} ici nodes", nodes.Length);
                    foreach (IciNode ici_node in nodes)
                    {
                        Logger.Internal.LogDebugMessage("IPSScanner", "Found  ici node: {0}", ici_node.Address);
                        if (ici_node.Address == node.ToString())
                        {
                            // An IC node with no application record still counts as found, with an
                            // empty Version, so that it is reported rather than dropped.
                            version = ici_node.Application != null ? ici_node.Application.Version : new Version();
                        }
                    }
                }
                // A null version means neither check matched, so the node yields an empty list
                // instead of an entry.
                if (version != null)
                {
                    data.Add(new IPSData(ip_address, version, port));
                }
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
                Log.Msg(Log.Severity.Info, "IPS Scanner", "Failed to scan for IPS on node {0}", node.ToString());
            }
            return data;
        }
    }
}
