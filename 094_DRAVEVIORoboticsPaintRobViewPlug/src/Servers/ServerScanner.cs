using System.Collections.Generic;
using System.Net;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers
{
  /// <summary>
  /// Base calss for locating servers by scanning the network.
  /// </summary>
  public abstract class ServerScanner
  {
    /// <summary>
    /// The protected constructor means only derived scanners can be created.
    /// </summary>
    protected ServerScanner()
    {
    }

    /// <summary>
    /// Retrieve a list of Servers.
    /// </summary>
    /// <param name="node">The IP address of the Node on which to scan for servers</param>
    /// <returns>A list of ServerLocationData objects that describe the servers found on the given Node.</returns>
    public abstract List<ServerLocationData> Scan(IPAddress node);
  }
}
