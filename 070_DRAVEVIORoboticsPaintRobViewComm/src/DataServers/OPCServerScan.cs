/*
 * Runs a synchronous OPC server search on one node and converts each found location into
 * `ServerLocationData`, tagged as `Ircv5Opc` with protocol "OPC" and the data and alarm prog IDs.
 * The result list is an instance field that is cleared on each `Scan`, so a previously returned
 * list changes when the scanner is used again.
 */
using System.Collections.Generic;
using System.Net;
using DRAVEVIO.Robotics.Paint.OPC.Client;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using ServerLocationData = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.ServerLocationData;

namespace DRAVEVIO.Robotics.Paint.RobView.Communication.DataServers
{
    public class OPCServerScan : ServerScanner
    {
        List<ServerLocationData> m_lstServers = new List<ServerLocationData>();

        public OPCServerScan()
        {
        }

        public override List<ServerLocationData> Scan(IPAddress node)
        {
            m_lstServers.Clear();
            // The node is passed to the detector as its text form, so a null node throws here.
            ServerDetector locations = ServerDetector.DoSyncronSearch(node.ToString());
            foreach (ServerLocation location in locations)
            {
                m_lstServers.Add(new ServerLocationData(ServerTypes.Ircv5Opc,
                                                        "OPC",
                                                        location.ServerName,
                                                        location.HostMachine,
                                                        location.DataLocation.ServerProgId,
                                                        location.AlarmLocation.ServerProgId,
                                                        ""));
            }
            // The same list instance is returned from every call.
            return m_lstServers;
        }
    }
}
