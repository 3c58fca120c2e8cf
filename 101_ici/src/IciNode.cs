/*
 * Represents one node in a tree of networked nodes, identified by a NodePath, and caches what is
 * learned about it: its ports, its parent's client list and its module info. A node's address and
 * host port are filled in lazily: GetAddress and GetHostPort ask the parent node to run
 * UpdateLocation, which calls SetLocation on every child the parent reports. SetState drives
 * changes of state. Going Online clears and rebuilds the caches and the child nodes, going Deleted
 * or Unavailable cascades down to the children, and every change is reported through
 * IciClientNode.FireStateChange. The mutable caches are guarded by the static
 * IciClientNode._lock1.
 */
namespace ici
{
  using System;
  using System.Collections.Generic;
  using System.Net;
  using System.Text;

  /// <summary>
  /// Nodes compare by AddressPath, so sorting a list of nodes, as GetClientPorts does, orders them
  /// by their slash-separated address path.
  /// </summary>
  public class IciNode : IComparable<IciNode>
  {
    private string _address;
    private IciPort _hostport;
    private string _accesspath;
    /// <summary>
    /// True once a port list has been fetched while the node's configuration was loaded; while it
    /// is false, GetClientPorts queries the ports again.
    /// </summary>
    private bool _initialPortList;
    public bool InitDevListCreated
    {
      get
      {
        return this._initDevListCreated;
      }
      internal set
      {
        this._initDevListCreated = value;
      }
    }
    private bool _initDevListCreated = false;

    private NodePath _path;
    /// <summary>
    /// A new node counts as Deleted until SetState gives it another state.
    /// </summary>
    private NodeState _state = NodeState.Deleted;
    private List<IciPort> _ports = new List<IciPort>();
    private node_util.client_entry[] _clientList;
    private List<ModuleInfo> _mod_info = new List<ModuleInfo>();

    private object _portsLock = new object();
    private object _clientListLock = new object();
    private object _stateLock = new object();

    /// <summary>
    /// Native calls receive a node through this conversion, which yields the byte form of its
    /// NodePath.
    /// </summary>
    public static implicit operator byte[] (IciNode node)
    {
      return (byte[])node.Path;
    }
    internal IciNode( IciPort host_port, String address )
    {
      _hostport = host_port;
      _address = address;
      _path = NodePath.Undef;
    }
    /// <summary>
    /// Address and host port stay null here and are resolved later, on demand, through the parent
    /// node.
    /// </summary>
    internal IciNode( NodePath path )
    {
      _path = path;
    }

    internal NodePath Path
    {
      get { return _path; }
      set { _path = value; }
    }

    public IList<IciPort> Ports
    {
      get 
      {
        // A copy is returned under the shared lock, so callers can iterate it while
        // FindOrCreatePort appends to the list or ResetCache replaces it.
        lock (IciClientNode._lock1)
        {
          return _ports.ToArray();
        }
      }
    }
    public NodeState State
    {
      get { return _state; }
    }

    public IciPort HostPort
    {
      get { return GetHostPort(); }
    }
    public IList<IciPort> AttachedPorts
    {
      // The port list is refreshed first, but only if no initial list has been recorded yet.
      get { GetClientPorts(null); return Ports; }
    }

    public String Address
    {
      get 
      {
        // An address that maps to a node id is shown as "Node<id>", for example "Node5"; otherwise
        // the raw address is returned, and it may be null.
        byte? id = NodeId;
        if (id.HasValue)
          return "Node"+id.Value;
        return GetAddress(); 
      }
    }
    public String FullAddress
    {
      get
      {
        // The host port name is prefixed only for nodes other than the client node that have a
        // host port and no node id, giving "<port>:<address>".
        if (this != IciClientNode.Instance && HostPort != null && !NodeId.HasValue)
          return HostPort.PortName + ":" + Address;
        return Address;
      }
    }
    public String AddressPath
    {
      // For other nodes the path stops below the client node, so the client node is left out; the
      // client node itself gets its full path.
      get { return this.path_from( this == IciClientNode.Instance ? null : IciClientNode.Instance ); }
    }
    public String FullAddressPath
    {
      get { return this.path_from( null ); }
    }
    public String AccessPath
    {
      get { return GetAccessPath(); }
    }

    public byte? NodeId
    {
      get { return NodeIdFromAddress( GetAddress() ); }
    }

