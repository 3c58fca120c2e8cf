namespace DRAVEVIO.Robotics.RobotStudio.Controllers
{
  using global::RobotStudio.API.Internal;
  using System;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using System.Linq;

  /// <summary>
  /// Defines a reference to a controller object.
  /// </summary>
  public class ControllerObjectReference
  {
    private Guid _sysId;
    private ControllerObjectType _objectType;
    private string _relativeUrl;
    /// <summary>
    /// Child object references keyed by relative URL, case-insensitively; only root controller
    /// references create this map, so children hold null.
    /// </summary>
    private Dictionary<string, ControllerObjectReference> _objects;
    
    /// <summary>
    /// The tag is used to identify a controller collection.
    /// </summary>
    public string Tag { get; set; }

    /// <summary>
    /// Gets the object type. This can indicate wheter the object reference refers to an robot cotroller or a controller object.
    /// </summary>
    public ControllerObjectType ObjectType { get { return _objectType; } }

    /// <summary>
    /// Gets the controller reference. If this object is a controller reference, the property will itself, if it is a controller object
    /// reference, a reference to the parent controller reference is returned.
    /// </summary>
    public ControllerObjectReference Root { get; private set; }

    private ControllerObjectReference(string systemId, global::RobotStudio.Services.RobApi.RobControllerConnection conn)
    {
      _objectType = ControllerObjectType.Controller;
      // new Guid throws FormatException if systemId is not a valid Guid string.
      _sysId = new Guid(systemId);
      this.RobControllerConnection = conn;
      _relativeUrl = string.Empty;
      // Case-insensitive keys let "/RAPID" and "/rapid" share one reference.
      _objects = new Dictionary<string, ControllerObjectReference>(StringComparer.InvariantCultureIgnoreCase);
      // A controller reference is its own root, so Root is never null for any instance.
      this.Root = this;
    }

    internal ControllerObjectReference(string systemId, ControllerType controllerType, global::RobotStudio.Services.RobApi.RobControllerConnection conn)
      : this(systemId, conn)
    {
      this.ControllerType = controllerType;
    }

    internal ControllerObjectReference(string systemId, bool isStationController, global::RobotStudio.Services.RobApi.RobControllerConnection conn)
      : this(systemId,  conn)
    {
      // A station controller always wins; otherwise only a real controller (RC) gives RC and
      // every other type becomes VC.
      this.ControllerType = this.ControllerType = isStationController ? ControllerType.StationVC : (conn.ControllerInfo.Type == global::RobotStudio.Services.RobApi.RobCtrlType.RC ? ControllerType.RC : ControllerType.VC);
    }

    /// <summary>
    /// Child references copy the root's id, type and connection but get no _objects map, so
    /// GetObjectReference on a child throws.
    /// </summary>
    internal ControllerObjectReference(ControllerObjectReference root, ControllerObjectType objectType, string relativeUrl)
    {
      _objectType = objectType;
      this.Root = root;
      _sysId = root._sysId;
      this.ControllerType = root.ControllerType;
      // A leading slash is added to any non-empty path so Url becomes "/" + system id + "/path";
      // an empty path stays empty.
      if (relativeUrl != "" && !relativeUrl.StartsWith("/"))
        relativeUrl = "/" + relativeUrl;
      _relativeUrl = relativeUrl;
      this.RobControllerConnection = root.RobControllerConnection;
    }

    /// <summary>
    /// Gets the system Id as Guid.
    /// </summary>
    public Guid SystemId { get { return _sysId; } }

    /// <summary>
    /// Gets the system Id as a string enclosed by braces, e.g. {48F8E02A-9BC1-4E15-A497-FB112907CD13} .
    /// </summary>
    public string SystemIdString { get { return _sysId.ToString("B").ToUpperInvariant(); } }

    /// <summary>
    /// Query whether the controller is a Station Controller.
    /// </summary>
    public bool IsStationController { get { return this.ControllerType == ControllerType.StationVC; } }

    /// <summary>
    /// True if the controller is in the service port network.
    /// </summary>
    public bool IsServicePortController
    {
        get {
          // Only the address prefix is compared, as text.
          return RobControllerConnection.ControllerInfo.IPAddress.ToString().StartsWith("192.168.125.");
        }
    }

    /// <summary>
    /// True if the controller is routed.
    /// </summary>
    public bool IsRouted
    {
      get
      {
        var conn = RobControllerConnection;
        // A routed controller is recognised by a host name that begins with "http:".
        return conn.ControllerInfo.HostName != null && conn.ControllerInfo.HostName.StartsWith("http:");
      }
    }

    /// <summary>
    /// Gets the controller type.
    /// </summary>
    public ControllerType ControllerType { get; private set; }

    /// <summary>
    /// Gets the relative URL. The URL is relative to the controller reference. A reference with the controller reference URL
    /// in combination with the relative URL uniquely identifies an controller object.
    /// </summary>
    public string RelativeUrl { get { return _relativeUrl; } }

    /// <summary>
    /// Gets the URL of the controller object reference. The URL uniquely identifies a controller object.
    /// </summary>
    public string Url { get { return "/" + this.SystemIdString + _relativeUrl; } }

    /// <summary>
    /// Gets the name of the controller object. The name of the controller object is the part of the URL that appears
    /// after the rightmost forward slashes.
    /// </summary>
    public string Name { get { return _relativeUrl.Substring(_relativeUrl.LastIndexOf('/') + 1); } }

    /// <summary>
    /// Gets the RobAPI connection of the controller.
    /// </summary>
    [CLSCompliant(false)]
    public global::RobotStudio.Services.RobApi.RobControllerConnection
        RobControllerConnection
    {
        get;
        internal set;
    }

    /// <summary>
    /// Throws InvalidOperationException when called on a child reference. Returns null when the
    /// object is unknown and createIfNotExists is false.
    /// </summary>
    internal ControllerObjectReference GetObjectReference(ControllerObjectType type, string relativeUrl, bool createIfNotExists)
    {
      if (_objects == null)
        throw new InvalidOperationException();
      // Normalised the same way as the constructor so "x" and "/x" map to the same cached
      // reference.
      if (!relativeUrl.StartsWith("/"))
        relativeUrl = "/" + relativeUrl;
      ControllerObjectReference reference = null;
      if (!_objects.TryGetValue(relativeUrl, out reference))
      {
        if (createIfNotExists)
        {
          reference = new ControllerObjectReference(this, type, relativeUrl);
          // The cache means each relative URL under one controller yields one shared reference
          // instance.
          _objects.Add(relativeUrl, reference);
        }
      }
      return reference;
    }

    /// <summary>
    /// Returns a string describing the controller object reference.
    /// </summary>
    /// <returns></returns>
    [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", Justification = "Sometimes access to ControllerInfo.SystemName will throw an exception. If the property access fails, the return value of ToString should be an empty string.")]
    public override string ToString()
    {
      // A reference without a connection describes itself as an empty string.
      if (RobControllerConnection == null)
        return "";
      // Reading ControllerInfo can throw; any failure yields an empty string instead.
      try
      {
        // Controllers show the system name plus, in brackets, Station, LOCAL, the controller name,
        // or, failing that, the IP address.
        if (this.ObjectType == ControllerObjectType.Controller)
          return string.Format(
              "{0} ({1})",
              RobControllerConnection.ControllerInfo.SystemName,
              this.ControllerType == ControllerType.StationVC ? global::RobotStudio.Resources.Strings.Station
              : this.ControllerType == ControllerType.VC ? global::RobotStudio.Resources.Strings.LOCAL
              : !string.IsNullOrEmpty(RobControllerConnection.ControllerInfo.ControllerName) ? RobControllerConnection.ControllerInfo.ControllerName
              : RobControllerConnection.ControllerInfo.IPAddress.ToString());
        return RobControllerConnection.ControllerInfo.SystemName + this.RelativeUrl;
      }
      catch
      {
        return "";
      }
    }

    /// <summary>
    /// Returns all transfer relations that contain the controller or nested controller object.
    /// </summary>
    /// <returns>The relations</returns>
    public IEnumerable<TransferRelation> GetRelations()
    {
      // Relations are matched on the braced upper-case system id string, so endpoint ids must use
      // that same form.
      return ControllerManager.Relations.Where(r => r.FirstEndPoint.Id == this.SystemIdString || r.SecondEndPoint.Id == this.SystemIdString);
    }

    // If true, the underlying controller should not remain when this object is removed.
    // If false, the controller should be kept when this object is removed, probably because it was
    // already added to ControllerManager or to the station.
    // This is needed for the Controllers.Login() case.
    internal bool StopWhenRemoved { get; set; }
  }
}
