/*
 * Monitors communication with every machine in the plant structure and reports it in three places:
 * a top-bar status icon, operator log messages and two list views. A one-shot
 * System.Threading.Timer fires first after 10 s and is re-armed for 1 s after each pass. Each pass
 * reads the state of every machine's data servers, file servers, controller and IPS. It turns them
 * into list-view rows plus a per-machine list of failing connection names, and compares that list
 * with the previous pass to decide the icon. Rows reach the Servers tab on the UI thread only
 * while the window is visible and that tab is selected. A lock and two AutoResetEvents coordinate
 * the timer thread with the UI thread.
 */
using DRAVEVIO.Robotics.Paint.RobView.DefaultSelectors.Machine;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.CommStatus
{
  [PluginInfo("Communication Status", "Diagnostics", "environment_view24.png", "first_aid_box32.png", Vendors.None)]
  [PluginStatusIcon("Communication Status", "Communication Status", "environment_view16.png", 3)]
  public class CommStatus : PluginBase
  {
    /// <summary>
    /// Set at the end of every RefreshServerStatus pass; WorkerThread then waits on it for up to
    /// _workWaitTime ms before re-arming the timer.
    /// </summary>
    private AutoResetEvent _workDone = new AutoResetEvent(false);
    /// <summary>
    /// Starts signaled, so the first wait on it returns at once. It is set either directly, when no
    /// list refresh is needed, or by the UI-thread delegate in UpdateGUI. RefreshServerStatus waits
    /// on it for up to _guiWaitTime ms so a queued list-view refresh can finish before the next
    /// pass.
    /// </summary>
    private AutoResetEvent _guiUpdateDone = new AutoResetEvent(true);
    private int _workWaitTime = 8000;
    private int _guiWaitTime = 3000;
    /// <summary>
    /// Guards _dataServerItems and _fileServerItems, which the timer thread rebuilds and the UI
    /// thread copies into the list views.
    /// </summary>
    private object _lockObject = new object();
    private List<ListViewItem> _dataServerItems = new List<ListViewItem>();
    private List<ListViewItem> _fileServerItems = new List<ListViewItem>();
    /// <summary>
    /// Failing connection names per machine from the last pass. It is replaced by reference each
    /// pass rather than edited, so the current and previous snapshots never share lists.
    /// </summary>
    private Dictionary<IMachine, List<string>> _previousMachinesWithConnectionProblems = new Dictionary<IMachine, List<string>>();
    /// <summary>
    /// Written by the tab-change handler on the UI thread and read by the timer thread to decide
    /// whether the server lists need refreshing.
    /// </summary>
    private bool _tabPageServersSelected = false;
    private int _delayedStartTime = 10000;
    /// <summary>
    /// Stays false during a start-up hold-off. Until it turns true, passes collect status but never
    /// touch the icon or log.
    /// </summary>
    private bool _allowIconUpdate = false;
    /// <summary>
    /// Reduced by 1000 per pass regardless of how long the pass took. From 30000 it reaches 0 on
    /// the 30th pass, so the icon is first updated on the 31st pass.
    /// </summary>
    private int _allowIconUpdateTime = 30000;
    /// <summary>
    /// Created with period Timeout.Infinite, so each callback fires once and WorkerThread re-arms
    /// it. This means two passes never run at the same time.
    /// </summary>
    private System.Threading.Timer _updateTimer = null;

    #region Construction
    public CommStatus()
    {
      InitializeComponent();
    }
    #endregion

    #region PluginBase
    protected override void OnPluginInit()
    {
      if (Plugin.TopBarStatusIcon != null)
      {
        Plugin.TopBarStatusIcon.SetOnClickAction(Plugin.Name);
      }

      // The grid shows the active cell's machines; the handlers below keep those cells redrawn as
      // machines change.
      gridPanel1.SetActiveCell(API.PlantStructure.ActiveCell);
      API.PlantStructure.ElementCreated += new ElementChange(PlantStructure_ElementCreated);
      API.PlantStructure.ElementRemoved += new ElementChange(PlantStructure_ElementRemoved);
      // Only machines existing now are subscribed here; machines added later are subscribed in
      // PlantStructure_ElementCreated.
      IList<IMachine> machines = API.PlantStructure.GetAllElements<IMachine>();
      foreach (IMachine machine in machines)
      {
        machine.ContentChanged += machine_ContentChanged;
      }

      // Start the Communication Status Icon update thread:
      _updateTimer = new System.Threading.Timer(
        new TimerCallback(WorkerThread),
        0,
        _delayedStartTime,
        Timeout.Infinite);
    }

    /// <summary>
    /// Redraws the grid cell whenever any subscribed machine reports a content change.
    /// </summary>
    private void machine_ContentChanged(IMachine sender)
    {
      gridPanel1.UpdateCell();
    }

    /// <summary>
    /// Unsubscribes a removed machine so it no longer triggers grid redraws, then redraws the cell
    /// without it.
    /// </summary>
    void PlantStructure_ElementRemoved(IElement element)
    {
      if (element is IMachine)
      {
        (element as IMachine).ContentChanged -= machine_ContentChanged;
        this.gridPanel1.UpdateCell();
      }
    }

    /// <summary>
    /// Subscribes a newly created machine so its content changes also redraw the grid.
    /// </summary>
    void PlantStructure_ElementCreated(IElement element)
    {
      if (element is IMachine)
      {
        (element as IMachine).ContentChanged += machine_ContentChanged;
        this.gridPanel1.UpdateCell();
      }
    }

    /// <summary>
    /// Resets the icon tooltip to the translated title; while problems exist, UpdateStatusIcon
    /// overwrites it with the problem list on its next pass.
    /// </summary>
    public override void OnTranslation(string language)
    {
      base.OnTranslation(language);
      if (Plugin.TopBarStatusIcon != null)
      {
        Plugin.TopBarStatusIcon.SetToolTip(Translation.GetString("CommStatus", "Communication Status"));
      }
    }

    #endregion

    #region Icon color
    /// <summary>
    /// This method is invoked by the communication status icon update thread
    /// </summary>
    /// <param name="currentMachinesWithConnectionProblems"></param>
    /// <param name="totalMachineCount"></param>
    private void UpdateStatusIcon(Dictionary<IMachine, List<string>> currentMachinesWithConnectionProblems, int totalMachineCount)
    {
      // Chooses one of three reactions by comparing the current snapshot with
      // _previousMachinesWithConnectionProblems. Nothing is logged when the problem set stays
      // exactly the same from pass to pass.
      if (Plugin.TopBarStatusIcon != null)
      {
        if (currentMachinesWithConnectionProblems.Count > 0)
        {
          // Problems got worse: a machine appeared, a machine's list grew, or a list of equal
          // length holds different names. The icon flashes as an error if every machine is fully
          // disconnected, otherwise as a warning.
          if (NewConnectionProblems(currentMachinesWithConnectionProblems, _previousMachinesWithConnectionProblems))
          {
            if (AllMachinesDisconnected(currentMachinesWithConnectionProblems, totalMachineCount))
            {
              Operator.LogErrorMessage("Communication Status", "Lost communication with all machines");
              Plugin.TopBarStatusIcon.Activate(IconType.Error, TimeActive.Continuous, Flashing.Medium, false);
            }
            else
            {
              Operator.LogWarningMessage("Communication Status", String.Format("Communication problems with {0} machine(s)", currentMachinesWithConnectionProblems.Count));
              Plugin.TopBarStatusIcon.Activate(IconType.Warning, TimeActive.Continuous, Flashing.Medium, true);
            }
          }
          else if (currentMachinesWithConnectionProblems.Count != _previousMachinesWithConnectionProblems.Count ||
            ListCount(currentMachinesWithConnectionProblems) != ListCount(_previousMachinesWithConnectionProblems))
          {
            // No new problems, but some recovered. For example, previous {A:[s1,s2]} and current
            // {A:[s1]} gives list totals 2 and 1, which lands here. A warning is logged and the
            // icon shows a steady warning, unless all machines are still disconnected.
            Operator.LogWarningMessage("Communication Status", String.Format("Communication problems with {0} machine(s)", currentMachinesWithConnectionProblems.Count));

            if (!AllMachinesDisconnected(currentMachinesWithConnectionProblems, totalMachineCount))
            {
              Plugin.TopBarStatusIcon.Activate(IconType.Warning, TimeActive.Continuous, Flashing.None, true);
            }
          }
          // The tooltip is refreshed on every pass with problems, even when the icon state is
          // unchanged.
          Plugin.TopBarStatusIcon.SetToolTip(CreateStringFromDictionary(currentMachinesWithConnectionProblems));
        }
        else if (_previousMachinesWithConnectionProblems.Count > 0)
        {
          // Runs only on the first clean pass after a pass with problems, because the stored
          // snapshot then becomes empty.
          Operator.LogInformationMessage("Communication Status", "No communication problems");
          Plugin.TopBarStatusIcon.Deactivate();
        }
      }
      // Stored even when there is no top-bar icon, so comparisons stay correct if one appears
      // later.
      _previousMachinesWithConnectionProblems = currentMachinesWithConnectionProblems;
    }

    /// <summary>
    /// Check if all machines are disconnected.
    /// </summary>
    /// <param name="currentConnectionProblems"></param>
    /// <param name="totalMachineCount"></param>
    /// <returns></returns>
    private bool AllMachinesDisconnected(Dictionary<IMachine, List<string>> currentConnectionProblems, int totalMachineCount)
    {
      // RefreshServerStatus records each name at most once, so a list reaches the threshold only
      // when every data server, the controller and the IPS have all failed. Any machine below the
      // threshold makes the result false.
      foreach (var keyValue in currentConnectionProblems)
      {
        // A machine counts as fully disconnected only when its list holds at least one entry per
        // data server plus two more, for the controller and the IPS. For example, a machine with 3
        // data servers needs 5 distinct names in its list.
        int dataServerCount = 0;
        foreach (IServer server in keyValue.Key.Servers)
        {
          if (!(server is IFileServer))
          {
            dataServerCount++;
          }
        }
        if (keyValue.Value.Count < dataServerCount + 2)
        {
          return false;
        }
      }
      // Besides every listed machine being fully down, every machine in the plant must be listed.
      // With 3 machines and only 2 fully down, the result is false.
      if (currentConnectionProblems.Count == totalMachineCount)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Returns the number of elements in the strings list in all keys in a dictionary.
    /// </summary>
    /// <param name="dictionary"></param>
    /// <returns></returns>
    private int ListCount(Dictionary<IMachine, List<string>> dictionary)
    {
      // Totals the names across all machines; {A:[x,y], B:[z]} gives 3. UpdateStatusIcon uses this
      // to spot recoveries that did not remove a whole machine.
      int count = 0;
      foreach (KeyValuePair<IMachine, List<string>> keyValue in dictionary)
      {
        count += keyValue.Value.Count;
      }
      return count;
    }

    /// <summary>
    /// Check if there are any new connection errors.
    /// </summary>
    /// <param name="current"></param>
    /// <param name="previous"></param>
    private bool NewConnectionProblems(Dictionary<IMachine, List<string>> current, Dictionary<IMachine, List<string>> previous)
    {
      EqualityComparer<List<string>> stringComparer = EqualityComparer<List<string>>.Default;
      // Only machines in the current snapshot are checked, so a machine that dropped out of the
      // problem list never counts as a new problem.
      foreach (KeyValuePair<IMachine, List<string>> keyValue in current)
      {
        if (previous.ContainsKey(keyValue.Key))
        {
          List<string> previousValueParts = previous[keyValue.Key];
          if (keyValue.Value.Count > previousValueParts.Count)
          {
            return true;
          }
          // Equal-length lists are compared position by position, so the same names in a different
          // order also count as new.
          if (keyValue.Value.Count == previousValueParts.Count && !ListEquals(keyValue.Value, previousValueParts))
          {
            return true;
          }
        }
        else
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Compares the content in 2 lists, if they don't contain the same values, returns false.
    /// </summary>
    /// <param name="list1"></param>
    /// <param name="list2"></param>
    private bool ListEquals(List<string> list1, List<string> list2)
    {
      // Compares element by element in order with string.Equals; lists with equal contents in
      // another order are unequal.
      if (list1.Count != list2.Count) return false;
      for (int r = 0; r < list1.Count; r++)
      {
        if (!list1[r].Equals(list2[r]))
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Adds a text to the list of the given machine, unless it is already there.
    /// </summary>
    /// <param name="connectionProblems"></param>
    /// <param name="machine"></param>
    /// <param name="text"></param>
    private void AddValueToKey(Dictionary<IMachine, List<string>> connectionProblems, IMachine machine, string text)
    {
      // Duplicate names are dropped. A controller data server that is both not connected and
      // belongs to a disconnected controller is therefore counted once.
      if (!connectionProblems.ContainsKey(machine))
      {
        connectionProblems.Add(machine, new List<string>() { text });
      }
      else
      {
        if (!connectionProblems[machine].Contains(text))
        {
          connectionProblems[machine].Add(text);
        }
      }
    }

    /// <summary>
    /// Accumulates the dictionary content in a string. Shortens the string when it becomes too long.
    /// </summary>
    /// <param name="dict"></param>
    /// <returns></returns>
    private string CreateStringFromDictionary(Dictionary<IMachine, List<string>> dict)
    {
      // Lists "name@machine" lines, counting entries across all machines. Example: machines A and
      // B with 3 names each give A's 3 lines, B's first line, then "...". Only the inner loop
      // breaks, so each later machine with entries appends one more "..." line.
      StringBuilder toolTipBuilder = new StringBuilder();
      toolTipBuilder.AppendLine(Translation.GetString("CommunicationProblem", "Communication problem:"));
      int i = 0;
      foreach (KeyValuePair<IMachine, List<string>> keyValue in dict)
      {
        foreach (string value in keyValue.Value)
        {
          if (i > 3)
          {
            toolTipBuilder.AppendLine("...");
            break;
          }
          toolTipBuilder.AppendLine(value + "@" + keyValue.Key.Name);
          i++;
        }
      }
      // Trim removes the line break left by the last AppendLine.
      return toolTipBuilder.ToString().Trim();
    }
    #endregion
    
    #region Communication Status Icon Update Thread:
    /// <summary>
    /// Updates the connection status in a thread.
    /// </summary>
    /// <param name="obj"></param>
    private void WorkerThread(object obj)
    {
      // Runs on a thread-pool thread. If the window is disposed, the timer is not re-armed and
      // polling stops.
      try 
      {
        if (!IsDisposed)
        {
          // The selected machine's status label is refreshed only while the window is visible.
          if (Visible)
          {
            UpdateConnectionStatus();
          }
          // Server status is refreshed even while hidden, because the top-bar icon depends on it.
          RefreshServerStatus();
          _workDone.WaitOne(_workWaitTime);
          if (!_allowIconUpdate)
          {
            _allowIconUpdateTime -= 1000;
            if (_allowIconUpdateTime <= 0)
            {
              _allowIconUpdate = true;
            }
          }
          // Schedules the next pass 1 s after this one finished, so the real interval is 1 s plus
          // the pass time. This line is reached only when no exception escapes the earlier steps.
          _updateTimer.Change(1000, Timeout.Infinite);
        }
      } 
      catch (Exception ex) 
      {
        Internal.LogException(ex);
      }
    }

    /// <summary>
    /// Updates all DataServers and FileServers, calls UpdateStatusIcon in order
    /// to update the icon in the top-right corner.
    /// Calls UpdateGUI if the CommStatus GUI is visible and it's in the server tab.
    /// </summary>
    private void RefreshServerStatus()
    {
      try
      {
        // Both row lists are rebuilt under the lock, so UpdateGUI never copies a half-built list.
        lock (_lockObject)
        {
          _dataServerItems.Clear();
          _fileServerItems.Clear();
          // A fresh dictionary each pass becomes the next pass's previous snapshot in
          // UpdateStatusIcon.
          Dictionary<IMachine, List<string>> currentMachinesWithConnectionProblems = new Dictionary<IMachine, List<string>>();
          IList<IMachine> machineList = API.PlantStructure.GetAllElements<IMachine>();
          foreach (IMachine machine in machineList)
          {
            // Server
            foreach (IServer server in machine.Servers)
            {
              IFileServer fileServer = server as IFileServer;

              if (fileServer != null)
              {
                // File servers get a row with fixed "N/A" state and root, and never add to the
                // problem list.
                AddFileServerStatusItem(server.Protocol, fileServer.Name, "N/A", fileServer.IPAddress, machine.Name, "N/A");
              }
              else
              {
                // DataServer
                IDataServer dataServer = server as IDataServer;
                AddDataServerStatusItem(server.Protocol, dataServer.Name, dataServer.DataProgId, dataServer.AlarmProgId,
                  dataServer.GetNumberOfGroups(true), dataServer.GetNumberOfTags(true), dataServer.GetNumberOfGroups(false),
                  dataServer.GetNumberOfTags(false), dataServer.DataAccessStatus.ToString(), dataServer.IPAddress, machine.Name);

                // Any state other than Connected is a problem, recorded under the server's own
                // name.
                if (dataServer.DataAccessStatus != ServerState.Connected)
                {
                  AddValueToKey(currentMachinesWithConnectionProblems, machine, server.Name);
                }
              }
            }

            // Controller
            if (machine.Controller != null)
            {
              // The controller's data server gets its own row, separate from machine.Servers.
              if (machine.Controller.DataServer != null)
              {
                AddDataServerStatusItem(machine.Controller.DataServer.Protocol, machine.Controller.DataServer.Name, machine.Controller.DataServer.DataProgId,
                  machine.Controller.DataServer.AlarmProgId, machine.Controller.DataServer.GetNumberOfGroups(true), machine.Controller.DataServer.GetNumberOfTags(true),
                  machine.Controller.DataServer.GetNumberOfGroups(false), machine.Controller.DataServer.GetNumberOfTags(false),
                  machine.Controller.DataServer.DataAccessStatus.ToString(), machine.Controller.DataServer.IPAddress, machine.Name);

                if (machine.Controller.DataServer.DataAccessStatus != ServerState.Connected)
                {
                  AddValueToKey(currentMachinesWithConnectionProblems, machine, machine.Controller.DataServer.Name);
                }
              }
              // A disconnected controller is recorded under its data server's name when it has
              // one, so it merges with the entry above. Each machine therefore holds at most one
              // controller entry.
              if (!machine.Controller.Connected)
              {
                if (machine.Controller.DataServer != null)
                {
                  AddValueToKey(currentMachinesWithConnectionProblems, machine, machine.Controller.DataServer.Name);
                }
                else
                {
                  AddValueToKey(currentMachinesWithConnectionProblems, machine, machine.Controller.Name);
                }
              }
            }

            // IPS
            if (machine.IPS != null)
            {
              // Both an IPS data-server failure and an IPS disconnection are recorded under
              // IPS.Name, so each machine holds at most one IPS entry.
              if (machine.IPS.DataServer != null)
              {
                AddDataServerStatusItem(machine.IPS.DataServer.Protocol, machine.IPS.DataServer.Name, machine.IPS.DataServer.DataProgId, machine.IPS.DataServer.AlarmProgId,
                  machine.IPS.DataServer.GetNumberOfGroups(true), machine.IPS.DataServer.GetNumberOfTags(true), machine.IPS.DataServer.GetNumberOfGroups(false),
                  machine.IPS.DataServer.GetNumberOfTags(false), machine.IPS.DataServer.DataAccessStatus.ToString(), machine.IPS.DataServer.IPAddress, machine.Name);

                if (machine.IPS.DataServer.DataAccessStatus != ServerState.Connected)
                {
                  AddValueToKey(currentMachinesWithConnectionProblems, machine, machine.IPS.Name);
                }
              }
              if (!machine.IPS.Connected)
              {
                AddValueToKey(currentMachinesWithConnectionProblems, machine, machine.IPS.Name);
              }
            }
          }
          // During the start-up hold-off, status is collected but the icon and the log are left
          // untouched.
          if (_allowIconUpdate)
          {
            UpdateStatusIcon(currentMachinesWithConnectionProblems, machineList.Count);
          }
        }
        
        // When no list refresh is queued, the event is set here so the wait in finally returns at
        // once.
        if (Visible && _tabPageServersSelected)
        {
          UpdateGUI();
        }
        else
        {
           _guiUpdateDone.Set();
        }
      }
      catch (Exception ex)
      {
        Internal.LogException(ex);
      }
      finally
      {
        // Blocks the timer thread for up to 3 s while the UI thread copies the rows, then signals
        // WorkerThread that the pass is done.
        _guiUpdateDone.WaitOne(_guiWaitTime);
        _workDone.Set();
      }
    }

    /// <summary>
    /// Updates the shown data in the Data- and FileServers.
    /// </summary>
    private void UpdateGUI()
    {
      // Marshals the copy onto the UI thread; the timer thread continues and waits on
      // _guiUpdateDone instead.
      this.BeginInvokeCheckDisposed(() => 
      {
        // Same lock as RefreshServerStatus, so a copy cannot overlap a rebuild.
        lock (_lockObject) 
        {
          try
          {
            lvDataServers.SuspendLayout();
            lvDataServers.BeginUpdate();
            lvDataServers.Items.Clear();
            lvDataServers.Items.AddRange(_dataServerItems.ToArray());
            lvDataServers.ResumeLayout();
            lvDataServers.EndUpdate();

            lvFileServers.SuspendLayout();
            lvFileServers.BeginUpdate();
            lvFileServers.Items.Clear();
            lvFileServers.Items.AddRange(_fileServerItems.ToArray());
            lvFileServers.ResumeLayout();
            lvFileServers.EndUpdate();
          }
          catch (Exception ex)
          {
            Internal.LogException(ex);
          }
          finally
          {
            // Set in finally so the timer thread's wait ends even if the copy fails.
            _guiUpdateDone.Set();
          }
        }
      });
    }
    #endregion
    
    /// <summary>
    /// Only these two tabs change the flag; any other selection leaves it as it was.
    /// </summary>
    private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (tabControl1.SelectedTab == tabPageMachines)
      {
        _tabPageServersSelected = false;
      }
      else if (tabControl1.SelectedTab == tabPageServers)
      {
        _tabPageServersSelected = true;
      }
    }

    /// <summary>
    /// Adds a listview item with the given data server data.
    /// </summary>
    /// <param name="protocol"></param>
    /// <param name="alias"></param>
    /// <param name="dataProgId"></param>
    /// <param name="alarmProgId"></param>
    /// <param name="numberOfGroupsActive"></param>
    /// <param name="numberOfTagsActive"></param>
    /// <param name="numberOfGroupsTotal"></param>
    /// <param name="numberOfTagsTotal"></param>
    /// <param name="dataAccessStatus"></param>
    /// <param name="machineName"></param>
    private void AddDataServerStatusItem(string protocol, string alias, string dataProgId, string alarmProgId,
      int numberOfGroupsActive, int numberOfTagsActive, int numberOfGroupsTotal, int numberOfTagsTotal,
      string dataAccessStatus, string iPAddress, string machineName)
    {
      // Sub-item order matches the lvDataServers columns: Protocol, Connection Name, Node,
      // Machine, Groups, Tags, State. Groups and Tags show the two counts as "active/total", for
      // example "2/5".
      ListViewItem item = new ListViewItem(protocol);
      item.SubItems.Add(alias);
      item.SubItems.Add(iPAddress);
      item.SubItems.Add(machineName);
      item.SubItems.Add(numberOfGroupsActive.ToString() + "/" + numberOfGroupsTotal.ToString());
      item.SubItems.Add(numberOfTagsActive.ToString() + "/" + numberOfTagsTotal.ToString());
      item.SubItems.Add(dataAccessStatus);
      _dataServerItems.Add(item);
    }

    /// <summary>
    /// Adds a listview item with the given files server data.
    /// </summary>
    /// <param name="protocol"></param>
    /// <param name="alias"></param>
    /// <param name="status"></param>
    /// <param name="iPAddress"></param>
    /// <param name="machineName"></param>
    /// <param name="root"></param>
    private void AddFileServerStatusItem(string protocol, string alias, string status, string iPAddress, string machineName, string root)
    {
      // Sub-item order matches the lvFileServers columns: Protocol, Connection Name, Node,
      // Machine, State, Root.
      ListViewItem item = new ListViewItem(protocol);
      item.SubItems.Add(alias);
      item.SubItems.Add(iPAddress);
      item.SubItems.Add(machineName);
      item.SubItems.Add(status);
      item.SubItems.Add(root);
      _fileServerItems.Add(item);
    }


    private void OnCommStatusIconClick(object sender, EventArgs e)
    {
      // Activates the plugin only when it is hidden; clicking while it is visible does nothing.
      if (!Visible)
      {
        Plugin.Activate(this, null);
      }
    }

    #region machineUI
    /// <summary>
    /// The last machine control that raised a selection change. It is read by
    /// UpdateConnectionStatus both from this handler and from the timer thread.
    /// </summary>
    private MachineGUI m_MachineGUI = null;
    private void gridPanel1_OnMachineSelectedChange(object sender, IMachine machine)
    {
      m_MachineGUI = sender as MachineGUI;
      if (m_MachineGUI != null)
      {
        // Deselecting a machine clears both the grid selection and the description text.
        this.gridPanel1.SetMachineAsSelected(m_MachineGUI.Selected ? machine : null);
        lbDescription.Text = m_MachineGUI.Selected ? machine.Description : "";
        UpdateConnectionStatus();
      }
    }

    /// <summary>
    /// Called on selection and on every timer pass while visible, so the label is refreshed about
    /// once per pass. The text is built inside the delegate on the label's thread. It is empty when
    /// nothing is selected.
    /// </summary>
    private void UpdateConnectionStatus()
    {
      if (m_MachineGUI != null)
      {
        lbConnectionStatus.BeginInvokeCheckDisposed(() =>
        {
          string statusString = "";
          if (m_MachineGUI.Selected)
          {
            if (m_MachineGUI.Machine.Controller != null)
            {
              statusString += "Controller:\n" + m_MachineGUI.Machine.Controller.ConnectionStatus + "\n\n";
            }
            if (m_MachineGUI.Machine.IPS != null)
            {
              statusString += "IPS:\n" + m_MachineGUI.Machine.IPS.ConnectionStatus;
            }
          }
          lbConnectionStatus.Text = statusString;
        });
      }
    }
    #endregion

    #region Components

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      // Releases designer components before the base class disposes the rest of the window.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.tabControl1 = new System.Windows.Forms.TabControl();
      this.tabPageMachines = new System.Windows.Forms.TabPage();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.lbConnectionStatus = new System.Windows.Forms.Label();
      this.panel3 = new System.Windows.Forms.Panel();
      this.lbDescription = new System.Windows.Forms.Label();
      this.gridPanel1 = new DRAVEVIO.Robotics.Paint.RobView.DefaultSelectors.Machine.GridPanel();
      this.tabPageServers = new System.Windows.Forms.TabPage();
      this.grpFileServers = new System.Windows.Forms.GroupBox();
      this.lvFileServers = new System.Windows.Forms.ListView();
      this.colFileServerProtocol = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
      this.colFileServerConnectionName = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
      this.colFileServerNode = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
      this.colFileServerMachine = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
      this.colFileServerState = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
      this.colFileServerRoot = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
      this.grpDataServers = new System.Windows.Forms.GroupBox();
      this.lvDataServers = new System.Windows.Forms.ListView();
      this.columnHeader2 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
      this.colServerConnectionName = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
      this.colServerNode = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
      this.colMachine = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
      this.colServerGroups = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
      this.colServerTags = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
      this.colServerState = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
      this.tabControl1.SuspendLayout();
      this.tabPageMachines.SuspendLayout();
      this.groupBox1.SuspendLayout();
      this.panel3.SuspendLayout();
      this.tabPageServers.SuspendLayout();
      this.grpFileServers.SuspendLayout();
      this.grpDataServers.SuspendLayout();
      this.SuspendLayout();
      // 
      // tabControl1
      // 
      this.tabControl1.Controls.Add(this.tabPageMachines);
      this.tabControl1.Controls.Add(this.tabPageServers);
      this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tabControl1.Location = new System.Drawing.Point(0, 0);
      this.tabControl1.Name = "tabControl1";
      this.tabControl1.SelectedIndex = 0;
      this.tabControl1.Size = new System.Drawing.Size(798, 566);
      this.tabControl1.TabIndex = 0;
      this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
      // 
      // tabPageMachines
      // 
      this.tabPageMachines.Controls.Add(this.groupBox1);
      this.tabPageMachines.Controls.Add(this.panel3);
      this.tabPageMachines.Controls.Add(this.gridPanel1);
      this.tabPageMachines.Location = new System.Drawing.Point(4, 22);
      this.tabPageMachines.Name = "tabPageMachines";
      this.tabPageMachines.Padding = new System.Windows.Forms.Padding(3);
      this.tabPageMachines.Size = new System.Drawing.Size(790, 540);
      this.tabPageMachines.TabIndex = 0;
      this.tabPageMachines.Text = "Machines";
      this.tabPageMachines.UseVisualStyleBackColor = true;
      // 
      // groupBox1
      // 
      this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.groupBox1.Controls.Add(this.lbConnectionStatus);
      this.groupBox1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.groupBox1.Location = new System.Drawing.Point(14, 381);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(761, 153);
      this.groupBox1.TabIndex = 23;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Connection Status";
      // 
      // lbConnectionStatus
      // 
      this.lbConnectionStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.lbConnectionStatus.BackColor = System.Drawing.Color.Transparent;
      this.lbConnectionStatus.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lbConnectionStatus.ForeColor = System.Drawing.SystemColors.ControlText;
      this.lbConnectionStatus.Location = new System.Drawing.Point(15, 35);
      this.lbConnectionStatus.Name = "lbConnectionStatus";
      this.lbConnectionStatus.Size = new System.Drawing.Size(740, 103);
      this.lbConnectionStatus.TabIndex = 24;
      // 
      // panel3
      // 
      this.panel3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.panel3.AutoScroll = true;
      this.panel3.Controls.Add(this.lbDescription);
      this.panel3.Location = new System.Drawing.Point(460, 6);
      this.panel3.Name = "panel3";
      this.panel3.Size = new System.Drawing.Size(316, 354);
      this.panel3.TabIndex = 22;
      // 
      // lbDescription
      // 
      this.lbDescription.AutoSize = true;
      this.lbDescription.BackColor = System.Drawing.Color.Transparent;
      this.lbDescription.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lbDescription.Location = new System.Drawing.Point(-2, 0);
      this.lbDescription.Name = "lbDescription";
      this.lbDescription.Size = new System.Drawing.Size(77, 16);
      this.lbDescription.TabIndex = 19;
      this.lbDescription.Text = "Description:";
      // 
      // gridPanel1
      // 
      this.gridPanel1.AllowDrop = true;
      this.gridPanel1.AllowRelocate = false;
      this.gridPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.gridPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.gridPanel1.BackColor = System.Drawing.Color.Transparent;
      this.gridPanel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
      this.gridPanel1.Columns = 4;
      this.gridPanel1.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.gridPanel1.GridLineColor = System.Drawing.Color.DarkGray;
      this.gridPanel1.Location = new System.Drawing.Point(14, 9);
      this.gridPanel1.Name = "gridPanel1";
      this.gridPanel1.NamePanelWidth = 30;
      this.gridPanel1.PanelText = "GridPanel";
      this.gridPanel1.Rows = 3;
      this.gridPanel1.Selectable = true;
      this.gridPanel1.ShowName = true;
      this.gridPanel1.Size = new System.Drawing.Size(440, 354);
      this.gridPanel1.TabIndex = 21;
      this.gridPanel1.OnMachineSelectedChange += new DRAVEVIO.Robotics.Paint.RobView.DefaultSelectors.Machine.MachineSelectedChangeDelegate(this.gridPanel1_OnMachineSelectedChange);
      // 
      // tabPageServers
      // 
      this.tabPageServers.Controls.Add(this.grpFileServers);
      this.tabPageServers.Controls.Add(this.grpDataServers);
      this.tabPageServers.Location = new System.Drawing.Point(4, 22);
      this.tabPageServers.Name = "tabPageServers";
      this.tabPageServers.Padding = new System.Windows.Forms.Padding(3);
      this.tabPageServers.Size = new System.Drawing.Size(790, 540);
      this.tabPageServers.TabIndex = 1;
      this.tabPageServers.Text = "Servers";
      this.tabPageServers.UseVisualStyleBackColor = true;
      // 
      // grpFileServers
      // 
      this.grpFileServers.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.grpFileServers.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.grpFileServers.BackColor = System.Drawing.Color.Transparent;
      this.grpFileServers.Controls.Add(this.lvFileServers);
      this.grpFileServers.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      this.grpFileServers.Location = new System.Drawing.Point(6, 358);
      this.grpFileServers.Name = "grpFileServers";
      this.grpFileServers.Size = new System.Drawing.Size(784, 174);
      this.grpFileServers.TabIndex = 18;
      this.grpFileServers.TabStop = false;
      this.grpFileServers.Text = "FileServers:";
      // 
      // lvFileServers
      // 
      this.lvFileServers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.lvFileServers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colFileServerProtocol,
            this.colFileServerConnectionName,
            this.colFileServerNode,
            this.colFileServerMachine,
            this.colFileServerState,
            this.colFileServerRoot});
      this.lvFileServers.FullRowSelect = true;
      this.lvFileServers.GridLines = true;
      this.lvFileServers.Location = new System.Drawing.Point(14, 19);
      this.lvFileServers.MultiSelect = false;
      this.lvFileServers.Name = "lvFileServers";
      this.lvFileServers.Size = new System.Drawing.Size(757, 149);
      this.lvFileServers.TabIndex = 10;
      this.lvFileServers.UseCompatibleStateImageBehavior = false;
      this.lvFileServers.View = System.Windows.Forms.View.Details;
      // 
      // colFileServerProtocol
      // 
      this.colFileServerProtocol.Text = "Protocol";
      this.colFileServerProtocol.Width = 100;
      // 
      // colFileServerConnectionName
      // 
      this.colFileServerConnectionName.Name = "colFileServerConnectionName";
      this.colFileServerConnectionName.Text = "Connection Name";
      this.colFileServerConnectionName.Width = 105;
      // 
      // colFileServerNode
      // 
      this.colFileServerNode.Name = "colFileServerNode";
      this.colFileServerNode.Text = "Node";
      this.colFileServerNode.Width = 110;
      // 
      // colFileServerMachine
      // 
      this.colFileServerMachine.Name = "colFileServerMachine";
      this.colFileServerMachine.Text = "Machine";
      this.colFileServerMachine.Width = 88;
      // 
      // colFileServerState
      // 
      this.colFileServerState.Name = "colFileServerState";
      this.colFileServerState.Text = "State";
      this.colFileServerState.Width = 153;
      // 
      // colFileServerRoot
      // 
      this.colFileServerRoot.Name = "colFileServerRoot";
      this.colFileServerRoot.Text = "Root";
      this.colFileServerRoot.Width = 88;
      // 
      // grpDataServers
      // 
      this.grpDataServers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.grpDataServers.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.grpDataServers.BackColor = System.Drawing.Color.Transparent;
      this.grpDataServers.Controls.Add(this.lvDataServers);
      this.grpDataServers.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      this.grpDataServers.Location = new System.Drawing.Point(6, 6);
      this.grpDataServers.Name = "grpDataServers";
      this.grpDataServers.Size = new System.Drawing.Size(776, 346);
      this.grpDataServers.TabIndex = 17;
      this.grpDataServers.TabStop = false;
      this.grpDataServers.Text = "DataServers:";
      // 
      // lvDataServers
      // 
      this.lvDataServers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.lvDataServers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2,
            this.colServerConnectionName,
            this.colServerNode,
            this.colMachine,
            this.colServerGroups,
            this.colServerTags,
            this.colServerState});
      this.lvDataServers.FullRowSelect = true;
      this.lvDataServers.GridLines = true;
      this.lvDataServers.Location = new System.Drawing.Point(14, 22);
      this.lvDataServers.MultiSelect = false;
      this.lvDataServers.Name = "lvDataServers";
      this.lvDataServers.Size = new System.Drawing.Size(749, 318);
      this.lvDataServers.TabIndex = 11;
      this.lvDataServers.UseCompatibleStateImageBehavior = false;
      this.lvDataServers.View = System.Windows.Forms.View.Details;
      // 
      // columnHeader2
      // 
      this.columnHeader2.Text = "Protocol";
      this.columnHeader2.Width = 100;
      // 
      // colServerConnectionName
      // 
      this.colServerConnectionName.Name = "colServerConnectionName";
      this.colServerConnectionName.Text = "Connection Name";
      this.colServerConnectionName.Width = 105;
      // 
      // colServerNode
      // 
      this.colServerNode.Name = "colServerNode";
      this.colServerNode.Text = "Node";
      this.colServerNode.Width = 110;
      // 
      // colMachine
      // 
      this.colMachine.Name = "colMachine";
      this.colMachine.Text = "Machine";
      this.colMachine.Width = 88;
      // 
      // colServerGroups
      // 
      this.colServerGroups.Name = "colServerGroups";
      this.colServerGroups.Text = "Groups";
      // 
      // colServerTags
      // 
      this.colServerTags.Name = "colServerTags";
      this.colServerTags.Text = "Tags";
      // 
      // colServerState
      // 
      this.colServerState.Name = "colServerState";
      this.colServerState.Text = "State";
      this.colServerState.Width = 153;
      // 
      // CommStatus
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(798, 566);
      this.Controls.Add(this.tabControl1);
      this.Name = "CommStatus";
      this.Text = "CommStatus";
      this.tabControl1.ResumeLayout(false);
      this.tabPageMachines.ResumeLayout(false);
      this.groupBox1.ResumeLayout(false);
      this.panel3.ResumeLayout(false);
      this.panel3.PerformLayout();
      this.tabPageServers.ResumeLayout(false);
      this.grpFileServers.ResumeLayout(false);
      this.grpDataServers.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

    /// <summary>
    /// Controls created in InitializeComponent. The column order of both list views must match the
    /// sub-item order written by the two Add...StatusItem methods.
    /// </summary>
    private System.Windows.Forms.TabControl tabControl1;
    private System.Windows.Forms.TabPage tabPageMachines;
    private System.Windows.Forms.TabPage tabPageServers;
    private System.Windows.Forms.GroupBox grpFileServers;
    private System.Windows.Forms.ListView lvFileServers;
    private System.Windows.Forms.ColumnHeader colFileServerProtocol;
    private System.Windows.Forms.ColumnHeader colFileServerConnectionName;
    private System.Windows.Forms.ColumnHeader colFileServerNode;
    private System.Windows.Forms.ColumnHeader colFileServerMachine;
    private System.Windows.Forms.ColumnHeader colFileServerState;
    private System.Windows.Forms.ColumnHeader colFileServerRoot;
    private System.Windows.Forms.GroupBox grpDataServers;
    private System.Windows.Forms.ListView lvDataServers;
    private System.Windows.Forms.ColumnHeader columnHeader2;
    private System.Windows.Forms.ColumnHeader colServerConnectionName;
    private System.Windows.Forms.ColumnHeader colServerNode;
    private System.Windows.Forms.ColumnHeader colMachine;
    private System.Windows.Forms.ColumnHeader colServerGroups;
    private System.Windows.Forms.ColumnHeader colServerTags;
    private System.Windows.Forms.ColumnHeader colServerState;
    private System.Windows.Forms.Panel panel3;
    private System.Windows.Forms.Label lbDescription;
    private DRAVEVIO.Robotics.Paint.RobView.DefaultSelectors.Machine.GridPanel gridPanel1;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.Label lbConnectionStatus;

    #endregion

  }
}