    public IciNode ParentNode
    {
      get 
      {
        // The parent is the node that owns the host port. Reading HostPort may itself trigger a
        // query of the parent's client list.
        if (this == IciClientNode.Instance || HostPort == null)
          return null;
        return HostPort.HostNode;
      }
    }
    public ModuleInfo Application
    {
      get
      {
        foreach (ModuleInfo info in ModuleInfoList)
          if (info.Category == ModuleInfo.InfoCategory.Application)
            return info;
        return null;
      }
    }
    public ModuleInfo[] Libraries
    {
      get
      {
        List<ModuleInfo> libs = new List<ModuleInfo>();
        AddLibs( ModuleInfoList, libs );
        return libs.ToArray();
      }
    }
    /// <summary>
    /// Depth-first: the sub-modules of a module are added before the module itself.
    /// </summary>
    private void AddLibs( ModuleInfo[] infos, List<ModuleInfo> libs )
    {
      foreach (ModuleInfo info in infos)
      {
        AddLibs( info.SubModules, libs );
        if (info.Category == ModuleInfo.InfoCategory.Library)
          libs.Add( info );
      }
    }
    public ModuleInfo[] ModuleInfoList
    {
      get 
      {
        return this.get_modinfo();
      }
    }

    public byte RootId
    {
      get { return this._path.RootId; }
    }

    public bool IsConfigLoaded
    {
      get
      {
        // When BootWatch has no state for this node, the configuration counts as not loaded.
        ips.config_info info = ips.BootWatch.GetState( this );
        return info != null && info.load_complete;
      }
    }
    private bool HasInitialPortList
    {
      get
      {
        lock (IciClientNode._lock1)
        {
          return _initialPortList;
        }
      }
      set
      {
        lock (IciClientNode._lock1)
        {
          _initialPortList = value;
        }
      }
    }
    /// <summary>
    /// With node_list null, the ports are refreshed only until an initial list is recorded, and
    /// null is returned. With a list, the ports are always queried, and the server nodes found
    /// behind them are collected, sorted and returned. On any exception the flag is cleared, so the
    /// next call retries, and the exception is rethrown.
    /// </summary>
    private IciNode[] GetClientPorts( List<IciNode> node_list )
    {
      try
      {
        bool gather = (node_list != null);
        if (!this.HasInitialPortList || gather)
        {
          if (this.IsConfigLoaded)
          {
            // Set before the query runs; if the query throws, the catch block clears the flag
            // again.
            this.HasInitialPortList = true;
          }
          foreach (node_util.port_entry port in node_util.PortList( this, gather ))
          {
            // Port entries without a host address are skipped.
            if (port.host_address != null)
            {
              IciPort p = FindOrCreatePort( port.network_name, port.host_portname, port.host_address );
              if (port.server_address != null)
              {
                IciNode server = IciClientNode.Instance.FindOrCreateNode( p, port.server_address );
                node_list.Add( server );
              }
            }
          }
        }
        if (node_list != null)
          node_list.Sort();

        return (gather ? node_list.ToArray() : null);
      }
      catch (Exception)
      {
        this.HasInitialPortList = false;
        throw;
      }
    }

    private ModuleInfo[] get_modinfo( )
    {
      lock (IciClientNode._lock1)
      {
        // Only a non-empty result is cached; an empty module list is fetched again on every call
        // until ResetCache or a result arrives.
        if (this._mod_info.Count == 0)
          this._mod_info = ModuleInfo.GetFrom( this );
        return this._mod_info.ToArray();
      }
    }

