namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Linq;
  using System.Net;
  using System.Threading;
  using DRAVEVIO.Robotics.Paint.IO.FileSystem;
  using DRAVEVIO.Robotics.Paint.IO.FileSystem.FTP;
  using DRAVEVIO.Robotics.Paint.IPS.Base;
  using DRAVEVIO.Robotics.Paint.Logging;
  using DRAVEVIO.Robotics.Paint.RobView.IPS.Ici;
  using DRAVEVIO.Robotics.Paint.RobView.IPS.Servers;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
  using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
  using ici;
  using ici.Debug;
  using IIPS = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS.IIPS;
  using Log = DRAVEVIO.Robotics.Paint.Logging.Log;

  /// <summary>
  /// IPS Configs are global shared between IPS' in the same process, so we should only add one OnLogMessage
  /// </summary>
  public class IPS : IIPS
  {
    private const String IPS_USER_AND_PASSWORD = "ipsuser";
    private static int _iciSubscriptions = 0;

    /// <summary>
    /// Triggered when an IPS configuration has been analysed.
    /// </summary>
    public event IPSConfigAnalysedDelegate OnConfigAnalysed;

    /// <summary>
    /// Triggered when an IPS change connection.
    /// </summary>
    public event ConnectionChangedEventHandler ConnectionChanged;

    public event PluginAPI.IPS.IPSReadyStateChangedDelegate IPSReadyStateChanged;

    public event ElogMessageDelegate ElogMessage;

    private String _connectionStatus = "";
    private static object _lock1 = new object();
    private readonly List<IDevice> _devices = new List<IDevice>();
    private readonly IPSServer _ipsServer;
    private readonly Version _iciVersion = new Version(4, 50);
    private bool _useIci = true;  // Use ICI definition files from IPS instead of _ipsBase
    private ici.ips.IPS _ips;
    private Ici.Node _node;
    private DRAVEVIO.Robotics.Paint.IPS.Base.IPS _ipsBase;
    private object _lock2 = new object();
    private FileService _fileService;
    private IReplica _replica;
    private IMachine _parentMachine;
    protected Image _image;
    private List<IApplicator> _applicators;
    private List<IBrushDevice> _brushDevices;
    private bool _brushDevicesFromCache;
    private List<IParameterFile> _parameterFiles;
    private IPSCache _cache;
    private string _ipAddress;
    private bool _isCreated;
    private Timer _timer;
    private bool _isDisposed;
    private bool _connected;
    private bool _hasBeenOnline;
    private bool logToOperatorLog = true;

    /// <summary>
    /// IPS IIPS constructor.
    /// </summary>
    /// <param name="ipAddress">IP address of the IPS.</param>
    public IPS(String ipAddress)
    {
      _ipAddress = ipAddress;
      _image = API.GUI.LoadEmbeddedImage("Ipslogo.png", GetType());

      CheckConnectionAndCreateIPS();

      _ipsServer = new IPSServer(this);
      // The IPS_FTP setting (environment, ftp://user:password@host:port/folder), where it is set,
      // points the IPS's file transfer at that FTP server instead of the IPS itself.
      _fileService = FtpFileService.FromSetting(Environment.GetEnvironmentVariable("IPS_FTP"))
        ?? new FtpFileService(IPAddress, IPS_USER_AND_PASSWORD, IPS_USER_AND_PASSWORD, HomeFolder);
    }

    public PluginAPI.IPS.INode Node
    {
      get
      {
        if (_ips == null)
        {
          return null;
        }

        return _node ?? (_node = new Node(_ips.MainNode));
      }
    }

    private void CheckConnectionAndCreateIPS()
    {
      ActionQueueHelper.QueueWork(
        () =>
          {
            if (_isDisposed)
            {
              return;
            }

            if (!CreateIPS(_ipAddress))
            {
              if (_isDisposed)
              {
                return;
              }

              Logger.Internal.LogWarningMessage(Name, "Not able to connect to IPS and check version (offline?). Trying again in 30 seconds");
              if (_timer == null)
              {
                _timer = new Timer(d => CheckConnectionAndCreateIPS(), null, 30 * 1000, Timeout.Infinite);
              }
              else
              {
                _timer.Change(30 * 1000, Timeout.Infinite);
              }
            }
          },
        "CheckConnectionAndCreateIPS");
    }

    private bool CreateIPS(String ipAddress)
    {
      try
      {
        // Offline means the protocol type cannot be decided yet. Returning false here, before any
        // object is created, makes the caller schedule a retry.
        _useIci = IsIciIPS();
      }
      catch (OfflineException ex)
      {
        return false;
      }

      try
      {
        if (_useIci)
        {
          SetupGlobalIciEvents();
          _ips = new ici.ips.IPS(System.Net.IPAddress.Parse(ipAddress));
          // Created from here on, so an analysis on the node's state change sees Connected as it is.
          _isCreated = true;
          _ips.OnStateChange += _ips_OnStateChange;
          // The node may have gone online before the handler was attached; a repeated state
          // changes nothing.
          StateChanged(_ips.MainNode.State == ici.NodeState.Online, true);
          _ips.OnDeviceCreate += _ips_OnDeviceCreate;
          // The machine sets ParentMachine before the Replica, so waiting for the Replica lets
          // this queued work find ParentMachine set.
          WaitForReplica();
          if (ParentMachine.Controller == null)
          {
            // Only log elog messages from machine, that have no controller
            _ips.OnElogMessage += _ips_OnElogMessage;
          }
        }
        else
        {
          _ipsBase = new DRAVEVIO.Robotics.Paint.IPS.Base.IPS(System.Net.IPAddress.Parse(ipAddress));
          _ipsBase.OnConnectionChanged += m_IPSBase_OnConnectionChanged;
          _ipsBase.OnIPSReadyStateChanged += m_IPSBase_OnIPSReadyStateChanged;
        }

        _isCreated = true;
      }
      catch (Exception ex)
      {
        Logger.Internal.LogException(ex);
      }

      return _isCreated;
    }

    private void _ips_OnElogMessage(ici.IciNode node, ici.ElogMessage msg)
    {
      try
      {
        Logger.Internal.LogInformationMessage(GetFriendlyIciNodeName(node), msg + "");
        if (ElogMessage != null)
        {
          // Timestamps more than 60 minutes away from local time in either direction are replaced
          // by the local receive time, e.g. a message stamped 90 minutes ahead is shown at
          // DateTime.Now. This keeps a skewed IPS clock from misplacing entries in the event log.
          DateTime localTime = Math.Abs(DateTime.Now.Subtract(msg.TimeStamp).TotalMinutes) > 60 ? DateTime.Now : msg.TimeStamp;
          ElogMessage(this, new ElogMessage(node.AddressPath, localTime, msg.Severity, msg.Unit, msg.Code, msg.Arguments, msg + ""));
        }
      }
      catch (Exception exception)
      {
        Logger.Internal.LogException(exception);
      }
    }

    private void SetupGlobalIciEvents()
    {
      lock (_lock1)
      {
        // The log handler and update rate are set on the process-wide client node only by the
        // first subscriber. The static counter, guarded by the static lock, ensures the handler is
        // attached exactly once however many IPS instances exist.
        if (_iciSubscriptions <= 0)
        {
          IciClientNode.Instance.OnLogMessage += _client_OnLogMessage;
          IciClientNode.Instance.SignalUpdateRate = 20;
        }

        _iciSubscriptions++;
      }
    }

    private void DisposeGlobalIciEvents()
    {
      lock (_lock1)
      {
        // Must be called once per successful SetupGlobalIciEvents. The handler is removed only
        // when the last instance releases it, so an unbalanced call would detach logging for the
        // other instances.
        _iciSubscriptions--;
        if (_iciSubscriptions <= 0)
        {
          IciClientNode.Instance.OnLogMessage -= _client_OnLogMessage;
        }
      }
    }

    public IList<IDevice> Devices
    {
      get
      {
        lock (_devices)
        {
          // The list is filled only once, while it is empty and the connection object exists.
          // Later additions come through _ips_OnDeviceCreate, so the Clear below only runs on an
          // empty list.
          if (_isCreated && _devices.Count == 0)
          {
            _devices.Clear();
            if (_useIci)
            {
              _devices.AddRange(_ips.Devices.Select(d => new IciDevice(this, d)));
            }
            else
            {
              _devices.AddRange(_ipsBase.Devices.Select(d => new ObjectModelDevice(this, d)));
            }
          }

          return _devices.AsReadOnly();
        }
      }
    }

    private bool IsIciIPS()
    {
      bool iciAddressFound = false;
      // An address announced by an ICI node decides the protocol at once. Otherwise the server
      // version decides: 4.50 or newer counts as ICI, e.g. 4.49 selects the older protocol.
      foreach (IciNode node in IciClientNode.Instance.Who())
      {
        if (node.Address == _ipAddress)
        {
          iciAddressFound = true;
          break;
        }
      }

      if (!iciAddressFound)
      {
        var version = DRAVEVIO.Robotics.Paint.IPS.Base.IPS.GetVersion(System.Net.IPAddress.Parse(_ipAddress));
        if (version == null)
        {
          const String reason = "Unable to check IPS type - (offline?)";
          throw new OfflineException(reason);
        }

        iciAddressFound = version.CompareTo(_iciVersion) >= 0;
      }

      Logger.Internal.LogInformationMessage(Name, "Checking IPS type - found {0} version", iciAddressFound ? "ici" : "(old)");
      return iciAddressFound;
    }

    private static string GetFriendlyIciNodeName(IciNode node)
    {
      return "ICINode: " + (node == IciClientNode.Instance ? "RobView" : node + "");
    }

    private void _client_OnLogMessage(IciNode node, LogMessage msg)
    {
      // The logging and the plug-in severities share their values.
      Severity severity = (Severity)msg.Severity;

      // Log ICI info to operator log
      if (logToOperatorLog && severity == Severity.Error)
      {
        if (msg.Message.StartsWith("invalid multicast sequence number", StringComparison.InvariantCultureIgnoreCase))
        {
          Logger.Operator.LogInformationMessage(false, "ICI", "We lost ICI messages, because of high network load please check you network");
        }

        if (msg.Message.StartsWith("out of buffer space", StringComparison.InvariantCultureIgnoreCase))
        {
          Logger.Operator.LogInformationMessage(false, "ICI", "We lost ICI messages, because of high CPU load.");
        }

        logToOperatorLog = false;
      }

      Logger.Internal.LogMessage(severity, GetFriendlyIciNodeName(node), "(" + msg.Source + "): " + msg.Message);
    }

    private void _ips_OnDeviceCreate(ici.ips.Device dev)
    {
      lock (_devices)
      {
        // Devices are deduplicated by their unique name, so a device already added by the Devices
        // getter is not added twice when its create event arrives. This is the same lock object
        // the getter takes, and Monitor locks are reentrant.
        if (FindDeviceByName(IciDevice.MakeUniqueName(dev)) == null)
        {
          _devices.Add(new IciDevice(this, dev));
        }
      }
    }

    private void _ips_OnStateChange(IciNode node, ici.NodeState newState, ici.NodeState oldState)
    {
      bool connected = newState == ici.NodeState.Online;
      StateChanged(connected, true);
    }

    internal IPSCache Cache
    {
      get
      {
        return _cache;
      }
    }

    /// <summary>
    /// Returns the file service for this IIPS instance.
    /// </summary>
    public FileService FileService
    {
      get
      {
        return _fileService;
      }
    }

    /// <summary>
    /// Gets and sets the machine for this IIPS.
    /// </summary>
    public PluginAPI.PlantStructure.IMachine ParentMachine
    {
      get
      {
        return _parentMachine;
      }

      set
      {
        _parentMachine = value;
        if (_ipsServer != null)
        {
          _ipsServer.ParentMachine = value;
        }

        CreateCache();
      }
    }

    public Version Version
    {
      get
      {
        if (!_isCreated)
        {
          return null;
        }

        if (_useIci)
        {
          // An empty Version (0.0) means connected but no application info yet. Null means no
          // connection object has been created.
          if (_ips.MainNode == null || _ips.MainNode.Application == null)
          {
            return new Version();
          }

          return _ips.MainNode.Application.Version;
        }

        return _ipsBase.Version;
      }
    }

    private string HomeFolder
    {
      get
      {
        return "";
      }
    }

    private void Replica_FileChanged(object sender, FileChangedEventArgs e)
    {
      if (_parameterFiles != null && e.FileServiceInfo.Name.EndsWith(".par"))
      {
        // a parameter file has changed.
        LoadParameterFile(e.FileServiceInfo.Name);
      }
    }

    private void AnalyseIPSConfig()
    {
      // Dont load config many times at a time
      lock (_lock2)
      {
        try
        {
          // If this is the first time this IPS connect, load the config
          if (_connected || !_hasBeenOnline)
          {
            Logger.Internal.LogDebugMessage(Name, "Wait for IPS config - (Connected = {0})", Connected);
            bool hasIPSConfig = WaitForIPSConfig();

            Logger.Internal.LogDebugMessage(Name, "Start analysing IPS - (Connected = {0}, ConfigLoaded = {1})", Connected, hasIPSConfig);
            CreateApplicators();
            CreateBrushDevices();
            WaitForReplica();

            // Set state initially (later we receive state change events)
            bool isIPSReady = false;
            if (_useIci)
            {
              isIPSReady = (_ips.MainNode.State == ici.NodeState.Online);
            }
            else if (_ipsBase.Connected && _ipsBase.IsIPSReady)
            {
              isIPSReady = true;
            }

            if (isIPSReady)
            {
              Replica.SetFileServiceState(FileServiceState.Online);
            }

            // Load the parameter files
            LoadParameterFiles();

            if (Connected)
            {
              // Calculate the new cache
              if (_cache != null)
              {
                _cache.UpdateCache();
              }
            }

            if (OnConfigAnalysed != null)
            {
              OnConfigAnalysed(this);
            }

            Logger.Internal.LogDebugMessage(Name, "Completed analysing IPS (Connected = {0})", Connected);
          }
        }
        catch (Exception ex)
        {
          Logger.Internal.LogException(ex);
        }
      }
    }

    private void CreateCache()
    {
      if (_cache == null)
      {
        _cache = new IPSCache(ParentMachine.PlantStructurePath + "\\" + Name + "\\Cache\\", this);
      }
    }

    private bool WaitForIPSConfig()
    {
      bool result = false;

      try
      {
        if (_useIci)
        {
          int timeout = 0;
          // Polls once per second for at most 60 iterations, which is about one minute. It stops
          // early on disconnect or once both the config and the initial device list are present. A
          // warning is logged at iterations 30 and 60.
          while (_connected && (timeout++ < 60) && ((!_ips.MainNode.IsConfigLoaded) || (!_ips.MainNode.InitDevListCreated)))
          {
            if (timeout%30 == 0)
            {
              Logger.Internal.LogWarningMessage(Name, "Waiting for config({0}) and initial device list({1})", _ips.MainNode.IsConfigLoaded, _ips.MainNode.InitDevListCreated);
            }

            Thread.Sleep(1000);
          }

          // Only the config flag is reported. A missing initial device list after the timeout does
          // not make this return false.
          result = _ips.MainNode.IsConfigLoaded;
        }
      }
      catch (Exception ex)
      {
        Logger.Internal.LogException(ex);
      }

      return result;
    }

    private void WaitForReplica()
    {
      int timeout = 0;
      // Waits at most 600 × 100 ms, which is about 60 seconds, for the Replica to be assigned from
      // outside. It returns silently on timeout, so callers must still cope with a null Replica.
      while (Replica == null && (timeout++ < 600))
      {
        Thread.Sleep(100);
      }
    }

    private void m_IPSBase_OnConnectionChanged(DRAVEVIO.Robotics.Paint.IPS.Base.IPS connection)
    {
      StateChanged(_ipsBase.Connected, _ipsBase.IsIPSReady);
    }

    private void StateChanged(bool connected, bool ready)
    {
      // Work is queued to the thread pool because the analysis below can block for minutes on the
      // waits. The lock serializes transitions, and only a real change of _connected triggers the
      // rest.
      ThreadPool.QueueUserWorkItem(
        _ =>
          {
            lock (_lock2)
            {
              if (_connected != connected)
              {
                _connected = connected;
                UpdateConnectionStatus(connected, ready);
                if (_connected && !_hasBeenOnline)
                {
                  _hasBeenOnline = true;
                }

                WaitForReplica();
                if (_connected && ready && Replica != null)
                {
                  Replica.SetFileServiceState(FileServiceState.Online);
                  // Subscribed on each transition to online and removed on each transition to
                  // offline. Because only changes of _connected get here, the handler is not
                  // attached twice in a row.
                  Replica.FileChanged += Replica_FileChanged;
                  Logger.Internal.LogInformationMessage(Name, "IPS is online and ready");
                }
                else if (!_connected && Replica != null)
                {
                  Replica.SetFileServiceState(FileServiceState.Reset);
                  Replica.FileChanged -= Replica_FileChanged;
                  Logger.Internal.LogMessage(Severity.Warning, Name, "IPS is offline");
                }

                if (ConnectionChanged != null)
                {
                  ConnectionChanged(this, _connected);
                }

                // Called while _lock2 is already held. AnalyseIPSConfig takes the same lock again,
                // which works only because Monitor locks are reentrant on the same thread.
                AnalyseIPSConfig();
              }
            }
          });
    }

    private void UpdateConnectionStatus(bool connected, bool ready)
    {
      _connectionStatus = (connected ? (ready ? "The connection is ok" : "The connection is ok, but IPS is not ready (loading config or upgrading)") : "IPS is disconnected") + " @ " + DateTime.Now.ToString();
    }

    private void m_IPSBase_OnIPSReadyStateChanged(DRAVEVIO.Robotics.Paint.IPS.Base.IPS connection)
    {
      UpdateConnectionStatus(connection.Connected, connection.IsIPSReady);
      WaitForReplica();
      if (Replica != null)
      {
        if (connection.Connected && connection.IsIPSReady)
        {
          Replica.SetFileServiceState(FileServiceState.Online);
        }
        else if (!connection.IsIPSReady)
        {
          Replica.SetFileServiceState(FileServiceState.Reset);
        }
      }

      if (IPSReadyStateChanged != null)
      {
        IPSReadyStateChanged(this, connection.IsIPSReady);
      }
    }

    private void LoadParameterFiles()
    {
      if (_parameterFiles == null)
      {
        WaitForReplica();
        Log.Msg(Log.Severity.Debug, Name, "LoadParameterFiles()");
        _parameterFiles = new List<IParameterFile>();

        try
        {
          if (Replica.DirectoryExist("param"))
          {
            // Names are compared without regard to case, so a file listed twice with different
            // casing is added once.
            IList<IFile> files = Replica.GetFiles("param", "*.par");
            if (files != null)
            {
              foreach (IFile file in files)
              {
                if (!AlreadyAdded(file.Name))
                {
                  _parameterFiles.Add(new ParameterFile(this, file));
                }
              }
            }
          }
          else
          {
            // Tried again on the next access: the replica may not have listed the IPS's files yet.
            _parameterFiles = null;
            Logger.Internal.LogWarningMessage(Name, "IPS param directory does not exist.");
          }
        }
        catch (ReplicaException ex)
        {
          Logger.Internal.LogException(ex);
        }
      }
    }

    private IParameterFile FindParameterFile(string name)
    {
      foreach (IParameterFile param in _parameterFiles)
      {
        if ((param as ParameterFile).File.Name == name)
        {
          return param;
        }
      }

      return null;
    }

    private void LoadParameterFile(string name)
    {
      if (_parameterFiles != null)
      {
        WaitForReplica();
        Log.Msg(Log.Severity.Debug, Name, "LoadParameterFile named {0}", name);
        IParameterFile parameterFile = FindParameterFile(name);

        if (parameterFile != null)
        {
          ((ParameterFile)parameterFile).Load();
        }
      }
    }

    private bool AlreadyAdded(string name)
    {
      foreach (ParameterFile file in _parameterFiles)
      {
        if (file.Name.ToLower() == name.ToLower())
        {
          return true;
        }
      }

      return false;
    }

    private List<Device> GetDevicesOfType(String typename)
    {
      var devices = new List<Device>();

      if (_useIci)
      {
        var iciDevices = _ips.GetDevicesOfType(typename);

        if (iciDevices != null && iciDevices.Length > 0)
        {
          devices.AddRange(iciDevices.Select(mcd => new IciDevice(this, mcd)));
        }
        else
        {
          Logger.Internal.LogWarningMessage(Name, "Found no devices of type " + typename);
        }
      }
      else
      {
        var devs = _ipsBase.GetDevicesOfType(typename);
        foreach (DRAVEVIO.Robotics.Paint.IPS.Base.Device device in devs)
        {
          devices.Add(new ObjectModelDevice(this, device));
        }
      }

      return devices;
    }

    private void CreateApplicators()
    {
      try
      {
        if (_applicators == null && Connected)
        {
          _applicators = new List<IApplicator>();
          foreach (Device device in GetDevicesOfType("applicator"))
          {
            _applicators.Add(new Applicator(device));
          }

          // An empty result is stored as null so a later analysis pass tries again instead of
          // keeping an empty list.
          if (_applicators.Count == 0)
          {
            _applicators = null;
            Logger.Internal.LogWarningMessage(Name, "Found no Applicator");
          }
        }
      }
      catch (Exception ex)
      {
        Logger.Internal.LogException(ex);
      }
    }

    private void CreateBrushDevices()
    {
      try
      {
        // Devices made from the cache while offline give way to the IPS's own once it is online.
        if ((_brushDevices == null || _brushDevicesFromCache) && Connected)
        {
          _brushDevicesFromCache = false;
          _brushDevices = new List<IBrushDevice>();
          foreach (Device device in GetDevicesOfType("brushdevice"))
          {
            _brushDevices.Add(new BrushDevice(device, this));
          }

          if (_brushDevices.Count == 0)
          {
            _brushDevices = null;
            Logger.Internal.LogWarningMessage(Name, "Found no BrushDevice");
          }
        }
        else if (!Connected && _cache != null)
        {
          // try to load from cache
          _brushDevicesFromCache = true;
          _brushDevices = new List<IBrushDevice>();
          foreach (BrushDeviceInfo brushDevice in _cache.BrushDeviceInfo)
          {
            List<IBrushChannel> channels = new List<IBrushChannel>();           
            foreach (BrushChannelInfo ch in brushDevice.Channels)
            {
              channels.Add(new BrushChannel(ch.Name, ch.Unit, ch.Min, ch.Max));
            }

            _brushDevices.Add(new BrushDevice(brushDevice.Name, brushDevice.Path, channels, this));     
          }
        }
      }
      catch (Exception ex)
      {
        Logger.Internal.LogException(ex);
      }
    }

    /// <summary>
    /// Disposes of this IIPS.
    /// </summary>
    public void Dispose()
    {
      // Set first so that a pending connection retry stops rescheduling itself.
      _isDisposed = true;
      if (_timer != null)
      {
        _timer.Dispose();
      }

      if (_ipsServer != null)
      {
        _ipsServer.Dispose();
      }

      if (Replica != null)
      {
        Replica.FileChanged -= Replica_FileChanged;
        Replica.SetFileServiceState(FileServiceState.Reset);
      }

      if (_brushDevices != null)
      {
        foreach (BrushDevice device in _brushDevices)
        {
          device.Dispose();
        }
      }

      if (_isCreated)
      {
        if (_useIci)
        {
          _ips.OnStateChange -= _ips_OnStateChange;
          _ips.OnDeviceCreate -= _ips_OnDeviceCreate;
          _ips.OnElogMessage -= _ips_OnElogMessage;
          DisposeGlobalIciEvents();
          _ips.Dispose();
        }
        else
        {
          _ipsBase.OnConnectionChanged -= m_IPSBase_OnConnectionChanged;
          _ipsBase.OnIPSReadyStateChanged -= m_IPSBase_OnIPSReadyStateChanged;
          _ipsBase.Dispose();
        }
      }

      if (_fileService != null)
      {
        ((FtpFileService)_fileService).Dispose();
      }
    }

    /// <summary>
    /// Returns true if this IIPS connected.
    /// </summary>
    public Boolean Connected
    {
      get
      {
        if (!_isCreated)
        {
          return false;
        }

        if (_useIci)
        {
          return _connected;
        }

        return _ipsBase.Connected;
      }
    }

    /// <summary>
    /// Returns true if this IIPS is in ready state.
    /// </summary>
    public Boolean IsReady
    {
      get
      {
        if (!_isCreated)
        {
          return false;
        }

        if (_useIci)
        {
          // With ICI, readiness is taken to be the same as connection, because the Running state
          // drives both.
          return _connected;
        }

        return _ipsBase.IsIPSReady;
      }
    }

    /// <summary>
    /// Returns the connection status as string.
    /// </summary>
    public String ConnectionStatus
    {
      get
      {
        return _connectionStatus;
      }
    }

    /// <summary>
    /// Returns the IP address of the IPS.
    /// </summary>
    public String IPAddress
    {
      get
      {
        return _ipAddress;
      }
    }

    /// <summary>
    /// Returns the name of this IIPS.
    /// </summary>
    public String Name
    {
      get
      {
        return "IPS_" + IPAddress;
      }
    }
    

    /// <summary>
    /// Returns the data server for this IIPS instance.
    /// </summary>
    public IDataServer DataServer
    {
      get
      {
        return _ipsServer;
      }
    }

    /// <summary>
    /// Returns the replica set for this IIPS's file service.
    /// </summary>
    public IReplica Replica
    {
      get
      {
        return _replica;
      }

      set
      {
        _replica = value;
      }
    }

    /// <summary>
    /// Returns the list of applicators for this IIPS instance.
    /// </summary>
    public IList<IApplicator> Applicators
    {
      get
      {
        if (_applicators == null)
        {
          return null;
        }

        return _applicators.AsReadOnly();
      }
    }

    /// <summary>
    /// Returns the list of parameter files for this IIPS instance.
    /// </summary>
    public IList<IParameterFile> ParameterFiles
    {
      get
      {
        // Loaded during the config analysis, or from the replica on access while offline or
        // while the replica had no param folder yet.
        if (_parameterFiles == null)
        {
          LoadParameterFiles();
        }

        if (_parameterFiles == null)
        {
          return null;
        }

        return _parameterFiles.AsReadOnly();
      }
    }

    /// <summary>
    /// Returns the list of brush devices for this iIPS instance.
    /// </summary>
    public IList<IBrushDevice> BrushDevices
    {
      get
      {
        if (!Connected && _brushDevices == null)
        {
          CreateBrushDevices();
        }

        if (_brushDevices == null)
        {
          return null;
        }

        return _brushDevices.AsReadOnly();
      }
    }

    /// <summary>
    /// Returns the image for this IIPS instance.
    /// </summary>
    public Image Image
    {
      get
      {
        return _image;
      }
    }

    /// <summary>
    /// Returns the path to the index files.
    /// </summary>
    public String PathToIndexFiles
    {
      get
      {
        if (!_isCreated)
        {
          return null;
        }

        if (_useIci)
        {
          return _ips.PathToIndexFiles;
        }

        return _ipsBase.PathToIndexFiles;
      }
    }

    /// <summary>
    /// Sends a command to IPS.
    /// </summary>
    /// <param name="command">The command as string.</param>
    /// <param name="reply">Variable to recieve the reply to the command.</param>
    /// <returns>Returns true upon success.</returns>
    public Boolean SendCommand(String command, out String reply)
    {
      reply = "";

      if (!_isCreated)
      {
        return false;
      }

      var result = false;

      if (_useIci)
      {
        usercmd.response response = ici.usercmd.execute(_ips.MainNode, command);
        reply = response.reply;
        result = (response.result == 0);
      }
      else
      {
        result = _ipsBase.SendCommand(command, out reply);
      }

      if (!result)
      {
        Logger.Internal.LogWarningMessage(Name, "SendCommand (usercmd) returned: {0}", reply);
      }

      return result;
    }

    /// <summary>
    /// The life-cycle monitoring items of the IPS node, read from it on each call; null when the
    /// IPS is not reached through ICI.
    /// </summary>
    public IList<ILcmItem> LcmItems
    {
      get
      {
        if (!_isCreated || !_useIci)
        {
          return null;
        }

        return ici.ips.LcmItem.DiscoverFrom(_ips.MainNode).Select(item => (ILcmItem)new IciLcmItem(item, _ips.MainNode.AddressPath)).ToList();
      }
    }

    /// <summary>
    /// How long the IPS node has been running; zero when it is not reached through ICI.
    /// </summary>
    public TimeSpan GetPibUpTime()
    {
      return _isCreated && _useIci ? NodeInfo.GetUptime(_ips.MainNode) : TimeSpan.Zero;
    }

    /// <summary>
    /// When the IPS node started, by this machine's clock; DateTime.MinValue when it is not
    /// reached through ICI.
    /// </summary>
    public DateTime GetPibStartUpTime()
    {
      return _isCreated && _useIci ? NodeInfo.GetStartupTime(_ips.MainNode) : DateTime.MinValue;
    }

    /// <summary>
    /// Finds a device belonging to this IIPS instance by its name.
    /// </summary>
    /// <param name="name">The name of the device to find.</param>
    /// <returns>An IDevice instance with the specified name or null if not found.</returns>
    public IDevice FindDeviceByName(String name)
    {
      // Devices takes this same lock again, which is allowed for the same thread. Holding it
      // across the loop keeps _ips_OnDeviceCreate from changing the list during enumeration.
      lock (_devices)
      {
        foreach (Device device in Devices)
        {
          if (name.Equals(device.Name, StringComparison.OrdinalIgnoreCase))
          {
            return device;
          }
        }
      }

      return null;
    }

    private void SetupFreeListCheck()
    {
      // Ici debugg info
      _debugTimer = new Timer(IciDebugThread, null, 0, 5 * 60 * 1000);
    }

    private static void FreeListCheck()
    {
      // Ici debugg info
      try
      {
        IList<IciNode> nodeList = IciClientNode.Instance.Nodes;
        foreach (IciNode node in nodeList)
        {
          FreeListInfo[] freeLists = FreeListInfo.GetFrom(node);
          foreach (FreeListInfo freeList in freeLists)
          {
            Logger.Internal.LogDebugMessage(GetFriendlyIciNodeName(node), "FreeListInfo: Name = {0}, Size = {1}, Used = {2}, Items = {3} bytes", freeList.ListName, freeList.ListSize, freeList.UsedSize, freeList.ItemSize);
          }
        }
      }
      catch (Exception ex)
      {
        Logger.Internal.LogException(ex);
      }
    }

    private static void IciDebugThread(object obj)
    {
      FreeListCheck();
    }

    private Timer _debugTimer;
  }
}
