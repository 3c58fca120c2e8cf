/*
 * Describes one network port on a host node as immutable values. AttachedNodes is not stored; each
 * read asks the client node singleton for the nodes attached to this port.
 */
namespace ici
{
  // Frontier class
  public sealed class IciPort
  {
    public IciNode[] AttachedNodes { get { return IciClientNode.Instance.FindAttachedNodes(this); } }
    public readonly IciNode HostNode;
    public readonly string NetworkType;
    public readonly string PortName;
    public readonly string HostAddress;

    internal IciPort(IciNode host, string network_name, string host_portname, string host_address)
    {
      HostNode = host;
      NetworkType = network_name;
      PortName = host_portname;
      HostAddress = host_address;
    }
  }
}
