/*
 * Binds a view component to the data-server tags of one machine, chosen either by a global machine
 * selector or by a fixed machine name. Initialization or a selection change runs SetupServers,
 * which drops existing groups and queues SetActiveGroupPairs on the thread pool. That pass
 * resolves one ServerGroupPair per server named after '@' in each active tag, then creates a
 * server group on each resolved server and adds its tags. Servers not yet available are retried by
 * a one-shot timer, which is parked while the view is hidden. Group updates reach listeners
 * through OnDataUpdate, and the pair list doubles as the lock object for the resolve pass, tag
 * reads and visibility changes.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeConverters;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.MachineServerGroup
{
  /// <summary>
  /// MachineServerGroup
  /// </summary>
  [ControlInfo("DRAVEVIO MachineServerGroup", "Data Binding", "DRAVEVIO AS, Robotics")]
  [ToolboxBitmap(typeof (DRAVEVIO.Robotics.Paint.RobView.Controls.MachineServerGroup.MachineServerGroup), "data_replace.png")]
  public class MachineServerGroup : ComponentBase, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data.IDataSource, IMachineTypeConverterUser
  {
    /// <summary>
    /// One entry per distinct server name taken from the active tags. The list is also the Monitor
    /// lock object, and Monitor is reentrant, so methods holding it can still call
    /// FindServerGroupPair.
    /// </summary>
    private List<ServerGroupPair> _serverGroupPairs = new List<ServerGroupPair>();
    /// <summary>
    /// One slot per entry of GroupDescriptor.ActiveTags, in the same order. Slots start null and
    /// are filled once the tag's server group exists.
    /// </summary>
    private DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.IDataServerTag[] _activeTags;
    private GroupDescriptor _groupDescriptor;
    /// <summary>
    /// A single group name shared by every server; it is generated on first use and then kept.
    /// </summary>
    private string _serverGroupName;
    private IMachineSelector _machineSelector;
    private IMachine _selectedMachine;
    private string _selectedMachineName;
    /// <summary>
    /// One-shot retry for SetActiveGroupPairs, created in a resolve pass and disposed at the start
    /// of the next.
    /// </summary>
    private System.Threading.Timer _timer;
    /// <summary>
    /// Holds either the tag array or a string placeholder; FireDataUpdate casts with 'as', so a
    /// string reaches listeners as null.
    /// </summary>
    private object _value;
    private bool _alwaysActive;
    private bool _useGlobalMachineSelector = true;
    /// <summary>
    /// Shared by all instances; supplies the numeric suffix of _serverGroupName.
    /// </summary>
    private static Random _rnd = new Random();
    private GUIQueue _guiQueue;
    /// <summary>
    /// Last visibility passed to OnParentVisibleChanged; together with AlwaysActive it decides
    /// group activation and whether retries park.
    /// </summary>
    private bool _parentVisible;
    private System.ComponentModel.IContainer components;

    public MachineServerGroup()
    {
      this.InitializeComponent();
      this._guiQueue = new GUIQueue();
    }

    public MachineServerGroup(System.ComponentModel.IContainer container)
    {
      container.Add(this);
      this.InitializeComponent();
      this._guiQueue = new GUIQueue();
    }

    /// <summary>
    /// True once a machine has been assigned, whether by the selector or through MachineName.
    /// </summary>
    public bool Ready
    {
      get
      {
        return this.Machine != null;
      }
    }

    [Category("Machine")]
    [Description("This property is only used when UseGlobalMachineSelector = False.\nIt sets the machine that are going to be used for the machine signals.")]
    [DesignerVisible(true)]
    [TypeConverter(typeof (IMachineTypeConverter))]
    public string MachineName
    {
      get
      {
        return this._selectedMachineName;
      }
      // Stores the name even when no plant structure exists yet, in which case no machine is
      // assigned. If several machines share the name, the last one enumerated wins. Assigning the
      // machine does not rebuild the servers.
      set
      {
        this._selectedMachineName = value;
        try
        {
          if (this.API.PlantStructure == null)
            return;
          foreach (IMachine machine in this.API.PlantStructure.GetAllElements<IMachine>())
          {
            if (machine.Name == this._selectedMachineName)
              this.Machine = machine;
          }
        }
        catch (Exception ex)
        {
          Logger.Internal.LogException(ex);
        }
      }
    }

    [Category("Data")]
    [DesignerVisible(true)]
    [Description("Set this to false if data updates should be deactivated when the view is not visible (recommended).\nSet to true if should remain active when view is hidden.")]
    public bool AlwaysActive
    {
      get
      {
        return this._alwaysActive;
      }
      set
      {
        this._alwaysActive = value;
      }
    }

    [DesignerVisible(true)]
    [Category("Machine")]
    [Description("Set this to True if it should be possible to change machine using the machine selector.\nIf set to False, it is not possible to change machine in runmode, and the machine is then set by the MachineName property.")]
    public bool UseGlobalMachineSelector
    {
      get
      {
        return this._useGlobalMachineSelector;
      }
      set
      {
        this._useGlobalMachineSelector = value;
      }
    }

    [Category("Data")]
    [Editor(typeof (GroupDescriptorEditor), typeof (System.Drawing.Design.UITypeEditor))]
    [Description("Setup subscription to signals.")]
    [DesignerVisible(true)]
    public GroupDescriptor GroupDescriptor
    {
      get
      {
        return this._groupDescriptor;
      }
      set
      {
        this._groupDescriptor = value;
      }
    }

    /// <summary>
    /// With the global selector, the selector's current machine drives setup; otherwise servers are
    /// built for the machine already set through MachineName or Machine.
    /// </summary>
    protected override void OnInitComponent()
    {
      base.OnInitComponent();
      if (this._useGlobalMachineSelector)
        this.SetupMachineSelector();
      else
        this.SetupServers();
    }

    private void SetupMachineSelector()
    {
      if (!this.DesignMode && this._useGlobalMachineSelector)
      {
        this._machineSelector = this.API.PlantStructure.Selector.ShowMachineSelector(this);
        this._machineSelector.SelectedChangedEvent += new EventHandler<MachineSelectorEventArgs>(this._machineSelector_SelectedChangedEvent);
        // Calls the handler once with the current selection, so the component binds at once
        // instead of waiting for the first change event.
        this._machineSelector_SelectedChangedEvent(this, new MachineSelectorEventArgs(this._machineSelector.Selected));
      }
    }

    private void _machineSelector_SelectedChangedEvent(object sender, MachineSelectorEventArgs e)
    {
      if (this.NotActiveScreenAndNotAlwaysActive())
        this.Machine = null;
      this.Machine = e.Machine;
      this.SetupServers();
    }

    private bool NotActiveScreenAndNotAlwaysActive()
    {
      return !this._parentVisible && !this.AlwaysActive;
    }

    /// <summary>
    /// Replaces the tag slots with a fresh all-null array sized to the descriptor, tells listeners,
    /// drops every existing group, then resolves in the background. For example, three active tags
    /// give three null slots until their groups are created.
    /// </summary>
    private void SetupServers()
    {
      if (this.DesignMode)
        return;
      if (this._groupDescriptor != null && this._groupDescriptor.ActiveTags != null)
        this._activeTags = new IDataServerTag[this._groupDescriptor.ActiveTags.Count];
      else
        this._activeTags = null;
      this.FireTagListChanged();
      this.RemoveServers();
      if (this._selectedMachine != null)
      {
        // The resolve pass runs on the thread pool, so groups and tags appear asynchronously after
        // this method returns.
        ThreadPool.QueueUserWorkItem(new WaitCallback(this.SetActiveGroupPairs));
      }
      else
      {
        // Without a machine, listeners get a data update carrying a null tag array, because the
        // placeholder string is not an array.
        this._value = "(null)";
        this.FireDataUpdate();
      }
    }

    /// <summary>
    /// Clearing the list after removal means the next pass creates new pairs and resolves their
    /// servers again.
    /// </summary>
    private void RemoveServers()
    {
      bool lockTaken = false;
      try
      {
        Monitor.Enter(this._serverGroupPairs, ref lockTaken);
        foreach (ServerGroupPair serverGroupPair in this._serverGroupPairs)
          this.RemoveServerGroup(serverGroupPair);
        this._serverGroupPairs.Clear();
      }
      finally
      {
        if (lockTaken)
          Monitor.Exit(this._serverGroupPairs);
      }
    }

    public IMachine Machine
    {
      get
      {
        return this._selectedMachine;
      }
      set
      {
        this._selectedMachine = value;
      }
    }

    /// <summary>
    /// Linear search by exact name; returns null when nothing matches.
    /// </summary>
    private ServerGroupPair FindServerGroupPair(string serverNameMatch)
    {
      bool lockTaken = false;
      try
      {
        Monitor.Enter(this._serverGroupPairs, ref lockTaken);
        foreach (ServerGroupPair serverGroupPair in this._serverGroupPairs)
        {
          if (serverGroupPair.ServerName == serverNameMatch)
            return serverGroupPair;
        }
      }
      finally
      {
        if (lockTaken)
          Monitor.Exit(this._serverGroupPairs);
      }
      return null;
    }

    /// <summary>
    /// Returns the text after the first '@': 'Speed@Controller' gives 'Controller'. Without an '@',
    /// IndexOf returns -1 and the whole string comes back.
    /// </summary>
    private string GetMachineServerNameFromTag(string tag)
    {
      return tag.Substring(tag.IndexOf('@') + 1);
    }

    /// <summary>
    /// Returns the text before the first '@': 'Speed@Controller' gives 'Speed'. Without an '@', the
    /// length is -1 and Substring throws.
    /// </summary>
    private string GetTagNameFromTag(string tag)
    {
      return tag.Substring(0, tag.IndexOf('@'));
    }

    /// <summary>
    /// Runs both as the thread-pool work item and as the retry timer callback.
    /// </summary>
    private void SetActiveGroupPairs(object state)
    {
      try
      {
        if (this.GroupDescriptor == null)
        {
          this._value = "(null)";
        }
        else
        {
          this._value = this.Name;
          if (this.DesignMode)
            return;
          // Creates or reuses one pair per server name, so four tags spread over two servers give
          // two pairs.
          foreach (string activeTag in this.GroupDescriptor.ActiveTags)
            this.FindOrCreateServerGroupPair(this.GetMachineServerNameFromTag(activeTag));
          bool lockTaken = false;
          try
          {
            Monitor.Enter(this._serverGroupPairs, ref lockTaken);
            // The pending retry is dropped once per pass; a pair still missing its server below
            // sets up a new one, whatever the order of the pairs.
            if (this._timer != null)
            {
              this._timer.Dispose();
              this._timer = null;
            }
            foreach (ServerGroupPair serverGroupPair in this._serverGroupPairs)
            {
              // A missing server or component name schedules a retry 500 ms later instead of
              // adding a group. Pairs that do have a server still get their groups in the same
              // pass.
              if (serverGroupPair.Server == null || this.Name == null)
              {
                if (this.NotActiveScreenAndNotAlwaysActive())
                {
                  // When the view is hidden and not always active, the timer gets an infinite due
                  // time and stays parked until OnParentVisibleChanged moves it. The remaining
                  // pairs are skipped for this pass.
                  this._timer = new System.Threading.Timer(new TimerCallback(this.SetActiveGroupPairs), null, -1, -1);
                  return;
                }
                if (this._timer == null)
                  this._timer = new System.Threading.Timer(new TimerCallback(this.SetActiveGroupPairs), null, 500, -1);
                else
                  this._timer.Change(500, -1);
              }
              else
              {
                // The name is fixed on first use, for example 'Gauge1(4711)'. All servers share
                // it, which lets AddServerGroup recognise its own groups by name.
                if (string.IsNullOrEmpty(this._serverGroupName))
                  this._serverGroupName = this.Name + "(" + MachineServerGroup._rnd.Next(0, 100000) + ")";
                this.AddServerGroup(serverGroupPair);
              }
            }
          }
          finally
          {
            if (lockTaken)
              Monitor.Exit(this._serverGroupPairs);
          }
          // Only a scheduled retry reaches this point with a timer. Listeners then get an update
          // while _value still holds the component name, which arrives as a null tag array.
          if (this._timer == null)
            return;
          this.FireDataUpdate();
        }
      }
      catch (Exception ex)
      {
        Logger.Internal.LogException(ex);
      }
    }

    /// <summary>
    /// The pair is created under the lock, but the server lookup runs after the lock is released. A
    /// server is looked up only while the pair still has none, so a server once found is kept.
    /// </summary>
    private ServerGroupPair FindOrCreateServerGroupPair(string serverName)
    {
      ServerGroupPair serverGroupPair = null;
      try
      {
        bool lockTaken = false;
        try
        {
          Monitor.Enter(this._serverGroupPairs, ref lockTaken);
          serverGroupPair = this.FindServerGroupPair(serverName);
          if (serverGroupPair == null)
          {
            serverGroupPair = new ServerGroupPair(serverName);
            this._serverGroupPairs.Add(serverGroupPair);
          }
        }
        finally
        {
          if (lockTaken)
            Monitor.Exit(this._serverGroupPairs);
        }
        if (this._selectedMachine != null && serverGroupPair.Server == null)
        {
          // 'Controller' and 'IPS' map to the machine's own controller and IPS data servers. Any
          // other name is matched against the machine's server list, and the last match wins.
          if (serverName == "Controller")
            serverGroupPair.Server = this._selectedMachine.Controller != null ? this._selectedMachine.Controller.DataServer : (IDataServer) null;
          else if (serverName == "IPS")
            serverGroupPair.Server = this._selectedMachine.IPS != null ? this._selectedMachine.IPS.DataServer : (IDataServer) null;
          else
          {
            foreach (IServer server in this._selectedMachine.Servers)
            {
              IDataServer iServer = (IDataServer) server;
              if (serverName == iServer.Name)
                serverGroupPair.Server = iServer;
            }
          }
          // Alarm messages from a newly resolved server are passed to the internal logger.
          if (serverGroupPair.Server != null)
            serverGroupPair.Server.OnAlarmMessage += new AlarmMessageCallback(this._server_OnAlarmMessage);
        }
      }
      catch (Exception ex)
      {
        Logger.Internal.LogException(ex);
      }
      return serverGroupPair;
    }

    /// <summary>
    /// Called with the pair lock held. A group already named _serverGroupName is left alone, so
    /// repeated passes do not duplicate it; a group with any other name is removed and rebuilt.
    /// </summary>
    private void AddServerGroup(ServerGroupPair pair)
    {
      try
      {
        if (pair.Group != null)
        {
          if (pair.Group.Name != this._serverGroupName)
            this.RemoveServerGroup(pair);
          else
            return;
        }
        pair.Group = pair.Server.AddServerGroup(this._serverGroupName);
        bool tagAdded = false;
        foreach (string activeTag in this.GroupDescriptor.ActiveTags)
        {
          string machineServerNameFromTag = this.GetMachineServerNameFromTag(activeTag);
          ServerGroupPair tagServerPair = this.FindServerGroupPair(machineServerNameFromTag);
          // Only tags whose server is this pair's server go into this group; the pair found by
          // name is the same pair whose Group was just assigned.
          if (this._activeTags != null && tagServerPair != null && (tagServerPair.Group != null && tagServerPair.ServerName == pair.ServerName))
          {
            string tagNameFromTag = this.GetTagNameFromTag(activeTag);
            // IndexOf finds the first equal entry, so duplicate tag strings share one slot. A slot
            // that is already filled is never added again.
            int index = this.GroupDescriptor.ActiveTags.IndexOf(activeTag);
            if (this._activeTags[index] == null)
            {
              this._activeTags[this.GroupDescriptor.ActiveTags.IndexOf(activeTag)] = tagServerPair.Group.AddTag(tagNameFromTag);
              tagAdded = true;
            }
          }
        }
        if (tagAdded)
          this.FireTagListChanged();
        // Listeners are notified right away unless the server reports Disconnected.
        if (pair.Server.DataAccessStatus != ServerState.Disconnected)
          this.FireDataUpdate();
        // The rate comes from GroupUpdateRate, which is separate from the descriptor's UpdateRate
        // exposed by the UpdateRate property.
        pair.Group.UpdateRate = (uint) this.GroupDescriptor.GroupUpdateRate;
        pair.Group.OnGroupUpdate += new GroupUpdateCallback(this._group_OnGroupUpdate);
        // A new group starts active only when AlwaysActive is set or the view is currently
        // visible.
        pair.Group.Active = this._alwaysActive || this._parentVisible;
      }
      catch (Exception ex)
      {
        Logger.Internal.LogException(ex);
      }
    }

    /// <summary>
    /// Pairs without a group are skipped. Otherwise handlers are detached first, then the group is
    /// deactivated, emptied and handed back to its server.
    /// </summary>
    private void RemoveServerGroup(ServerGroupPair pair)
    {
      try
      {
        if (pair.Group == null)
          return;
        pair.Server.OnAlarmMessage -= new AlarmMessageCallback(this._server_OnAlarmMessage);
        pair.Group.OnGroupUpdate -= new GroupUpdateCallback(this._group_OnGroupUpdate);
        pair.Group.Active = false;
        pair.Group.RemoveAllTags();
        pair.Server.RemoveServerGroup(pair.Group);
      }
      catch (Exception ex)
      {
        Logger.Internal.LogException(ex);
      }
    }

    /// <summary>
    /// An update from any one group publishes the full tag array, not just that group's tags.
    /// </summary>
    private void _group_OnGroupUpdate(IDataServerGroup group)
    {
      try
      {
        if (this.DesignMode || group == null || this._activeTags == null)
          return;
        this._value = this._activeTags;
        this.FireDataUpdate();
      }
      catch (Exception ex)
      {
        Logger.Internal.LogMessage(Severity.Warning, "ServerGroup", "m_iServerGroup_OnDataUpdate() - {0}", new object[1]
        {
          ex.Message
        });
      }
    }

    /// <summary>
    /// The GUI queue is processed only when a listener is attached.
    /// </summary>
    private void FireDataUpdate()
    {
      if (this.OnDataUpdate != null)
      {
        this.OnDataUpdate(this, this._value as IDataServerTag[]);
        this._guiQueue.ProcessQueue();
      }
    }

        private void FireTagListChanged()
        {
            if (this.OnTagListChanged != null)
                this.OnTagListChanged(this, this._activeTags);
        }

        private void _server_OnAlarmMessage(DateTime TimeStamp, IDataServer server, string Source, Severity Severity, string Message)
    {
      Logger.Internal.LogMessage(Severity, Source, Message, new object[0]);
    }

    protected override void OnParentVisibleChanged(bool visible)
    {
      // While no machine is set but the selector has one, the selection handler runs again instead
      // of toggling the groups.
      if (this.Machine == null && this._machineSelector != null && this._machineSelector.Selected != this.Machine)
      {
        this._machineSelector_SelectedChangedEvent(this, new MachineSelectorEventArgs(this._machineSelector.Selected));
      }
      else
      {
        // Entering the visible state wakes a parked retry after 200 ms; this test uses the new
        // visibility, before the stored one is updated.
        if (!this._alwaysActive && visible && this._timer != null)
          this._timer.Change(200, -1);
        this._parentVisible = visible;
        // With AlwaysActive, groups stay active whatever the visibility.
        if (this._alwaysActive)
          return;
        lock (this._serverGroupPairs)
        {
          foreach (ServerGroupPair serverGroupPair in this._serverGroupPairs)
          {
            if (serverGroupPair.Group != null)
              serverGroupPair.Group.Active = visible;
          }
        }
      }
    }

    /// <summary>
    /// Classifies a server by name prefix: 'IPS_Robot1' gives IPS, 'IRC5_Robot1' gives Controller,
    /// and any other name gives External.
    /// </summary>
    internal MachineServerType GetMachineServerType(IDataServer server)
    {
      MachineServerType machineServerType = MachineServerType.External;
      if (server.Name.StartsWith("IPS_"))
        machineServerType = MachineServerType.IPS;
      else if (server.Name.StartsWith("IRC5_"))
        machineServerType = MachineServerType.Controller;
      return machineServerType;
    }

        public event DataUpdateEventHandler OnDataUpdate;

        public event TagListChangeEventHandler OnTagListChanged;

        public IGroupDescriptor MetaData
    {
      get
      {
        return this._groupDescriptor;
      }
    }

    public uint UpdateRate
    {
      get
      {
        // Falls back to 250 when no descriptor is set.
        if (this._groupDescriptor == null)
          return 250;
        else
          return (uint) this._groupDescriptor.UpdateRate;
      }
    }

    /// <summary>
    /// Returns the current array reference, read under the lock; the caller and the component then
    /// hold the same array.
    /// </summary>
    public IDataServerTag[] Tags
    {
      get
      {
        bool lockTaken = false;
        IDataServerTag[] activeTags;
        try
        {
          Monitor.Enter(this._serverGroupPairs, ref lockTaken);
          activeTags = this._activeTags;
        }
        finally
        {
          if (lockTaken)
            Monitor.Exit(this._serverGroupPairs);
        }
        return activeTags;
      }
    }

    public IDataServerTag GetTag(string name)
    {
      return this.GetTag(name, CancellationToken.None);
    }

    /// <summary>
    /// Polls up to 10 times, 200 ms apart, so a tag that never appears blocks the caller for about
    /// two seconds before returning null. Cancellation is checked before and after each wait. A
    /// name without '@' is logged and looked up with a null server name.
    /// </summary>
    public IDataServerTag GetTag(string name, CancellationToken token)
    {
      if (this.DesignMode || name == null)
        return null;
      string serverNameMatch = null;
      if (name.Contains("@"))
      {
        serverNameMatch = name.Substring(name.IndexOf("@") + 1);
        name = name.Substring(0, name.IndexOf("@"));
      }
      else
        Logger.Internal.LogMessage(Severity.Warning, this.Name, "Unable to parse servername in {0}", new object[1]
        {
          name
        });
      ServerGroupPair serverGroupPair = null;
      for (int index = 0; index < 10; ++index)
      {
        serverGroupPair = this.FindServerGroupPair(serverNameMatch);
        if (serverGroupPair != null && serverGroupPair.Group != null && serverGroupPair.Group.TagList != null)
        {
          foreach (IDataServerTag tag in serverGroupPair.Group.TagList)
          {
            if (tag != null && tag.Name == name)
              return tag;
          }
        }
        if (token.IsCancellationRequested)
          return null;
        // Wait blocks the calling thread for the full delay.
        MachineServerGroup.Delay(200).Wait();
        if (token.IsCancellationRequested)
          return null;
      }
      return null;
    }

    /// <summary>
    /// Timer-based delay for .NET 4.5 code; the callback holds the timer and disposes it when it
    /// fires.
    /// </summary>
    private static Task Delay(int milliseconds)
    {
      TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();
      System.Threading.Timer timer = null;
      // The timer is built without a due time and started only by Change, after the variable has
      // been assigned, so the callback can always reach it to dispose it.
      timer = new System.Threading.Timer((TimerCallback) (_ =>
                                                  {
                                                    timer.Dispose();
                                                    tcs.SetResult(null);
                                                    return;
                                                  }));
      timer.Change(milliseconds, -1);
      return tcs.Task;
    }

    public IPlantStructure PlantStructure
    {
      get
      {
        return this.API.PlantStructure;
      }
    }

    /// <summary>
    /// Queued work is handled when FireDataUpdate calls ProcessQueue after notifying listeners.
    /// </summary>
    public void QueueGuiWork(Action work)
    {
      this._guiQueue.QueueGuiWork(work);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      // Server groups are removed whatever the value of disposing, and only then is the selector
      // handler detached and the retry timer disposed.
      this.RemoveServers();
      this._activeTags = null;
      if (this._machineSelector != null)
        this._machineSelector.SelectedChangedEvent -= new EventHandler<MachineSelectorEventArgs>(this._machineSelector_SelectedChangedEvent);
      if (this._timer != null)
      {
        this._timer.Dispose();
        this._timer = null;
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
    }

    /// <summary>
    /// Explicit interface member that returns the component's own Name.
    /// </summary>
    string IDataSource.Name
    {
      get
      {
        return this.Name;
      }
    }
  }
}