    /// <summary>
    /// Recurses up through the parents until it reaches root or a node with no parent. Example: a
    /// node C whose parent is B, whose parent is the client node, yields "B/C" for root = client
    /// node, each part in FullAddress form. For this == root the result is empty.
    /// </summary>
    private String path_from( IciNode root )
    {
      String path = string.Empty;

      if (this != root)
      {
        IciNode pnode = this.ParentNode;
        if (pnode != null && pnode != root)
          path = pnode.path_from( root ) + "/";
        path += this.FullAddress;
      }

      return path;
    }
    private IciPort FindOrCreatePort( String network_name, String host_portname, String host_address )
    {
      lock (IciClientNode._lock1)
      {
        // Ports are identified by name only; an existing port keeps its original network name and
        // host address.
        foreach (IciPort port in this._ports)
          if (port.PortName == host_portname)
            return port;

        IciPort newport = new IciPort( this, network_name, host_portname, host_address );
        this._ports.Add( newport );

        return newport;
      }
    }
    /// <summary>
    /// Forces the ports, the client list and the module info to be fetched again on their next use.
    /// </summary>
    private void ResetCache()
    {
      lock (IciClientNode._lock1)
      {
        this._ports = new List<IciPort>();
        this._initialPortList = false;
        this._clientList = null;
        this._mod_info.Clear();
      }
    }
    /// <summary>
    /// Collects the children that are Online before the refresh, rebuilds the child list through
    /// UpdateChildNodes, then sets to Deleted any of the collected children that are still Online
    /// afterwards.
    /// </summary>
    private void RebuildCache()
    {
      List<IciNode> deleted_nodes = new List<IciNode>();
      foreach (IciNode n in IciClientNode.Instance.Nodes)
      {
        if (n.State == NodeState.Online && n.Path.Parent == this._path)
        {
          deleted_nodes.Add( n );
        }
      }
      this.UpdateChildNodes();
      foreach (IciNode n in deleted_nodes)
      {
        if (n.State == NodeState.Online)
          n.SetState( NodeState.Deleted );
      }
    }
    /// <summary>
    /// Matches direct children only; deeper descendants are reached because each child's SetState
    /// cascades in turn.
    /// </summary>
    private void SetChildrenState( NodeState new_state )
    {
      foreach (IciNode node in IciClientNode.Instance.Nodes)
        if (node.Path.Parent == this._path)
          node.SetState( new_state );
    }
    private void FireStateChange( NodeState newState, NodeState oldState )
    {
      IciClientNode.Instance.FireStateChange( this, newState, oldState );
    }
    private IciPort GetHostPort( )
    {
      // Asking the parent to refresh its client list ends in SetLocation on this node; the result
      // can still be null if the parent does not list it.
      if (this != IciClientNode.Instance && this._hostport == null)
        IciClientNode.Instance.FindOrCreateNode( this._path.Parent ).UpdateLocation();
      return this._hostport;
    }
    public string GetAddress( )
    {
      if (this._address == null)
      {
        // The client node has no parent; its address is the name of its application module, if it
        // has one.
        if (this != IciClientNode.Instance)
          IciClientNode.Instance.FindOrCreateNode( this._path.Parent ).UpdateLocation();
        else if (this.Application != null)
          this._address = this.Application.Name;
      }

      return this._address;
    }
    private string GetAccessPath( )
    {
      if (this._accesspath == null)
      {
        StringBuilder network_adapter = new StringBuilder( 16 );
        StringBuilder network_address = new StringBuilder( 32 );
        int adapter_sz = network_adapter.Capacity, address_sz = network_address.Capacity;
        // The sizes are passed in as the buffer capacities (16 and 32). The result is cached only
        // on success, so after a failed call the next access tries again.
        if (native.ici_client_access_path( (byte[])this, network_adapter, ref adapter_sz, network_address, ref address_sz ))
        {
          byte? id = NodeIdFromAddress( network_address.ToString() );
          if (id.HasValue)
            this._accesspath = string.Format("Node{0}", id);
          else
            this._accesspath = string.Format("{0}:{1}", network_adapter, network_address);
        }
      }

      return this._accesspath;
    }

    internal static byte? NodeIdFromAddress(String address )
    {
      if (address != null)
      {
        if (address.StartsWith("192") || address.StartsWith("127"))
        {
          try
          {
            byte[] address_bytes = IPAddress.Parse( address ).GetAddressBytes();
            if (address_bytes.Length == 4 && (address_bytes[0] == 192 || address_bytes[0] == 127))
            {
              if (address_bytes[1] == 168)
              {
                if (address_bytes[2] == 126)
                {
                  if (address_bytes[3] > 101 && address_bytes[3] < 164 )
                    return (byte)(address_bytes[3] - 100);

                  if (address_bytes[3] == 200)
                    return (byte)(1);
                }
                else if (address_bytes[2] == 136 && address_bytes[3] == 9)
                    return (byte)1;

              }
            }
          }
          catch (Exception ex)
          {
            DRAVEVIO.Robotics.Paint.Logging.Log.Exception(ex);
          }
        }
      }

      return null;
    }
    private node_util.client_entry[] GetClientList( bool force )
    {
      node_util.client_entry[] clone = null;

      lock (IciClientNode._lock1)
      {
        // Without force, a list that is already cached is not copied and null is returned, so the
        // callers do nothing in that case.
        if (this._clientList == null | force)
        {
          this._clientList = node_util.ClientList( this );
          clone = new node_util.client_entry[this._clientList.Length];
          this._clientList.CopyTo( clone, 0 );
        }
      }

      return clone;
    }
    private void UpdateLocation( )
    {
      // Always fetches a fresh list and updates every reported child's location, without changing
      // any state.
      node_util.client_entry[] clone = this.GetClientList( true );
      if (clone != null)
      {
        foreach (node_util.client_entry c in clone)
        {
          IciClientNode.Instance.FindOrCreateNode( this._path + c.connection_id ).SetLocation( this, c.host_portname, c.server_address );
        }
      }
    }
    internal void UpdateChildNodes( )
    {
      // Acts only when no client list is cached, for example right after ResetCache.
      node_util.client_entry[] clone = this.GetClientList( false );
      if (clone != null)
      {
        foreach (node_util.client_entry c in clone)
        {
          IciNode server = IciClientNode.Instance.FindOrCreateNode( this._path + c.connection_id );
          server.SetLocation( this, c.host_portname, c.server_address );
          // Each reported child becomes Online if connected and Unavailable otherwise; SetState
          // runs only on an actual change.
          NodeState state = (c.connected ? NodeState.Online : NodeState.Unavailable);
          if (server.State != state)
            server.SetState( state );
        }
      }
    }
    internal void SetLocation( IciNode parent, String portspec, String address )
    {
      // The address is overwritten even when portspec is empty.
      this._address = address;

      if (!string.IsNullOrEmpty( portspec ))
      {
        // portspec may match either a port name or a host address. The cached ports are tried
        // first, then the port list is forced to refresh and tried again; if neither matches, an
        // error is logged and the host port keeps its previous value.
        if (!parent.HasInitialPortList)
          parent.GetClientPorts( null );
        foreach (IciPort port in parent.Ports)
          if (portspec == port.PortName || portspec == port.HostAddress)
          {
            this._hostport = port;
            return;
          }

        parent.HasInitialPortList = false;
        parent.GetClientPorts( null );
        foreach (IciPort port in parent.Ports)
          if (portspec == port.PortName || portspec == port.HostAddress)
          {
            this._hostport = port;
            return;
          }

        util.LogException(new IciException( "IciNode::SetLocation internal error" ), true);
      }
    }

