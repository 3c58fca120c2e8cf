using DRAVEVIO.Robotics.Paint.IO.FileSystem;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.Attributes;
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.Communication.FileServers
{
   /// <summary>
   ///  Scans a node for servers
   /// </summary>
   public class FTPServerScan : ServerScanner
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
      public override List<ServerLocationData> Scan(System.Net.IPAddress node)
      {
         // Always returns an empty list, whatever the node.
         m_lstServers.Clear();

         return m_lstServers;
      }
   }

   /// <summary>
   /// Server for RFS, connects to an FTP server
   /// </summary>
   [ServerInfo("FTP", "Example Vendor AS")]
   public class FTPServer : FileServerBase
   {
      private FileService m_fileService;
      private bool _disposed = false;

      /// <summary>
      /// Create an instance of FTPServer.
      /// </summary>
      /// <param name="protocol">Protocol string, "FTP"</param>
      /// <param name="name">Alias name, used when refering to this object in the xml configuration</param>
      /// <param name="node">Node connected to, host with an optional port</param>
      /// <param name="root">Root path</param>
      public FTPServer(string protocol, string name, string node, string root)
         : base("FTP", name, node, root)
      {
         string host;
         // Splits "host:port"; the host and, when given, the port are passed on.
         string[] lHostPort = node.Split(new char[] { ':' });
         host = lHostPort[0];
         if (lHostPort.Length >= 2)
         {
            // A non-numeric port throws FormatException.
            host += ":" + int.Parse(lHostPort[1]);
         }

         // Logs in with "anonymous" as both user name and password, rooted at the given path.
         m_fileService = new DRAVEVIO.Robotics.Paint.IO.FileSystem.FTP.FtpFileService(host, "anonymous", "anonymous", root);
      }

      /// <summary>
      /// Retrieves the FileService instance.
      /// </summary>
      public override FileService FileService
      {
         get
         {
            return m_fileService;
         }
      }

      /// <summary>
      /// Dispose of the object.
      /// </summary>
      /// <param name="disposing">Whether we're being called from Dispose() or Finalize()</param>
      public override void Dispose(bool disposing)
      {
         // Only sets the flag; the file service is not disposed here.
         if (!_disposed)
         {
            _disposed = true;
         }
      }
   }
}
