using DRAVEVIO.Robotics.Paint.DDEClientLib;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Helpers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System.Collections.Generic;
using System.Net;

namespace DRAVEVIO.Robotics.Paint.RobView.Communication.DataServers
{
   /// <summary>
   /// Scanner for the DDEServer, currently only scans for local servers
   /// </summary>
   public class DDEServerScan : ServerScanner
   {
      /// <summary>
      /// List of all found servers, cleared for each call to Scan
      /// </summary>
      List<ServerLocationData> m_lstServers = new List<ServerLocationData>();

      /// <summary>
      /// Performs a scan at the specific location
      /// </summary>
      /// <param name="node">The location to scan at</param>
      /// <returns>A list of all servers found</returns>
      public override List<ServerLocationData> Scan(IPAddress node)
      {
         // The same list instance is returned each time, so a later Scan empties what an earlier
         // caller holds.
         m_lstServers.Clear();

         // check if we are scanning on our own machine
         if (Net.IsLocalHost(node))
         {
            DDEClientLocation[] locations = DDEServer.EnumerateServers();
            foreach (DDEClientLocation location in locations)
            {
               ServerTypes Type = ServerTypes.DataServer;
               // The service name serves as both alias and data program id, and the server path as
               // the second location part.
               m_lstServers.Add(new ServerLocationData(Type, "DDE", location.ServiceName, node.ToString(), location.ServiceName, location.ServerPath, ""));
            }
         }

         return m_lstServers;
      }
   }
}