    internal void SetState( NodeState newState )
    {
      // The whole cascade, including the state-change event, runs while _lock1 is held, and the
      // event also fires when the state does not change.
      lock (IciClientNode._lock1)
      {
        NodeState oldState = this._state;
        this._state = newState;
        this.UpdateState( oldState, newState );
      }
    }
    private void UpdateState( NodeState oldState, NodeState newState )
    {
      if (newState == NodeState.Online)
      {
        this.ResetCache();
        this.RebuildCache();
      }
      else if (this._path == NodePath.Local)
      {
        // A node on the local path only logs an error for non-Online states; it does not cascade
        // to its children.
        util.LogException(new IciException( "internal error" ), true);
      }
      else if (newState == NodeState.Deleted)
      {
        this.SetChildrenState( NodeState.Deleted );
        // Must follow SetChildrenState, because the children are found by comparing their parent
        // path with _path.
        this._path = NodePath.Undef;
      }
      else
      {
        this.SetChildrenState( NodeState.Unavailable );
      }
      this.FireStateChange( newState, oldState );
    }
    public IciNode[] Who( )
    {
      // Gather mode always queries the network, unlike AttachedPorts.
      return this.GetClientPorts( new List<IciNode>() );
    }
    public bool BelongsTo( IciNode node )
    {
      return this._path.BelongsTo( node.Path );
    }
    public override string ToString( )
    {
      return this.AddressPath;
    }
    public int CompareTo(IciNode other)
    {
      return this.AddressPath.CompareTo( other.AddressPath );
    }

    internal Boolean HaveSupportForSinglePointOfControl()
    {
      ModuleInfo app = Application;
      // Only the minor version is checked; the major version is ignored.
      if ( app != null && app.Version.Minor >= 60)
        return true;
      return false;
    }

    public Boolean IsIpsNode
    {
      get
      {
        if ( Application == null)
          return false;

        return Application.Name.Equals("IPS", StringComparison.OrdinalIgnoreCase);
      }
    }

    internal bool InManualMode()
    {
      // Only the ancestor directly below the client node is asked; deeper nodes recurse up to it.
      // The result is manual unless all three AUTO signals read true.
      if (this.ParentNode == IciClientNode.Instance)
      {
        ips.Device input_device = IciClientNode.Instance.FindDevice(this, "Safety/InPort1");
        ips.Signal auto_p1 = input_device.FindSignal("AUTO1");
        ips.Signal auto_p2 = input_device.FindSignal("AUTO2");

        ips.Device output_device = IciClientNode.Instance.FindDevice(this, "Safety/OutPort1");
        ips.Signal output_auto = output_device.FindSignal("AUTO_MODE");

        bool signal_20ms_activ = (bool)auto_p1.Value;
        bool signal_400ms_activ = (bool)auto_p2.Value;
        bool signal_gsm_monitor_activ = (bool)output_auto.Value;

        return !(signal_20ms_activ && signal_400ms_activ && signal_gsm_monitor_activ);
      }
      else
        return ParentNode.InManualMode();
    }
  }
}
