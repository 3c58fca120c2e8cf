/*
 * Exposes one IRC5 controller as a data server. Browsing lists IO signals, persistent RAPID
 * symbols and a fixed set of System tags. Groups created through AddServerGroup turn tag names
 * into tag objects through FindOrCreateTag, where the first dotted segment of a name (IO, Rapid or
 * System) picks the kind of tag. IO signals and RAPID data fetched from the controller are kept
 * once per name in a shared reference-counted list, so tags in several groups reuse one controller
 * object until the last user releases it. The group list and that shared list are each guarded by
 * locking the list itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Server
{
  public class RABServer : DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.DataServerBase
  {
    /// <summary>
    /// These are the names of the System tags. BrowseTags and CreateSystemTag write the same
    /// strings out literally, so a change to a name has to be made in both of those places as well.
    /// </summary>
    private const string SYSTEM_CONTROLLER_DATETIME = "System.Controller.DateTime";
    private const string SYSTEM_CONTROLLER_EXECUTIONSTATE = "System.Controller.ExecutionState";
    private const string SYSTEM_CONTROLLER_RUNLEVEL = "System.Controller.RunLevel";
    private const string SYSTEM_CONTROLLER_SOCKETCOMMAND = "System.Controller.SocketCommand";
    internal const string SYSTEM_CONTROLLER_SOCKETCOMMANDRESULT = "System.Controller.SocketCommandResult";
    private const string SYSTEM_CONTROLLER_STATE = "System.Controller.State";
    private const string SYSTEM_CONTROLLER_VERSION = "System.Controller.Version";
    private const string SYSTEM_MOTION_XPOSITION = "System.Motion.XPosition";
    private const string SYSTEM_MOTION_YPOSITION = "System.Motion.YPosition";
    private const string SYSTEM_MOTION_ZPOSITION = "System.Motion.ZPosition";
    private const string SYSTEM_MOTION_JOINTPOSITION = "System.Motion.JointPosition";
    private const string SYSTEM_MOTION_LINEARPOSITION = "System.Motion.LinearPosition";
    private const string SYSTEM_MOTION_ROBOTPOSITION = "System.Motion.RobotPosition";
    private const string SYSTEM_MOTION_SPEEDRATIO = "System.Motion.SpeedRatio";
    /// <summary>
    /// Created lazily by GetSocketCommandResult and then returned for every request of that name,
    /// so all groups share this one instance.
    /// </summary>
    private SocketCommandResultVariable _socketCommandResultVariable;
    /// <summary>
    /// The same lazy single instance for the SocketCommand tag, created by GetSocketCommandTag.
    /// </summary>
    private SocketCommandVariable _socketCommandVariable;
    /// <summary>
    /// Holds the groups created by AddServerGroup; it is locked during add, remove, count and
    /// dispose.
    /// </summary>
    private List<RABServerGroup> _groups = new List<RABServerGroup>();
    internal IRC5Controller _IRC5Controller;
    /// <summary>
    /// Holds one entry per IO signal or RAPID data name in use, each with a use count; see
    /// GetIoSignal, GetRapidData and RemoveSignal.
    /// </summary>
    private List<SignalTags> _tags = new List<SignalTags>();
    /// <summary>
    /// Built on the first connected browse and reused afterwards: a block search for persistent
    /// symbols.
    /// </summary>
    private DRAVEVIO.Robotics.Controllers.RapidDomain.RapidSymbolSearchProperties _rapidSymbolSearchProperties;
    /// <summary>
    /// Overwritten for each task while browsing, so after a browse it holds the modules of the last
    /// task visited.
    /// </summary>
    private DRAVEVIO.Robotics.Controllers.RapidDomain.Module[] _modules;
    private bool disposed;

    /// <summary>
    /// The server name is "IRC5_" followed by the controller's IP address, and that address is also
    /// passed as the last three base arguments.
    /// </summary>
    public RABServer(IRC5Controller controller)
      : base("IRC5/RAB", "IRC5_" + controller.IPAddress, controller.IPAddress, controller.IPAddress, controller.IPAddress)
    {
      this._IRC5Controller = controller;
    }

    /// <summary>
    /// Reports each tag through OnTagFound as it is found, then the whole list through
    /// OnTagSearchComplete, which is always given Success. When connected, IO signals, RAPID
    /// symbols and System tags are gathered in three separate try blocks, so a failure in one still
    /// lets the others run. When disconnected, the controller cache's DataAccessTags are reported
    /// instead. Either callback may be null.
    /// </summary>
    public override void BrowseTags(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.TagFound OnTagFound, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.TagSearchComplete OnTagSearchComplete)
    {
      List<DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.TagMetadata> tags = new List<DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.TagMetadata>();
      if (this._IRC5Controller.Connected)
      {
        try
        {
          foreach (DRAVEVIO.Robotics.Controllers.IOSystemDomain.IOFilterTypes type in Enum.GetValues(typeof (DRAVEVIO.Robotics.Controllers.IOSystemDomain.IOFilterTypes)))
          {
            // The All filter is skipped, and every other filter type is queried on its own, with
            // its signals named under that type.
            if (type != DRAVEVIO.Robotics.Controllers.IOSystemDomain.IOFilterTypes.All)
            {
              DRAVEVIO.Robotics.Controllers.IOSystemDomain.SignalCollection signals = this._IRC5Controller._capiController.IOSystem.GetSignals(type);
              if (signals != null)
              {
                foreach (DRAVEVIO.Robotics.Controllers.IOSystemDomain.Signal signal in (System.Collections.CollectionBase) signals)
                {
                  // For example, filter type F and signal s give "IO.F.s". A signal returned by
                  // two filter types is listed under both paths.
                  string tagPath = "IO." + type + "." + signal.Name;
                  // The tag type is taken from the signal, not the System default used by the
                  // three-argument overload.
                  this.AddTagName(tagPath, tags, IOSignal.GetSignalType(signal), OnTagFound);
                }
              }
              else
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogMessage(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity.Error, this.Name, "Unable to find any IO signals on the system (" + this.IPAddress + ")");
            }
          }
        }
        catch (Exception ex)
        {
          // Any exception ends the rest of the IO listing but does not stop the RAPID or System
          // sections.
          DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(ex);
          DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogMessage(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity.Error, this.Name, "Failed to get IOSignals from controller (" + this.IPAddress + ") - " + ex.Message);
        }
        try
        {
          if (this._rapidSymbolSearchProperties == null)
          {
            this._rapidSymbolSearchProperties = DRAVEVIO.Robotics.Controllers.RapidDomain.RapidSymbolSearchProperties.CreateDefault();
            this._rapidSymbolSearchProperties.SearchMethod = DRAVEVIO.Robotics.Controllers.RapidDomain.SymbolSearchMethod.Block;
            this._rapidSymbolSearchProperties.Types = DRAVEVIO.Robotics.Controllers.RapidDomain.SymbolTypes.Persistent;
          }
          DRAVEVIO.Robotics.Controllers.RapidDomain.Task[] tasks = this._IRC5Controller._capiController.Rapid.GetTasks();
          foreach (DRAVEVIO.Robotics.Controllers.RapidDomain.Task task in tasks)
          {
            this._modules = task.GetModules();
            foreach (DRAVEVIO.Robotics.Controllers.RapidDomain.Module module in this._modules)
            {
              // Every module of every task is searched with the same properties.
              DRAVEVIO.Robotics.Controllers.RapidDomain.RapidSymbol[] symbols = module.SearchRapidSymbol(this._rapidSymbolSearchProperties, string.Empty, string.Empty);
              foreach (DRAVEVIO.Robotics.Controllers.RapidDomain.RapidSymbol rapidSymbol in symbols)
              {
                // For example, task T, module M and symbol v give "Rapid.T.M.v"; FindOrCreateTag
                // later routes this prefix to RapidVariable.
                string tagPath = "Rapid." + task.Name + "." + module.Name + "." + rapidSymbol.Name;
                this.AddTagName(tagPath, tags, OnTagFound);
              }
            }
          }
        }
        catch (Exception ex)
        {
          // A failure here is only logged and ends the RAPID listing early; tags already added
          // stay in the list.
          DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(ex);
        }
        try
        {
          // System tags are listed without asking the controller; FindOrCreateTag accepts exactly
          // these spellings.
          this.AddTagName("System.Controller.DateTime", tags, OnTagFound);
          this.AddTagName("System.Controller.ExecutionState", tags, OnTagFound);
          this.AddTagName("System.Controller.RunLevel", tags, OnTagFound);
          this.AddTagName("System.Controller.SocketCommand", tags, OnTagFound);
          this.AddTagName("System.Controller.SocketCommandResult", tags, OnTagFound);
          this.AddTagName("System.Controller.State", tags, OnTagFound);
          this.AddTagName("System.Controller.Version", tags, OnTagFound);
          this.AddTagName("System.Motion.XPosition", tags, OnTagFound);
          this.AddTagName("System.Motion.YPosition", tags, OnTagFound);
          this.AddTagName("System.Motion.ZPosition", tags, OnTagFound);
          this.AddTagName("System.Motion.JointPosition", tags, OnTagFound);
          this.AddTagName("System.Motion.LinearPosition", tags, OnTagFound);
          this.AddTagName("System.Motion.RobotPosition", tags, OnTagFound);
          this.AddTagName("System.Motion.SpeedRatio", tags, OnTagFound);
        }
        catch (Exception)
        {
        }
      }
      else
      {
        // The cached entries are passed to OnTagFound one by one, just as live tags are.
        tags = Enumerable.ToList<DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.TagMetadata>((IEnumerable<DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.TagMetadata>) this._IRC5Controller.Cache.DataAccessTags);
        if (OnTagFound != null)
        {
          foreach (DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.TagMetadata tagMetadata in tags)
            OnTagFound(this, tagMetadata);
        }
      }
      if (OnTagSearchComplete == null)
        return;
      OnTagSearchComplete(this, tags, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.SearchResult.Success);
    }

    /// <summary>
    /// An empty or null name throws. A duplicate name, compared ignoring case, only raises an Info
    /// alarm; the new group is still created and added, so several groups can share one name.
    /// </summary>
    public override DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.IDataServerGroup AddServerGroup(string groupName)
    {
      if (string.IsNullOrEmpty(groupName))
        throw new ArgumentNullException("GroupName");
      lock (this._groups)
      {
        foreach (RABServerGroup rabServerGroup in this._groups)
        {
          if (string.Compare(rabServerGroup.Name, groupName, true) == 0)
          {
            this.FireOnAlarmMessage(DateTime.Now, this.Name, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity.Info, "Duplicated group name : " + groupName);
            break;
          }
        }
        RABServerGroup newGroup = new RABServerGroup(this, groupName);
        this._groups.Add(newGroup);
        return newGroup;
      }
    }

    /// <summary>
    /// A group that is not a RABServerGroup makes the cast throw InvalidCastException. An unknown
    /// group is ignored; a known one is disposed and then removed, both under the list lock.
    /// </summary>
    public override void RemoveServerGroup(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.IDataServerGroup group)
    {
      if (group == null)
        throw new ArgumentNullException("group");
      RABServerGroup rabServerGroup = (RABServerGroup) group;
      lock (this._groups)
      {
        if (!this._groups.Contains(rabServerGroup))
          return;
        rabServerGroup.Dispose();
        this._groups.Remove(rabServerGroup);
      }
    }

    /// <summary>
    /// With onlyActive false every group is counted; with true only groups whose Active is set are
    /// counted.
    /// </summary>
    public override int GetNumberOfGroups(bool onlyActive)
    {
      lock (this._groups)
      {
        if (!onlyActive)
          return this._groups.Count;
        int activeCount = 0;
        foreach (RABServerGroup rabServerGroup in this._groups)
        {
          if (rabServerGroup.Active)
            ++activeCount;
        }
        return activeCount;
      }
    }

    /// <summary>
    /// Counts entries in the shared IO/RAPID list, not tags in groups: a signal used by two groups
    /// counts once, and System tags are not counted at all.
    /// </summary>
    public override int GetNumberOfTags(bool onlyActive)
    {
      lock (this._tags)
        return this._tags.Count;
    }

    public override DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.ServerState DataAccessStatus
    {
      get
      {
        // Read from the controller's Connected flag on every access.
        return this._IRC5Controller.Connected ? DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.ServerState.Connected : DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.ServerState.Disconnected;
      }
    }

    public override DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.ServerState AlarmStatus
    {
      get
      {
        return this.DataAccessStatus;
      }
    }

    /// <summary>
    /// Used for System and RAPID paths, which are typed TagType.System.
    /// </summary>
    private void AddTagName(string tagPath, List<DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.TagMetadata> tags, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.TagFound OnTagFound)
    {
      this.AddTagName(tagPath, tags, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.TagType.System, OnTagFound);
    }

    private void AddTagName(string tagPath, List<DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.TagMetadata> tags, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.TagType type, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.TagFound OnTagFound)
    {
      // The list and the callback each receive their own TagMetadata instance.
      tags.Add(new DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.TagMetadata(tagPath, type));
      if (OnTagFound == null)
        return;
      OnTagFound(this, new DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.TagMetadata(tagPath, type));
    }

    /// <summary>
    /// Returns a new tag on every call except for the two socket-command tags. The prefix before
    /// the first dot is matched ignoring case, so "rapid.T.M.v" gives a RapidVariable; an unknown
    /// prefix yields null. Creation time is logged at debug level. RABServerGroup.AddTag calls this
    /// while holding the server lock.
    /// </summary>
    internal RABServerTag FindOrCreateTag(string name)
    {
      DateTime now = DateTime.Now;
      RABServerTag rabServerTag = null;
      string[] nameParts = name.Split('.');
      if (nameParts.Length > 0)
      {
        switch (nameParts[0].ToUpper())
        {
          case "IO":
            rabServerTag = new IOSignal(this, name);
            break;
          case "RAPID":
            rabServerTag = new RapidVariable(this, name);
            break;
          case "SYSTEM":
            rabServerTag = this.CreateSystemTag(name);
            break;
        }
      }
      DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogDebugMessage(this.Name, DateTime.Now.Subtract(now).TotalMilliseconds + " msec to create tag: " + name);
      return rabServerTag;
    }

    /// <summary>
    /// Matching here is exact and case-sensitive, so "System.controller.state" passes the prefix
    /// check in FindOrCreateTag but returns null; an unlisted System name also gives null.
    /// </summary>
    private SystemVariable CreateSystemTag(string name)
    {
      SystemVariable systemVariable = null;
      string key = name;
      if (key != null)
      {
        switch (key)
        {
          case "System.Controller.DateTime":
            systemVariable = new DateTimeVariable(this, "System.Controller.DateTime");
            break;
          case "System.Controller.ExecutionState":
            systemVariable = new ExecutionStateVariable(this, "System.Controller.ExecutionState");
            break;
          case "System.Controller.RunLevel":
            systemVariable = new RunLevelVariable(this, "System.Controller.RunLevel");
            break;
          case "System.Controller.SocketCommand":
            // The two socket-command names return shared single instances; every other name gets a
            // new object on each call.
            systemVariable = this.GetSocketCommandTag();
            break;
          case "System.Controller.SocketCommandResult":
            systemVariable = this.GetSocketCommandResult();
            break;
          case "System.Controller.State":
            systemVariable = new StateVariable(this, "System.Controller.State");
            break;
          case "System.Controller.Version":
            systemVariable = new VersionVariable(this, "System.Controller.Version");
            break;
          case "System.Motion.XPosition":
            systemVariable = new XPositionVariable(this, "System.Motion.XPosition");
            break;
          case "System.Motion.YPosition":
            systemVariable = new YPositionVariable(this, "System.Motion.YPosition");
            break;
          case "System.Motion.ZPosition":
            systemVariable = new ZPositionVariable(this, "System.Motion.ZPosition");
            break;
          case "System.Motion.JointPosition":
            systemVariable = new JointPositionVariable(this, "System.Motion.JointPosition");
            break;
          case "System.Motion.LinearPosition":
            systemVariable = new LinearPositionVariable(this, "System.Motion.LinearPosition");
            break;
          case "System.Motion.RobotPosition":
            systemVariable = new RobotPositionVariable(this, "System.Motion.RobotPosition");
            break;
          case "System.Motion.SpeedRatio":
            systemVariable = new SpeedRatioVariable(this, "System.Motion.SpeedRatio");
            break;
        }
      }
      return systemVariable;
    }

    private SystemVariable GetSocketCommandResult()
    {
      if (this._socketCommandResultVariable != null)
        return this._socketCommandResultVariable;
      this._socketCommandResultVariable = new SocketCommandResultVariable(this, "System.Controller.SocketCommandResult");
      return this._socketCommandResultVariable;
    }

    private SystemVariable GetSocketCommandTag()
    {
      if (this._socketCommandVariable == null)
        this._socketCommandVariable = new SocketCommandVariable(this, "System.Controller.SocketCommand");
      return this._socketCommandVariable;
    }

    /// <summary>
    /// Disposes every group but leaves them in the list. Once disposed is set, later calls do
    /// nothing.
    /// </summary>
    public override void Dispose(bool disposing)
    {
      if (this.disposed)
        return;
      if (disposing)
      {
        lock (this._groups)
        {
          foreach (RABServerGroup rabServerGroup in this._groups)
            rabServerGroup.Dispose();
        }
      }
      this.disposed = true;
    }

    /// <summary>
    /// Adds one use on every connected call. The first call for a name fetches the signal from the
    /// controller; later calls with the same name, matched ignoring case, reuse it. When
    /// disconnected it returns null without counting a use. Each counted call needs a matching
    /// RemoveSignal.
    /// </summary>
    internal DRAVEVIO.Robotics.Controllers.IOSystemDomain.Signal GetIoSignal(string signalName)
    {
      if (!this._IRC5Controller.Connected)
        return null;
      lock (this._tags)
      {
        SignalTags signalTags = Enumerable.FirstOrDefault<SignalTags>(Enumerable.Where<SignalTags>((IEnumerable<SignalTags>) this._tags, (Func<SignalTags, bool>) (x => x.SignalName.Equals(signalName, StringComparison.InvariantCultureIgnoreCase))));
        if (signalTags == null)
        {
          DRAVEVIO.Robotics.Controllers.IOSystemDomain.Signal signal = this._IRC5Controller._capiController.IOSystem.GetSignal(signalName);
          // A new entry starts at 0 and is raised to 1 just below, so new and existing entries are
          // counted the same way.
          signalTags = new SignalTags()
          {
            SignalName = signalName,
            Count = 0,
            Tag = signal
          };
          this._tags.Add(signalTags);
        }
        ++signalTags.Count;
        // The as cast gives null if the entry under this name holds something other than a Signal.
        return signalTags.Tag as DRAVEVIO.Robotics.Controllers.IOSystemDomain.Signal;
      }
    }

    /// <summary>
    /// Drops one use. For example, after two GetIoSignal calls Count is 2: the first RemoveSignal
    /// leaves 1, and the second disposes the controller object and removes the entry. Unknown names
    /// are ignored.
    /// </summary>
    internal void RemoveSignal(string signalName)
    {
      lock (this._tags)
      {
        SignalTags signalTags = Enumerable.FirstOrDefault<SignalTags>(Enumerable.Where<SignalTags>((IEnumerable<SignalTags>) this._tags, (Func<SignalTags, bool>) (x => x.SignalName.Equals(signalName, StringComparison.InvariantCultureIgnoreCase))));
        if (signalTags == null)
          return;
        --signalTags.Count;
        if (signalTags.Count != 0)
          return;
        signalTags.Tag.Dispose();
        this._tags.Remove(signalTags);
      }
    }

    /// <summary>
    /// Uses the same counting as GetIoSignal, keyed "task.module.variable" (for example "T.M.v"),
    /// and fetches the data by its three-part path on first use.
    /// </summary>
    internal DRAVEVIO.Robotics.Controllers.RapidDomain.RapidData GetRapidData(string taskName, string moduleName, string variableName)
    {
      DRAVEVIO.Robotics.Controllers.RapidDomain.RapidData rapidData;
      string signalName = string.Format("{0}.{1}.{2}", taskName, moduleName, variableName);
      if (this._IRC5Controller.Connected)
      {
        lock (this._tags)
        {
          SignalTags signalTags = Enumerable.FirstOrDefault<SignalTags>(Enumerable.Where<SignalTags>((IEnumerable<SignalTags>) this._tags, (Func<SignalTags, bool>) (x => x.SignalName.Equals(signalName, StringComparison.InvariantCultureIgnoreCase))));
          if (signalTags == null)
          {
            DRAVEVIO.Robotics.Controllers.RapidDomain.RapidData controllerData = this._IRC5Controller._capiController.Rapid.GetRapidData(new string[3]
            {
              taskName,
              moduleName,
              variableName
            });
            signalTags = new SignalTags()
            {
              SignalName = signalName,
              Count = 0,
              Tag = controllerData
            };
            this._tags.Add(signalTags);
          }
          ++signalTags.Count;
          rapidData = signalTags.Tag as DRAVEVIO.Robotics.Controllers.RapidDomain.RapidData;
        }
      }
      else
        rapidData = null;
      return rapidData;
    }

    internal void RemoveRapidData(string taskName, string moduleName, string variableName)
    {
      // Rebuilds exactly the key GetRapidData used, so the count of that same entry is lowered.
      string signalName = string.Format("{0}.{1}.{2}", taskName, moduleName, variableName);
      this.RemoveSignal(signalName);
    }
  }
}
