/*
 * Manages one machine's paint process. The constructor subscribes to controller connection events
 * and replica file events, then starts a background worker that waits for the controller's data
 * server, registers option objects from the controller's option strings, reads the brush map type,
 * sets the initialized flag and raises PaintProcessInitialized. Most sub-services are created on
 * first property read, but only after that flag is set, and each is built under its own lock
 * object. Replica changes empty the cached module list so that the next read rebuilds it. Dispose
 * stops the wait loop, releases options, paint commands and programs, and detaches the handlers.
 */
using System;
using System.Collections;
using System.Threading;
using System.IO;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Mappings;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.JobQueue;
using DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Options.CBS;

namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint
{
  /// <summary>
  /// Each service field stays null until its property is first read. If creation throws, the
  /// exception is logged and the field stays null, so the next read tries again.
  /// </summary>
  public class Paint : IPaint
  {
    /// <summary>
    /// There is one lock object per lazily created service, so creating one service does not block
    /// readers of another. Each getter checks and assigns its field inside its own lock, which
    /// gives at most one instance per service.
    /// </summary>
    private object jobQueueLockObject = new object();
    private object conveyorLockObject = new object();
    private object materialSupplyLockObject = new object();
    private object materialChangeLockObject = new object();
    private object paintCommandsLockObject = new object();
    private object processStatusLockObject = new object();
    private object programsLockObject = new object();
    private object materialsLockObject = new object();
    private object _optionCodesLockObject = new object();
    private object segmentMappingLockObject = new object();
    private PluginAPI.Process.Options _options = new PluginAPI.Process.Options();
    /// <summary>
    /// Dispose clears this flag so that the startup wait loop in InitializePaintProcess can stop
    /// polling.
    /// </summary>
    private bool _isRunning = true;
    /// <summary>
    /// Holds the cached module wrappers, and the list itself serves as their lock. The replica
    /// event handlers empty it, and the next Modules read refills it.
    /// </summary>
    private List<IModule> _modules = new List<IModule>();
    private BrushMapType _brushMapType;
    private BrushTableIndexMapping _brushTableIndexMapping;
    /// <summary>
    /// Starts true, so the first connected=true event does not re-read the brush map type. Only a
    /// reconnect after a false event re-reads it.
    /// </summary>
    private bool _connectedBefore = true;
    private AliasMapping _aliasMapping;
    private IMachine _machine;
    private IJobQueue _jobQueue;
    private Conveyor _conveyor;
    private MaterialSupply _materialSupply;
    private IMaterialChange _materialChange;
    private IPaintCommands _paintCommands;
    private IProcessStatus _processStatus;
    private ProgramSegmentsMapping _programSegmentsMapping;
    /// <summary>
    /// The background worker sets this once options and the brush map type are ready. While it is
    /// false, the gated service getters return null.
    /// </summary>
    private bool _initialized;
    private Programs _programs;
    private Materials _materials;
    private OptionCodes _optionCodes;
    private IProcessConfig _processConfig = null;

    public Paint(IMachine machine)
    {
      this._machine = machine;
      // The handlers are attached before the worker starts, so replica changes during startup
      // already clear the module cache.
      this._machine.Controller.ConnectionChanged += new PluginAPI.Controllers.ConnectionChangedEventHandler(this.Controller_ConnectionChanged);
      this._machine.Controller.Replica.CacheInvalidate += new EventHandler<ReplicaCacheInvalidatedEventArgs>(this.Replica_CacheInvalidate);
      this._machine.Controller.Replica.FileChanged += new EventHandler<FileChangedEventArgs>(this.Replica_FileChanged);
      // Returns at once; the actual setup runs on a thread-pool thread.
      this.InitializePaintProcess(machine);
    }

    private void Replica_FileChanged(object sender, FileChangedEventArgs e)
    {
      // Any replica file change drops every cached module, so the next Modules read rescans the
      // programs folder.
      lock (this._modules)
        this._modules.Clear();
    }

    private void Replica_CacheInvalidate(object sender, ReplicaCacheInvalidatedEventArgs e)
    {
      // Invalidating the replica cache has the same effect: the module list is emptied and rebuilt
      // on the next read.
      lock (this._modules)
        this._modules.Clear();
    }

    private void Controller_ConnectionChanged(IController controller, bool connected)
    {
      // Only a change from disconnected to connected re-reads the brush map type. For example,
      // false then true triggers it, while two true events in a row do nothing after the first.
      if (connected && !this._connectedBefore)
        this.GetBrushMapType();
      this._connectedBefore = connected;
    }

    public bool Initialized
    {
      get
      {
        return this._initialized;
      }
    }

    public IProgramSegmentsMapping ProgramSegmentsMapping
    {
      get
      {
        // Created once under its lock and, unlike most services, not gated on the initialized
        // flag.
        lock (this.segmentMappingLockObject)
        {
          if (this._programSegmentsMapping == null)
            this._programSegmentsMapping = new ProgramSegmentsMapping(this._machine);
        }
        return this._programSegmentsMapping;
      }
    }

    public IProcessConfig ProcessConfig
    {
      get
      {
        // Created on first read through the machine's service lookup. If that throws, the
        // exception is logged, null is returned and the next read tries again. Several getters
        // below read their paths through this property.
        if (_processConfig == null)
        {
          try
          {
            var timeBefore = DateTime.Now;
            Logger.Internal.LogMessage(Severity.Debug, _machine.Name, "Creating ControllerConfig");
            _processConfig = _machine.GetService<IProcessConfig>(this);
            Logger.Internal.LogInformationMessage("Paint", "Config create time: " + DateTime.Now.Subtract(timeBefore).TotalMilliseconds + "ms");
          }
          catch (Exception e)
          {
            Logger.Internal.LogException(e);
          }
        }

        return _processConfig;
      }
    }

    internal IMachine Machine
    {
      get
      {
        return this._machine;
      }
    }

    public IList<IApplicator> Applicators
    {
      get
      {
        if (this._machine.IPS != null)
          return this._machine.IPS.Applicators;
        return null;
      }
    }

    public IConveyor Conveyor
    {
      get
      {
        lock (this.conveyorLockObject)
        {
          // Returns null before initialization finishes. Once initialized, the first read creates
          // the conveyor and logs the creation time in milliseconds.
          if (this._conveyor == null && this._initialized)
          {
            try
            {
              DateTime timeBefore = DateTime.Now;
              Logger.Internal.LogMessage(Severity.Debug, this._machine.Name, "Creating Conveyor");
              this._conveyor = new Conveyor(this._machine);
              Logger.Internal.LogInformationMessage("Paint", "Conveyor create time: " + DateTime.Now.Subtract(timeBefore).TotalMilliseconds + "ms");
            }
            catch (Exception ex)
            {
              Logger.Internal.LogException(ex);
            }
          }
        }
        return this._conveyor;
      }
    }

    public IJobQueue JobQueue
    {
      get
      {
        lock (this.jobQueueLockObject)
        {
          // Same pattern as the conveyor: null before initialization, and the job queue is
          // resolved from the machine's services on the first later read.
          if (this._jobQueue == null && this._initialized)
          {
            try
            {
              DateTime timeBefore = DateTime.Now;
              Logger.Internal.LogMessage(Severity.Debug, this._machine.Name, "Creating JobQueue");
              this._jobQueue = this._machine.GetService<IJobQueue>(this);
              Logger.Internal.LogInformationMessage("Paint", "JobQueue create time: " + DateTime.Now.Subtract(timeBefore).TotalMilliseconds + "ms");
            }
            catch (Exception ex)
            {
              Logger.Internal.LogException(ex);
            }
          }
        }
        return this._jobQueue;
      }
    }

    public IMaterialSupply MaterialSupply
    {
      get
      {
        lock (this.materialSupplyLockObject)
        {
          // The material supply receives both the machine and this process, which it can use to
          // reach the other services.
          if (this._materialSupply == null && this._initialized)
          {
            try
            {
              DateTime timeBefore = DateTime.Now;
              Logger.Internal.LogMessage(Severity.Debug, this._machine.Name, "Creating MaterialSupply");
              this._materialSupply = new MaterialSupply(this._machine, this);
              Logger.Internal.LogInformationMessage("Paint", "MaterialSupply create time: " + DateTime.Now.Subtract(timeBefore).TotalMilliseconds + "ms");
            }
            catch (Exception ex)
            {
              Logger.Internal.LogException(ex);
            }
          }
        }
        return this._materialSupply;
      }
    }

    public IMaterialChange MaterialChange
    {
      get
      {
        lock (this.materialChangeLockObject)
        {
          if (this._materialChange == null && this._initialized)
          {
            try
            {
              // Material change is only created when the config names a material change path;
              // otherwise this property keeps returning null. A null ProcessConfig makes this line
              // throw, and the exception is logged.
              if (this.ProcessConfig.MaterialChangePath != null)
              {
                DateTime timeBefore = DateTime.Now;
                Logger.Internal.LogMessage(Severity.Debug, this._machine.Name, "Creating MaterialChange");
                this._materialChange = this._machine.GetService<IMaterialChange>(this);
                Logger.Internal.LogInformationMessage("Paint", "MaterialChange create time: " + DateTime.Now.Subtract(timeBefore).TotalMilliseconds + "ms");
              }
            }
            catch (Exception ex)
            {
              Logger.Internal.LogException(ex);
            }
          }
        }
        return this._materialChange;
      }
    }

    public IPaintCommands PaintCommands
    {
      get
      {
        lock (this.paintCommandsLockObject)
        {
          // Paint commands are the only gated service that Dispose releases, so this field is also
          // checked there.
          if (this._paintCommands == null && this._initialized)
          {
            try
            {
              DateTime timeBefore = DateTime.Now;
              Logger.Internal.LogMessage(Severity.Debug, this._machine.Name, "Creating PaintCommands");
              this._paintCommands = this._machine.GetService<IPaintCommands>(this);
              Logger.Internal.LogInformationMessage("Paint", "PaintCommands create time: " + DateTime.Now.Subtract(timeBefore).TotalMilliseconds + "ms");
            }
            catch (Exception ex)
            {
              Logger.Internal.LogException(ex);
            }
          }
        }
        return this._paintCommands;
      }
    }

    public IProcessStatus ProcessStatus
    {
      get
      {
        lock (this.processStatusLockObject)
        {
          // Unlike the other gated getters, no creation time is logged here.
          if (this._processStatus == null && this._initialized)
          {
            try
            {
              this._processStatus = this._machine.GetService<IProcessStatus>(this);
            }
            catch (Exception ex)
            {
              Logger.Internal.LogException(ex);
            }
          }
        }
        return this._processStatus;
      }
    }

    public IMaterials Materials
    {
      get
      {
        lock (this.materialsLockObject)
        {
          // Materials, option codes and programs do not wait for initialization and are created as
          // soon as they are read.
          if (this._materials == null)
          {
            try
            {
              var timeBefore = DateTime.Now;
              Logger.Internal.LogMessage(Severity.Debug, this._machine.Name, "Creating Materials");
              this._materials = new Materials(this);
              Logger.Internal.LogInformationMessage("Paint", "Materials create time: " + DateTime.Now.Subtract(timeBefore).TotalMilliseconds + "ms");
            }
            catch (Exception ex)
            {
              Logger.Internal.LogException(ex);
            }
          }
        }
        return this._materials;
      }
    }

    public IOptionCodes OptionCodes
    {
      get
      {
        lock (this._optionCodesLockObject)
        {
          if (this._optionCodes == null)
          {
            try
            {
              var timeBefore = DateTime.Now;
              Logger.Internal.LogMessage(Severity.Debug, this._machine.Name, "Creating OptionCodes");
              this._optionCodes = new OptionCodes(this);
              Logger.Internal.LogInformationMessage("Paint", "OptionCodes create time: " + DateTime.Now.Subtract(timeBefore).TotalMilliseconds + "ms");
            }
            catch (Exception ex)
            {
              Logger.Internal.LogException(ex);
            }
          }
        }
        return this._optionCodes;
      }
    }

    public IPrograms Programs
    {
      get
      {
        lock (this.programsLockObject)
        {
          if (this._programs == null)
          {
            try
            {
              var timeBefore = DateTime.Now;
              Logger.Internal.LogMessage(Severity.Debug, this._machine.Name, "Creating Programs");
              this._programs = new Programs(this._machine, this);
              Logger.Internal.LogInformationMessage("Paint", "Programs create time: " + DateTime.Now.Subtract(timeBefore).TotalMilliseconds + "ms");
            }
            catch (Exception ex)
            {
              Logger.Internal.LogException(ex);
            }
          }
        }
        return this._programs;
      }
    }

    public List<IModule> Modules
    {
      get
      {
        lock (this._modules)
        {
          // An empty list means the cache was cleared or never filled. It is rebuilt from every
          // .mod file under the programs path, including subfolders. If the scan throws part way
          // through, the modules already added stay, and because the list is no longer empty it is
          // not rescanned until it is cleared again.
          if (this._modules.Count == 0)
          {
            try
            {
              var programsPath = ProcessConfig.ProgramsPath;
              var files = _machine.Controller.Replica.GetFiles(programsPath, "*.mod", SearchOption.AllDirectories);
              foreach (IFile file in files)
              {
                this._modules.Add(new Module(file));
              }
            }
            catch (Exception e)
            {
              Logger.Internal.LogException(e);
            }
          }
          // The shared list instance is returned, and callers read it outside this lock.
          return this._modules;
        }
      }
    }

    public PluginAPI.Process.Options Options
    {
      get
      {
        return this._options;
      }
    }

    public T GetOption<T>()
    {
      // Indexes the option collection by typeof(T) and casts the result to T.
      return (T) this.Options[typeof (T)];
    }

    public IAliasMapping AliasMapping
    {
      get
      {
        // Built once from the current ProcessConfig and then reused.
        if (this._aliasMapping == null)
          this._aliasMapping = new AliasMapping(this._machine, this.ProcessConfig);
        return this._aliasMapping;
      }
    }

    public event PaintProcessInializedDelegate PaintProcessInitialized;

    private void InitializePaintProcess(IMachine machine)
    {
      // Running on a thread-pool thread lets the constructor return at once. As a result,
      // PaintProcessInitialized is raised on this worker thread, not on the creating thread.
      ThreadPool.QueueUserWorkItem(obj =>
      {
        Logger.Internal.LogMessage(Severity.Info, machine.Name, "Creating Paint Process...");
        machine.WaitForControllerReady();
        // Polls every 500 ms until both the controller and its data server exist, or until Dispose
        // clears _isRunning.
        while (this._isRunning && (this._machine.Controller == null || this._machine.Controller.DataServer == null))
          Thread.Sleep(500);
        if (this._machine.Controller.DataServer == null)
          Logger.Internal.LogMessage(Severity.Warning, machine.Name, "Controller Server was not initialized");
        // Options and the brush map type are set before _initialized, so the gated getters only
        // run against a completed setup.
        this.AddOptions();
        // The brush table mapping is created here only when the machine has IPS; otherwise the
        // BrushTableIndexMapping property creates it on first read.
        if (this._machine.IPS != null)
          this._brushTableIndexMapping = new BrushTableIndexMapping(this._machine.IPS);
        this.GetBrushMapType();
        this._initialized = true;
        Logger.Internal.LogMessage(Severity.Debug, this._machine.Name, "Paint Process ready to be created");
        if (this.PaintProcessInitialized != null)
          this.PaintProcessInitialized(this);
      });
    }

    private void GetBrushMapType()
    {
      try
      {
        string mapTypeName = this.ProcessConfig.BrushMapType;
        Logger.Internal.LogDebugMessage(this._machine.Name, "BrushMapType = {0}", new object[1]{ mapTypeName});
        // Matching is case-insensitive through ToLower. For example, "AdvProgMtrl" selects
        // BrushMapType.AdvProgMtrl, and an unrecognised name leaves the previous value. A null
        // name or config throws, which is logged together with an operator error.
        switch (mapTypeName.ToLower())
        {
          case "material":
            this._brushMapType = BrushMapType.Material;
            break;
          case "program":
            this._brushMapType = BrushMapType.Program;
            break;
          case "option":
            this._brushMapType = BrushMapType.Option;
            break;
          case "advprogmtrl":
            this._brushMapType = BrushMapType.AdvProgMtrl;
            break;
          case "advprogoption":
            this._brushMapType = BrushMapType.AdvProgOption;
            break;
          case "advmtrloption":
            this._brushMapType = BrushMapType.AdvMtrlOption;
            break;
        }
      }
      catch (Exception ex)
      {
        Logger.Internal.LogException(ex);
        Logger.Operator.LogErrorMessage(this._machine.Name, "Unable to read BrushMapType in kernel.xml");
      }
    }

    private void AddOptions()
    {
      if (this._machine == null || this._machine.Controller == null)
        return;

      foreach (var option in this._machine.Controller.Options)
      {
        // Both spellings match. An entry that also contains "II", such as "Compact CBS II", gets
        // GlobalCBS, and other matches get CBS. The IsOptionAdded check skips the add when an
        // option assignable to ICBS is already registered.
        if (option.Contains("Compact CBS") || option.Contains("CompactCBS"))
        {
          if (!IsOptionAdded(typeof(PluginAPI.Process.Paint.Options.CBS.ICBS)))
          {
            if (option.Contains("II"))
            {
              Options.Add(new GlobalCBS(_machine, this));
            }
            else
            {
              Options.Add(new Options.CBS.CBS(_machine, this));
            }
          }
        }
        // Flex Shield is added only while no option assignable to IFlexShield is registered yet.
        if (option.Contains("Flex Shield"))
        {
          if (!IsOptionAdded(typeof(PluginAPI.Process.Paint.Options.FlexShield.IFlexShield)))
          {
            Options.Add(new Options.FlexShield.FlexShield(_machine, this));
          }
        }
      }
    }

    private bool IsOptionAdded(Type optionType)
    {
      // Linear scan that returns true when any registered option's runtime type is the given type
      // or implements or derives from it.
      foreach (PluginAPI.Process.IOption option in this.Options)
      {
        if (optionType.IsAssignableFrom(option.GetType()))
          return true;
      }
      return false;
    }

    internal IFile GetFile(string path)
    {
      // If the first lookup returns null, the replica is asked a second time; the result can still
      // be null.
      IFile file = this._machine.Controller.Replica.GetFile(path);
      if (file == null)
        file = this._machine.Controller.Replica.GetFile(path);
      return file;
    }

    public string Description
    {
      get
      {
        return "IRC5 Paint related functionality";
      }
    }

    public void Dispose()
    {
      // Clearing this first lets a startup loop that is still waiting exit on its next 500 ms
      // check.
      this._isRunning = false;
      foreach (PluginAPI.Process.IOption option in this.Options)
        option.Dispose();
      if (this._paintCommands != null)
        this._paintCommands.Dispose();
      // Removal uses new delegates for the same method and target, which .NET treats as equal, so
      // the handlers added in the constructor are detached.
      this._machine.Controller.ConnectionChanged -= new PluginAPI.Controllers.ConnectionChangedEventHandler(this.Controller_ConnectionChanged);
      this._machine.Controller.Replica.CacheInvalidate -= new EventHandler<ReplicaCacheInvalidatedEventArgs>(this.Replica_CacheInvalidate);
      this._machine.Controller.Replica.FileChanged -= new EventHandler<FileChangedEventArgs>(this.Replica_FileChanged);
      if (this._programs != null)
        this._programs.Dispose();
    }

    public string ProgramsPath
    {
      get
      {
        // Reads through ProcessConfig, so a null config makes this throw.
        return this.ProcessConfig.ProgramsPath;
      }
    }

    public BrushMapType BrushMapType
    {
      get
      {
        // Holds the enum's default value until GetBrushMapType matches a name.
        return this._brushMapType;
      }
    }

    public IBrushTableIndexMapping BrushTableIndexMapping
    {
      get
      {
        // Created here on demand when initialization did not create it because IPS was null.
        if (this._brushTableIndexMapping == null)
          this._brushTableIndexMapping = new BrushTableIndexMapping(this._machine.IPS);
        return this._brushTableIndexMapping;
      }
    }
  }
}
