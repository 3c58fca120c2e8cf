/*
 * Shows paint-process status for the machine picked in a machine selector, and offers toolbar
 * commands to start, stop, reset errors, toggle the applicator and material supply, and warmstart
 * the controller. It is a WinForms plugin page that hosts WPF views through ElementHost. When the
 * selection changes, it unsubscribes from the previous machine's events and data-server group and
 * resets the view to default status. It then binds to the new machine's paint process, job queue,
 * conveyor and a cycle-time tag, and pushes their current state into the production view. Commands
 * disable every toolbar button, run on thread-pool threads, and re-enable buttons in a finally
 * block. Which buttons come back depends on the user's access levels, which are refreshed on each
 * login change, together with connection and robot state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.IO;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.JobQueue;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using System.Windows.Input;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl
{
  //UAS Functions

  [UASFunction("JobQueue", 
    "Allow users to perform JobQueue operations")]
  [UASFunction("Process Control", 
    "Allow users to perform process operations")]
  [UASFunction("Cavity", 
    "Allow users to perform Cavity operations")]

  [PluginInfo("Production Control", 
    "Production", 
    "factory24.png")]
  [PluginIcon("Production Control", 
    "Production Control", 
    "factory32.png")]
  public class ProductionPlugin : PluginBase
  {
    /// <summary>
    /// Used with BeginInvoke so HideControls can re-run itself on the UI thread when it is called
    /// from another thread.
    /// </summary>
    private delegate void InvokeMethodDelegate();

    /// <summary>
    /// Tag path added to the controller data-server group in SetupSignals; each group update passes
    /// the tag to the production view as the last cycle time.
    /// </summary>
    private const string LASTCYCLETIME_TAGNAME = 
      "Rapid.pnttask.global.nLastCycleTime";

    /// <summary>
    /// Data-server group created per selected machine in SetupSignals and null when none is bound;
    /// RemoveSignals takes it off the data server of the machine in _machine, so it must be
    /// released before _machine changes.
    /// </summary>
    private IDataServerGroup _controllerGroup;
    /// <summary>
    /// Tag inside _controllerGroup; null whenever no group is set up.
    /// </summary>
    private IDataServerTag _lastCycleTimeTag;
    /// <summary>
    /// Paint process of the selected machine, from GetProcess&lt;IPaint&gt;; every command worker
    /// checks it for null before use.
    /// </summary>
    private IPaint _paintProcess;
    /// <summary>
    /// Status, job queue and conveyor are set only when the machine has a paint process, and
    /// RemovePaintProcessEvents sets them back to null.
    /// </summary>
    private IProcessStatus _paintProcessStatus;
    private IJobQueue _jobQueue;
    private IConveyor _conveyor;
    private IMachineSelector _machineSelector;
    /// <summary>
    /// Currently selected machine; replaced only in the selection handler, after the old machine's
    /// subscriptions are removed.
    /// </summary>
    private IMachine _machine;
    /// <summary>
    /// The three access levels are re-read on every login change; only AccessLevel.FullAccess
    /// enables the matching buttons.
    /// </summary>
    private AccessLevel _jobQueueAccess;
    private AccessLevel _cavitiesAccess;
    private AccessLevel _processsAccess;
    /// <summary>
    /// Held while reading connection and process state in SetMachineConnected, UpdateProcessStatus
    /// and UpdateCurrentJob, so each reading is taken as one group.
    /// </summary>
    private Object _processLock = new Object();

    #region Class Constructor

    /// <summary>
    /// True between plugin activation and deactivation; process status and conveyor updates are
    /// pushed to the view only while this is set.
    /// </summary>
    private bool _active;

    /// <summary>
    /// Builds the controls, then lets a left click on the main production view close the overlay
    /// panels.
    /// </summary>
    public ProductionPlugin()
    {
      // Must run first, because production1 and every other control is created here.
      InitializeComponent();
      // Hacked to hide JobQueue;
      this.production1.MouseLeftButtonDown += new MouseButtonEventHandler(
        this.production1_MouseLeftButtonDown);
    }

    /// <summary>
    /// A left click anywhere on the production view hides the job queue, cavities and start menu
    /// overlays.
    /// </summary>
    private void production1_MouseLeftButtonDown(object sender, 
      MouseButtonEventArgs e)
    {
      this.HideControls();
    }

    /// <summary>
    /// Order matters: access levels are read before the machine is bound, so the first
    /// EnableToolStripButtons call sees real access values.
    /// </summary>
    protected override void OnPluginInit()
    {
      // Set plugin menu
      this.Plugin.Menu = this.toolStrip1;

      // Enable/disable user access
      this.API.UAS.OnUserLoginChanged += new UserLoginChanged(
        this.UAS_OnUserLoginChanged);
      // Called once directly so the access fields and buttons are set before any login change
      // happens.
      this.UAS_OnUserLoginChanged();

      // Machine selector
      this._machineSelector = this.API.PlantStructure.Selector.ShowMachineSelector(this);
      // Subscribe before the synthetic call below, so that later selections are also handled.
      this._machineSelector.SelectedChangedEvent += new EventHandler<MachineSelectorEventArgs>(this._machineSelector_SelectedChangedEvent);
      // Call event for current machine.
      this._machineSelector_SelectedChangedEvent(this, 
        new MachineSelectorEventArgs(this._machineSelector.Selected));

      // Base initialization runs after the page has bound to the current machine.
      base.OnPluginInit();
    }

    /// <summary>
    /// Re-reads the access levels named in the UASFunction attributes on this class, then rebuilds
    /// button states.
    /// </summary>
    private void UAS_OnUserLoginChanged()
    {
      this._jobQueueAccess = this.API.UAS.GetAccessLevel(this.Plugin, 
        "JobQueue");
      this._cavitiesAccess = this.API.UAS.GetAccessLevel(this.Plugin, 
        "Cavity");
      this._processsAccess = this.API.UAS.GetAccessLevel(this.Plugin, 
        "Process Control");
      // Clearing first matters because EnableToolStripButtons sets some buttons only in certain
      // branches and returns early without a paint process; without it, buttons enabled for a
      // previous user could stay enabled.
      DisableToolStripButtons();
      EnableToolStripButtons();
    }

    /// <summary>
    /// Status updates are skipped while inactive, so activation pushes the current status at once.
    /// </summary>
    protected override void OnPluginActivate(object sender, 
      ActivationData activationdata)
    {
      this._active = true;
      UpdateProcessStatus();
    }

    /// <summary>
    /// Stops status and conveyor pushes until the plugin is activated again.
    /// </summary>
    protected override void OnPluginDeactivate()
    {
      this._active = false;
    }

    #endregion

    #region Data binding

    // De- and reregister events and refresh settings on machine selection 
    // changed
    private void _machineSelector_SelectedChangedEvent(object sender, 
      MachineSelectorEventArgs e)
    {
      // The overlays may be bound to the previous machine's process, so they are closed before
      // rebinding.
      HideControls();

      // Remove existing events
      RemoveMachineEvents();
      // Unsubscribes and nulls status, job queue and conveyor. RemoveSignals still needs the old
      // _machine to reach its data server, so both calls must come before _machine is replaced.
      RemovePaintProcessEvents();
      RemoveSignals();

      // Set machine
      this._machine = e.Machine;

      // Set status to empty
      SetDefaultStatus();
      // With a null machine, the view keeps default status and every button stays disabled.
      DisableToolStripButtons();

      // A machine without a paint process still gets connection and signal handling, but job
      // queue, status and conveyor stay null.
      if (this._machine != null)
      {
        this.production1.MachineName = this._machine.Name;

        // Get paint process and related objects
        this._paintProcess = this._machine.GetProcess<IPaint>();
        if (this._paintProcess != null)
        {
          this._jobQueue = this._paintProcess.JobQueue;
          this._paintProcessStatus = this._paintProcess.ProcessStatus;
          this._conveyor = this._paintProcess.Conveyor;
        }
        // Runs after the process fields are assigned, so button states reflect the new machine.
        EnableToolStripButtons();

        // Setup events
        SetupMachineEvents();
        SetupPaintProcessEvents();
        SetupSignals();

        // Get and exhibit status
        UpdateProcessStatus();
        UpdateCurrentJob();
        // Only a machine with a job queue can show a queue; otherwise the view keeps the state
        // left by SetDefaultStatus.
        if (this._jobQueue != null)
        {
          UpdateJobQueue(this._jobQueue.Queue);
        }
        // Connection state is pushed last, after status and job data.
        SetMachineConnected();
      }
    }

    /// <summary>
    /// Safe to call from any thread: when not on the UI thread, it queues itself with BeginInvoke
    /// and returns at once.
    /// </summary>
    private void HideControls()
    {
      if (this.InvokeRequired)
      {
        this.BeginInvoke(new InvokeMethodDelegate(HideControls));
        return;
      }

      elementHostJobQueue.Visible = false;
      elementHostCavities.Visible = false;
      elementHostStartProductionMenu.Visible = false;
    }

    /// <summary>
    /// A connection change affects both the connection indicators and the process status shown.
    /// </summary>
    private void _machine_ConnectionChanged(IMachine sender, object content, 
      bool connected)
    {
      SetMachineConnected();
      UpdateProcessStatus();
    }

    /// <summary>
    /// The robot state drives which start, stop and reset buttons are allowed, so buttons are
    /// rebuilt before the status is shown.
    /// </summary>
    private void _paintProcessStatus_StateChanged(object sender, 
      ProcessStatusEventArgs e)
    {
      EnableToolStripButtons();
      UpdateProcessStatus();
    }

    /// <summary>
    /// Program and material changes both refresh the combined current-job display.
    /// </summary>
    private void _jobQueue_MaterialChanged(object sender, IMaterial value)
    {
      UpdateCurrentJob();
    }

    private void _jobQueue_ProgramChanged(object sender, IProgram value)
    {
      UpdateCurrentJob();
    }

    /// <summary>
    /// The queue comes from the event arguments and is shown only when the controller is connected.
    /// </summary>
    private void _jobQueue_QueueChanged(object sender, 
      IList<IJobData> queue)
    {
      UpdateJobQueue(queue);
    }

    /// <summary>
    /// Uses the sending conveyor instead of _conveyor, and ignores updates while the plugin is
    /// inactive.
    /// </summary>
    private void _conveyor_ConveyorStateChanged(object sender, EventArgs e)
    {
      IConveyor conveyor = sender as IConveyor;
      if (conveyor != null && this._active)
      {
        this.production1.UpdateConveyor(conveyor.Connected, conveyor.Position, conveyor.Speed, conveyor.ObjectsInQueue, conveyor.WaitWorkObject);
      }
    }

    #endregion

    #region Helper funcs

    /// <summary>
    /// Clears the production view to its empty state when a machine is (de)selected.
    /// </summary>
    private void SetDefaultStatus()
    {
      this.production1.SetDefaultStatus();
    }

    /// <summary>
    /// Both flags are read under _processLock, and the view is called after the lock is released.
    /// </summary>
    private void SetMachineConnected()
    {
      Boolean controllerConnected = false;
      Boolean ipsConnected = false;

      lock (this._processLock)
      {
        // Get connection info
        controllerConnected = IsControllerConnected();
        ipsConnected = IsIpsConnected();
      }

      // Sync calls on UI thread
      production1.MachineConnected(controllerConnected, ipsConnected);
    }

    /// <summary>
    /// True only when a machine is selected, it has an IPS, and that IPS reports Connected.
    /// </summary>
    private Boolean IsIpsConnected()
    {
      return this._machine != null &&
        this._machine.IPS != null &&
        this._machine.IPS.Connected;
    }

    /// <summary>
    /// Does nothing while the plugin is inactive or no paint process status is bound; otherwise it
    /// passes the status together with both connection flags.
    /// </summary>
    private void UpdateProcessStatus()
    {
      lock (this._processLock)
      {
        if (this._paintProcessStatus != null && 
          this._active)
        {
          // Update Status
          this.production1.UpdateProcessStatus(this._paintProcessStatus, 
            IsControllerConnected(), IsIpsConnected());
         }
      }
    }
     
    /// <summary>
    /// Sends the job queue's current program and material to the view; does nothing without a job
    /// queue.
    /// </summary>
    private void UpdateCurrentJob()
    {
      lock (this._processLock)
      {
        if (this._jobQueue != null)
        {
          this.production1.UpdateCurrentJob(this._jobQueue.Program, this._jobQueue.Material);
        }
      }
    }

    /// <summary>
    /// When the controller is disconnected the call is skipped, so the view keeps whatever queue it
    /// showed before.
    /// </summary>
    private void UpdateJobQueue(IList<IJobData> queue)
    {
      if (IsControllerConnected())
      {
        this.production1.UpdateJobQueue(queue);
      }
    }

    /// <summary>
    /// True only when a machine is selected, it has a controller, and that controller reports
    /// Connected.
    /// </summary>
    private Boolean IsControllerConnected()
    {
      return this._machine != null && 
        this._machine.Controller != null && 
        this._machine.Controller.Connected;
    }

    #endregion

    #region Production Control

    /// <summary>
    /// Handles a choice in the start menu: closes the menu, locks the toolbar, and starts the robot
    /// on a pool thread with the chosen StartupMode.
    /// </summary>
    private void StartProductionMenu_OnButtonClicked(object sender, 
      StartProductionMenuEventArgs e)
    {
      // Hide menu
      ShowStartProductionMenu(false);
      DisableToolStripButtons();

      // Start production
      ThreadPool.QueueUserWorkItem(new WaitCallback(StartRobot), e.StartupMode);
    }

    /// <summary>
    /// Toggles the start menu overlay.
    /// </summary>
    private void btnStartRobot_Click(object sender, EventArgs e)
    {
      if (this.elementHostStartProductionMenu.Visible)
      {
        ShowStartProductionMenu(false);
      }
      else
      {
        ShowStartProductionMenu(true);
      }
    }

    /// <summary>
    /// Showing the menu brings it to the front and loads it with the current robot state; hiding it
    /// also detaches its button handler.
    /// </summary>
    private void ShowStartProductionMenu(Boolean show)
    {
      if (show)
      {
        this.elementHostStartProductionMenu.Visible = true;
        this.elementHostStartProductionMenu.BringToFront();
        if (this._paintProcessStatus != null)
        {
          // Without a status the menu keeps the state it last had.
          this.startProductionMenu1.SetState(this._paintProcessStatus.RobotState);
        }
        // Removing before adding keeps exactly one subscription, even when the menu is shown
        // several times in a row.
        this.startProductionMenu1.OnButtonClicked -= new EventHandler<StartProductionMenuEventArgs>(StartProductionMenu_OnButtonClicked);
        this.startProductionMenu1.OnButtonClicked += new EventHandler<StartProductionMenuEventArgs>(StartProductionMenu_OnButtonClicked);
      }
      else
      {
        this.elementHostStartProductionMenu.SendToBack();
        this.elementHostStartProductionMenu.Visible = false;
        this.startProductionMenu1.OnButtonClicked -= new EventHandler<StartProductionMenuEventArgs>(StartProductionMenu_OnButtonClicked);
      }
    }

    /// <summary>
    /// Asks for confirmation with No as the default button; the stop runs only after Yes.
    /// </summary>
    private void btnStopRobot_Click(object sender, EventArgs e)
    {
      string title = Translation.GetString("Stop robot?", "Stop robot?");
      string body = Translation.GetString("Are you sure you want to stop the robot?", 
        "Are you sure you want to stop the robot?");
      // Confirm stop.
      if (MessageBox.Show(body, title,
        MessageBoxButtons.YesNo, MessageBoxIcon.Warning, 
        MessageBoxDefaultButton.Button2) == DialogResult.Yes)
      {
        // Buttons stay disabled until StopRobot's finally block rebuilds them.
        DisableToolStripButtons();
        ThreadPool.QueueUserWorkItem(new WaitCallback(this.StopRobot));
      }
    }

    /// <summary>
    /// Reset runs without confirmation; the toolbar is locked until ResetError finishes.
    /// </summary>
    private void btnResetError_Click(object sender, EventArgs e)
    {
      DisableToolStripButtons();
      ThreadPool.QueueUserWorkItem(new WaitCallback(this.ResetError));
    }

    /// <summary>
    /// Runs on a thread-pool thread. A false result from Start is logged as an operator warning,
    /// and exceptions go to the internal log.
    /// </summary>
    private void StartRobot(object startupMode)
    {
      try
      {
        if (this._paintProcess != null)
        {
          // If the argument is not a StartupMode, the robot is started in StartupMode.Continue.
          if (startupMode is StartupMode)
          {
            StartupMode mode = (StartupMode)startupMode;
            if (!this._paintProcess.PaintCommands.Start(mode))
            {
              Logger.Operator.LogWarningMessage("Production Control", "Failed to start robot");
            }
          }
          else
          {
            if (!this._paintProcess.PaintCommands.Start(StartupMode.Continue))
            {
              Logger.Operator.LogWarningMessage("Production Control", "Failed to start robot");
            }
          }
        }
      }
      catch (Exception exception)
      {
        Logger.Internal.LogException(exception);
      }
      finally
      {
        // Runs even after a failure; EnableToolStripButtons marshals itself to the UI thread.
        EnableToolStripButtons();
      }
    }

    /// <summary>
    /// Runs on a pool thread; a false result from Stop becomes an operator warning.
    /// </summary>
    private void StopRobot(object obj)
    {
      try
      {
        if (this._paintProcess != null)
        {
          if (!this._paintProcess.PaintCommands.Stop())
          {
            Logger.Operator.LogWarningMessage("Production Control", "Failed to stop robot");
          }
        }
      }
      catch (Exception exception)
      {
        Logger.Internal.LogException(exception);
      }
      finally
      {
        EnableToolStripButtons();
      }
    }

    /// <summary>
    /// Failures in ResetError itself are caught by the inner handler and logged only internally;
    /// the outer handler also shows an operator warning.
    /// </summary>
    private void ResetError(object obj)
    {
      try
      {
        if (this._paintProcess != null)
        {
          try
          {
            // A false result is reported to the operator as a warning.
            if (!this._paintProcess.PaintCommands.ResetError())
            {
              Logger.Operator.LogWarningMessage("Production Control", 
                "Reset Error");
            }
          }
          catch (Exception exception)
          {
            Logger.Internal.LogException(exception);
          }
        }
      }
      catch (Exception exception)
      {
        Logger.Internal.LogException(exception);
        Logger.Operator.LogWarningMessage("Production Control", 
          "Reset Error");
      }
      finally
      {
        EnableToolStripButtons();
      }
    }

    #endregion

    #region Toolstrip buttons

    /// <summary>
    /// Rebuilds button states from access levels, connection flags and process status; safe to call
    /// from any thread because it re-queues itself on the UI thread.
    /// </summary>
    private void EnableToolStripButtons()
    {
      if (this.InvokeRequired)
      {
        this.BeginInvoke(new MethodInvoker(EnableToolStripButtons));
        return;
      }

      // Without a paint process or status the buttons are left as they are, which after
      // DisableToolStripButtons means all disabled.
      if (this._paintProcess == null || this._paintProcessStatus == null)
      {
        return;
      }

      // Access levels
      this.btnJobQueue.Enabled = this._jobQueue != null && this.JobQueueAccess();
      this.btnCavities.Enabled = this._paintProcess.MaterialChange != null && this.CavityAccess();

      // Warmstart, reset and start/stop are only re-evaluated with a connected controller;
      // otherwise they keep their earlier state.
      if (IsControllerConnected())
      {
        this.btnWarmstart.Enabled = this.ProcessControlAccess();

        // Error
        if (this._paintProcessStatus.RobotError || 
          this._paintProcessStatus.ProcessError)
        {
          // Reset is offered only when the robot or process reports an error and the user has full
          // process access.
          this.btnResetError.Enabled = this.ProcessControlAccess();
        }
        else
        {
          this.btnResetError.Enabled = false;
        }

        // Start/Stop
        if (this._paintProcessStatus.RobotState == PluginAPI.Process.Paint.Status.Stopping ||
          this._paintProcessStatus.RobotState == PluginAPI.Process.Paint.Status.Resetting)
        {
          // No control during these states
          this.btnStartRobot.Enabled = false;
          // Example: in Stopping or Resetting, Start is off and Stop follows process access.
          this.btnStopRobot.Enabled = this.ProcessControlAccess();
        }
        else if (this._paintProcessStatus.RobotState == 
          PluginAPI.Process.Paint.Status.Stopped || 
          this._paintProcessStatus.RobotState == 
          PluginAPI.Process.Paint.Status.Unknown)
        {
          // A stopped robot, or one in an unknown state, can only be started.
          this.btnStartRobot.Enabled = this.ProcessControlAccess();
          this.btnStopRobot.Enabled = false;
        }
        else
        {
          // Any other robot state allows reset, start and stop, each gated by process access.
          this.btnResetError.Enabled = this.ProcessControlAccess();
          this.btnStartRobot.Enabled = this.ProcessControlAccess();
          this.btnStopRobot.Enabled = this.ProcessControlAccess();
        }
      }

      // Applicator controls are only re-evaluated while the IPS is connected.
      if (IsIpsConnected())
      {
        // Applicator
        if (this._paintProcessStatus.ApplicatorExist)
        {
          // Tag records the applicator's current enabled state; btnApplicator_Click passes it to
          // ToogleApplicatorEnabled, which writes the opposite value.
          if (this._paintProcessStatus.ApplicatorEnable)
          {
            this.btnApplicator.Enabled = this.ProcessControlAccess();
            this.btnApplicator.Image = Properties.Resources.applicatorDisabled24;
            this.btnApplicator.ToolTipText = "Disable Applicator";
            this.btnApplicator.Tag = true;
          }
          else
          {
            this.btnApplicator.Enabled = this.ProcessControlAccess();
            this.btnApplicator.Image = Properties.Resources.applicator24;
            this.btnApplicator.ToolTipText = "Enable Applicator";
            this.btnApplicator.Tag = false;
          }
        }
        else
        {
          // With no applicator the button is disabled and Tag is false.
          this.btnApplicator.Enabled = false;
          this.btnApplicator.Image = Properties.Resources.applicator24;
          this.btnApplicator.ToolTipText = "Applicator not found";
          this.btnApplicator.Tag = false;
        }
      }

      // Tag false makes a click call MaterialSupply.Enable, and Tag true makes it call Disable.
      // Which one applies depends on whether ProcessState is Execute or Starting.
      if (IsControllerConnected())
      {
        // Material Supply
        if (this._paintProcessStatus.ProcessState == RapidState.Execute || 
          this._paintProcessStatus.ProcessState == RapidState.Starting)
        {
          this.btnMaterialSupply.Enabled = this.ProcessControlAccess();
          this.btnMaterialSupply.Image = Properties.Resources.MaterialSupply24;
          this.btnMaterialSupply.ToolTipText = "Enable Material Supply";
          this.btnMaterialSupply.Tag = false;
        }
        else
        {
          this.btnMaterialSupply.Enabled = this.ProcessControlAccess();
          this.btnMaterialSupply.Image = Properties.Resources.MaterialSupplyDisabled24;
          this.btnMaterialSupply.ToolTipText = "Disable Material Supply";
          this.btnMaterialSupply.Tag = true;
        }
      }
    }

    /// <summary>
    /// Each access check is true only for AccessLevel.FullAccess; any lower level disables the
    /// matching buttons.
    /// </summary>
    private bool ProcessControlAccess()
    {
      return this._processsAccess == AccessLevel.FullAccess;
    }

    private bool CavityAccess()
    {
      return this._cavitiesAccess == AccessLevel.FullAccess;
    }

    private bool JobQueueAccess()
    {
      return this._jobQueueAccess == AccessLevel.FullAccess;
    }

    /// <summary>
    /// Turns off every command button and marshals to the UI thread when needed; the production log
    /// button is not affected.
    /// </summary>
    private void DisableToolStripButtons()
    {
      if (this.InvokeRequired)
      {
        this.BeginInvoke(new MethodInvoker(DisableToolStripButtons));
        return;
      }
      btnWarmstart.Enabled = false;
      btnStartRobot.Enabled = false;
      btnStopRobot.Enabled = false;
      btnResetError.Enabled = false;
      btnApplicator.Enabled = false;
      btnMaterialSupply.Enabled = false;
      btnJobQueue.Enabled = false;
      btnCavities.Enabled = false;
    }

    /// <summary>
    /// Tag is read on the UI thread when the button is clicked and passed to the worker as its
    /// state object.
    /// </summary>
    private void btnApplicator_Click(object sender, EventArgs e)
    {
      this.DisableToolStripButtons();
      ThreadPool.QueueUserWorkItem(new WaitCallback(this.ToogleApplicatorEnabled), 
        this.btnApplicator.Tag);
    }

    private void btnMaterialSupply_Click(object sender, EventArgs e)
    {
      this.DisableToolStripButtons();
      ThreadPool.QueueUserWorkItem(new WaitCallback(this.ToogleMaterialSupply), 
        this.btnMaterialSupply.Tag);
    }

    /// <summary>
    /// Only the first applicator in the list is changed; with no applicators nothing happens except
    /// rebuilding the buttons.
    /// </summary>
    private void ToogleApplicatorEnabled(object enabled)
    {
      try
      {
        if (this._paintProcess != null &&
          this._paintProcess.Applicators != null &&
          this._paintProcess.Applicators.Count > 0)
        {
          this._paintProcess.Applicators[0].Enable = !(bool)enabled;
        }
      }
      catch (Exception exception)
      {
        Logger.Internal.LogException(exception);
        Logger.Operator.LogWarningMessage("Production Control", "Applicator Enable/Disable Error");
      }
      finally
      {
        EnableToolStripButtons();
      }
    }

    /// <summary>
    /// The boxed Tag selects the action: false calls Enable and true calls Disable. Errors are
    /// logged internally and shown as an operator warning.
    /// </summary>
    private void ToogleMaterialSupply(object enabled)
    {
      try
      {
        if (this._paintProcess != null)
        {
          if (!(bool)enabled)
          {
            this._paintProcess.MaterialSupply.Enable();
          }
          else
          {
            this._paintProcess.MaterialSupply.Disable();
          }
        }
      }
      catch (Exception exception)
      {
        Logger.Internal.LogException(exception);
        Logger.Operator.LogWarningMessage("Production Control", 
          "Material Supply Enable/Disable Error");
      }
      finally
      {
        EnableToolStripButtons();
      }
    }


    /// <summary>
    /// Asks for confirmation only when a controller exists; the outer handler catches failures
    /// before the work is queued.
    /// </summary>
    private void btnWarmstart_Click(object sender, EventArgs e)
    {
      // Confirm restart.
      try
      {
        if (this._machine != null && this._machine.Controller != null)
        {
          string title = Translation.GetString("Restart Controller?", "Restart Controller?");
          string body = Translation.GetString("Are you sure you want to warmstart the controller?", "Are you sure you want to warmstart the controller?");

          if (MessageBox.Show(body, title, 
            MessageBoxButtons.YesNo, MessageBoxIcon.Warning, 
            MessageBoxDefaultButton.Button2) == DialogResult.Yes)
          {
            // Restart runs on a pool thread so the UI stays responsive during the warm start. It
            // restarts the confirmed controller, even if the machine selection changes meanwhile.
            IController controller = this._machine.Controller;
            ThreadPool.QueueUserWorkItem(delegate { 
              bool restarted = false;
              try
              {
                restarted = controller.Restart();
              }
              catch (Exception exception)
              {
                Logger.Internal.LogException(exception);
              }
              // A false result and an exception both end in the same operator warning, because
              // restarted stays false.
              if (restarted)
              {
                Logger.Operator.LogInformationMessage(this.Name,
                  "Warmstart of controller " +
                  controller.Name + " successful.");
              }
              else
              {
                Logger.Operator.LogWarningMessage(this.Name,
                  "Failed to warmstart the controller. " + 
                  "See internal log for details.");
              }
            });
          }
        }
      }
      catch (Exception exception)
      {
        Logger.Internal.LogException(exception);
      }
    }

    /// <summary>
    /// Toggles the job queue overlay; the control is unbound when hidden and bound to the current
    /// paint process when shown.
    /// </summary>
    private void btnJobQueue_Click(object sender, EventArgs e)
    {
      if (this._jobQueue != null)
      {
        if (this.elementHostJobQueue.Visible)
        {
          ShowJobQueue(false);
          this.jobQueueControl1.Databind(null);
        }
        else
        {
          this.jobQueueControl1.Databind(this._paintProcess);
          ShowJobQueue(true);
        }
      }
    }

    /// <summary>
    /// Keeps the start menu above the job queue and keeps the cavities panel directly below it.
    /// Example: job queue at Y 0 with height 304 puts cavities at Y 304; hiding the queue moves
    /// cavities back to Y 0.
    /// </summary>
    private void ShowJobQueue(bool show)
    {
      if (show)
      {
        this.elementHostJobQueue.Visible = true;
        this.elementHostJobQueue.BringToFront();
        if (this.elementHostStartProductionMenu.Visible)
          this.elementHostStartProductionMenu.BringToFront();
        if (this.elementHostCavities.Visible)
          this.elementHostCavities.Location = new System.Drawing.Point(this.elementHostCavities.Location.X, elementHostJobQueue.Location.Y + elementHostJobQueue.Height);
      }
      else
      {
        this.elementHostJobQueue.SendToBack();
        this.elementHostJobQueue.Visible = false;
        if (this.elementHostCavities.Visible)
          this.elementHostCavities.Location = new System.Drawing.Point(this.elementHostCavities.Location.X, 0);
      }
    }

    /// <summary>
    /// Toggles the cavities overlay, binding it only while it is shown; does nothing without a
    /// paint process.
    /// </summary>
    private void btnCavities_Click(object sender, EventArgs e)
    {
      if (this._paintProcess != null)
      {
        if (this.elementHostCavities.Visible)
        {
          ShowCavities(false);
          this.cavityControl1.Databind(null);
        }
        else
        {
          this.cavityControl1.Databind(this._paintProcess);
          ShowCavities(true);
        }
      }
    }

    /// <summary>
    /// Before showing, cavities are placed under a visible job queue or at the top; the start menu
    /// stays in front.
    /// </summary>
    private void ShowCavities(bool show)
    {
      if (show)
      {
        if (this.elementHostJobQueue.Visible)
          this.elementHostCavities.Location = new System.Drawing.Point(this.elementHostCavities.Location.X, elementHostJobQueue.Location.Y + elementHostJobQueue.Height);
        else
          this.elementHostCavities.Location = new System.Drawing.Point(this.elementHostCavities.Location.X, 0);

        this.elementHostCavities.Visible = true;
        this.elementHostCavities.BringToFront();
        if (this.elementHostStartProductionMenu.Visible)
          this.elementHostStartProductionMenu.BringToFront();
      }
      else
      {
        this.elementHostCavities.SendToBack();
        this.elementHostCavities.Visible = false;
        // Reset to the top so the next show starts from a known position.
        this.elementHostCavities.Location = new System.Drawing.Point(this.elementHostCavities.Location.X, 0);
      }
    }

    #region Setup - Cleanup

    /// <summary>
    /// Subscribes to connection changes of the selected machine; RemoveMachineEvents removes the
    /// same handler.
    /// </summary>
    private void SetupMachineEvents()
    {
      if (this._machine != null)
      {
        this._machine.ConnectionChanged += new ConnectionChangedDelegate(_machine_ConnectionChanged);
      }
    }

    private void RemoveMachineEvents()
    {
      if (this._machine != null)
      {
        this._machine.ConnectionChanged -= new ConnectionChangedDelegate(_machine_ConnectionChanged);
      }
    }

    /// <summary>
    /// Each source is subscribed only if present, which matches the null checks in
    /// RemovePaintProcessEvents.
    /// </summary>
    private void SetupPaintProcessEvents()
    {
      if (this._paintProcessStatus != null)
      {
        this._paintProcessStatus.StateChanged += new EventHandler<ProcessStatusEventArgs>(_paintProcessStatus_StateChanged);
      }

      if (this._jobQueue != null)
      {
        this._jobQueue.QueueChanged += new QueueChangedEventHandler(_jobQueue_QueueChanged);
        this._jobQueue.ProgramChanged += new PluginAPI.Process.ChangedEventHandler<object, PluginAPI.Process.Paint.IProgram>(_jobQueue_ProgramChanged);
        this._jobQueue.MaterialChanged += new PluginAPI.Process.ChangedEventHandler<object, PluginAPI.Process.Paint.IMaterial>(_jobQueue_MaterialChanged);
      }

      if (this._conveyor != null)
      {
        this._conveyor.ConveyorStateChanged += new EventHandler(_conveyor_ConveyorStateChanged);
      }
    }

    /// <summary>
    /// Unsubscribes and nulls each reference, so a repeated call does nothing, and later null
    /// checks treat the process as unbound.
    /// </summary>
    private void RemovePaintProcessEvents()
    {
      if (this._paintProcessStatus != null)
      {
        this._paintProcessStatus.StateChanged -= new EventHandler<ProcessStatusEventArgs>(_paintProcessStatus_StateChanged);
        this._paintProcessStatus = null;
      }

      if (this._jobQueue != null)
      {
        this._jobQueue.QueueChanged -= new QueueChangedEventHandler(_jobQueue_QueueChanged);
        this._jobQueue.ProgramChanged -= new PluginAPI.Process.ChangedEventHandler<object, PluginAPI.Process.Paint.IProgram>(_jobQueue_ProgramChanged);
        this._jobQueue.MaterialChanged -= new PluginAPI.Process.ChangedEventHandler<object, PluginAPI.Process.Paint.IMaterial>(_jobQueue_MaterialChanged);
        this._jobQueue = null;
      }

      if (this._conveyor != null)
      {
        this._conveyor.ConveyorStateChanged -= new EventHandler(_conveyor_ConveyorStateChanged);
        this._conveyor = null;
      }
    }

    /// <summary>
    /// Creates the group only if none exists, so RemoveSignals must run first when the machine
    /// changes.
    /// </summary>
    private void SetupSignals()
    {
      if ((this._controllerGroup == null) && 
        (this._machine != null) && 
        (this._machine.Controller != null) &&
        (this._machine.Controller.DataServer != null))
      {
        this._controllerGroup = this._machine.Controller.DataServer.AddServerGroup("ProductionControllerDataSignals");
        this._controllerGroup.OnGroupUpdate += new GroupUpdateCallback(_controllerGroup_OnGroupUpdate);
        this._lastCycleTimeTag = this._controllerGroup.AddTag(LASTCYCLETIME_TAGNAME);
        // The group is activated only after the handler and tag are in place, so the first update
        // already finds _lastCycleTimeTag.
        this._controllerGroup.Active = true;
      }
    }

    /// <summary>
    /// Passes the whole tag on every group update; the production view reads its value.
    /// </summary>
    private void _controllerGroup_OnGroupUpdate(
      IDataServerGroup group)
    {
      this.production1.SetLastCycleTime(this._lastCycleTimeTag);
    }

    /// <summary>
    /// Detaches the handler and tags, removes the group from the current machine's data server if
    /// one is reachable, and always clears both fields.
    /// </summary>
    private void RemoveSignals()
    {
      if (this._controllerGroup != null)
      {
        this._controllerGroup.OnGroupUpdate -= new GroupUpdateCallback(_controllerGroup_OnGroupUpdate);
        this._controllerGroup.RemoveAllTags();
        if ((this._machine != null) && 
          (this._machine.Controller != null) && 
          (this._machine.Controller.DataServer != null))
        {
          this._machine.Controller.DataServer.RemoveServerGroup(this._controllerGroup);
        }
        this._controllerGroup = null;
      }
      this._lastCycleTimeTag = null;
    }
    #endregion

    #endregion

    /// <summary>
    /// Opens the plugin registered as "Production Data" with no activation data.
    /// </summary>
    private void btnProductionLog_Click(object sender, EventArgs e)
    {
      PluginAPI.RobView.API.Plugins.ActivatePlugin("Production Data", null);
    }


    #region Dispose

    /// <summary>
    /// Besides the designer components, releases every subscription this page made, the data-server
    /// group and two of the element hosts before the base dispose.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        this.components.Dispose();
      }

      // Events
      if (this._machineSelector != null)
      {
        this._machineSelector.SelectedChangedEvent -= new EventHandler<DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors.MachineSelectorEventArgs>(this._machineSelector_SelectedChangedEvent);
      }
      if (this.startProductionMenu1 != null)
      {
        this.startProductionMenu1.OnButtonClicked -= new EventHandler<StartProductionMenuEventArgs>(StartProductionMenu_OnButtonClicked);
      }
      // Login-change events would otherwise keep calling into this page after disposal.
      this.API.UAS.OnUserLoginChanged -= new UserLoginChanged(this.UAS_OnUserLoginChanged);
      RemovePaintProcessEvents();
      RemoveSignals();
      this.elementHostProduction.Dispose();
      this.elementHostStartProductionMenu.Dispose();
      base.Dispose(disposing);
    }

    #endregion

    #region Component Designer generated code

    /// <summary>
    /// Designer-managed controls: a toolbar, the docked production view, and three overlay hosts
    /// for the start menu, job queue and cavities.
    /// </summary>
    private IContainer components;
    private ElementHost elementHostProduction;
    private Production production1;
    private ToolStrip toolStrip1;
    private ToolStripButton btnWarmstart;
    private ToolStripButton btnJobQueue;
    private ToolStripButton btnCavities;
    private ToolStripButton btnProductionLog;
    private ToolStripButton btnStartRobot;
    private ToolStripButton btnStopRobot;
    private ToolStripButton btnResetError;
    private ToolStripButton btnApplicator;
    private ToolStripButton btnMaterialSupply;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripSeparator toolStripSeparator2;
    private ElementHost elementHostStartProductionMenu;
    private StartProductionMenu startProductionMenu1;
    private ElementHost elementHostJobQueue;
    private JobQueueControl jobQueueControl1;
    private ElementHost elementHostCavities;
    private CavityControl cavityControl1;

    /// <summary>
    /// Designer layout: the overlays start hidden at the top-left corner, and the production view
    /// fills the page.
    /// </summary>
    private void InitializeComponent()
    {
      this.toolStrip1 = new ToolStrip();
      this.btnStartRobot = new ToolStripButton();
      this.btnStopRobot = new ToolStripButton();
      this.btnResetError = new ToolStripButton();
      this.btnApplicator = new ToolStripButton();
      this.btnMaterialSupply = new ToolStripButton();
      this.btnWarmstart = new ToolStripButton();
      this.toolStripSeparator1 = new ToolStripSeparator();
      this.btnJobQueue = new ToolStripButton();
      this.btnCavities = new ToolStripButton();
      this.btnProductionLog = new ToolStripButton();
      this.toolStripSeparator2 = new ToolStripSeparator();
      this.elementHostCavities = new ElementHost();
      this.cavityControl1 = new CavityControl();
      this.elementHostJobQueue = new ElementHost();
      this.jobQueueControl1 = new JobQueueControl();
      this.elementHostStartProductionMenu = new ElementHost();
      this.startProductionMenu1 = new StartProductionMenu();
      this.elementHostProduction = new ElementHost();
      this.production1 = new Production();
      this.toolStrip1.SuspendLayout();
      this.SuspendLayout();
      // 
      // toolStrip1
      // 
      this.toolStrip1.Items.AddRange(new ToolStripItem[] {
        this.btnStartRobot,
        this.btnStopRobot,
        this.btnResetError,
        this.btnApplicator,
        this.btnMaterialSupply,
        this.btnWarmstart,
        this.toolStripSeparator1,
        this.btnJobQueue,
        this.btnCavities,
        this.btnProductionLog,
        this.toolStripSeparator2});
      this.toolStrip1.Location = new System.Drawing.Point(0, 0);
      this.toolStrip1.Name = "toolStrip1";
      this.toolStrip1.Size = new Size(784, 31);
      this.toolStrip1.TabIndex = 1;
      this.toolStrip1.Text = "toolStrip1";
      // 
      // btnStartRobot
      // 
      this.btnStartRobot.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.btnStartRobot.Image = Properties.Resources.media_play_green24;
      this.btnStartRobot.ImageScaling = ToolStripItemImageScaling.None;
      this.btnStartRobot.ImageTransparentColor = Color.Magenta;
      this.btnStartRobot.Name = "btnStartRobot";
      this.btnStartRobot.Size = new Size(28, 28);
      this.btnStartRobot.ToolTipText = "Start Robot";
      this.btnStartRobot.Click += new EventHandler(this.btnStartRobot_Click);
      // 
      // btnStopRobot
      // 
      this.btnStopRobot.BackgroundImageLayout = ImageLayout.Center;
      this.btnStopRobot.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.btnStopRobot.Image = Properties.Resources.media_stop_red24;
      this.btnStopRobot.ImageScaling = ToolStripItemImageScaling.None;
      this.btnStopRobot.ImageTransparentColor = Color.Magenta;
      this.btnStopRobot.Name = "btnStopRobot";
      this.btnStopRobot.Size = new Size(28, 28);
      this.btnStopRobot.ToolTipText = "Stop Robot";
      this.btnStopRobot.Click += new EventHandler(this.btnStopRobot_Click);
      // 
      // btnResetError
      // 
      this.btnResetError.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.btnResetError.Image = Properties.Resources.resetErrorGreen24;
      this.btnResetError.ImageScaling = ToolStripItemImageScaling.None;
      this.btnResetError.ImageTransparentColor = Color.Magenta;
      this.btnResetError.Name = "btnResetError";
      this.btnResetError.Size = new Size(28, 28);
      this.btnResetError.Text = "Reset Robot Error";
      this.btnResetError.ToolTipText = "Reset Errors";
      this.btnResetError.Click += new EventHandler(this.btnResetError_Click);
      // 
      // btnApplicator
      // 
      this.btnApplicator.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.btnApplicator.Image = Properties.Resources.applicator24;
      this.btnApplicator.ImageScaling = ToolStripItemImageScaling.None;
      this.btnApplicator.ImageTransparentColor = Color.Magenta;
      this.btnApplicator.Name = "btnApplicator";
      this.btnApplicator.Size = new Size(28, 28);
      this.btnApplicator.Text = "Enable Applicator";
      this.btnApplicator.ToolTipText = "Applicator";
      this.btnApplicator.Click += new EventHandler(this.btnApplicator_Click);
      // 
      // btnMaterialSupply
      // 
      this.btnMaterialSupply.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.btnMaterialSupply.Image = Properties.Resources.MaterialSupplyDisabled24;
      this.btnMaterialSupply.ImageScaling = ToolStripItemImageScaling.None;
      this.btnMaterialSupply.ImageTransparentColor = Color.Magenta;
      this.btnMaterialSupply.Name = "btnMaterialSupply";
      this.btnMaterialSupply.Size = new Size(28, 28);
      this.btnMaterialSupply.Text = "Enable Material Supply";
      this.btnMaterialSupply.ToolTipText = "Material Supply";
      this.btnMaterialSupply.Click += new EventHandler(this.btnMaterialSupply_Click);
      // 
      // btnWarmstart
      // 
      this.btnWarmstart.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.btnWarmstart.Enabled = false;
      this.btnWarmstart.Image = Properties.Resources.nav_refresh_blue24_png;
      this.btnWarmstart.ImageScaling = ToolStripItemImageScaling.None;
      this.btnWarmstart.ImageTransparentColor = Color.Magenta;
      this.btnWarmstart.Name = "btnWarmstart";
      this.btnWarmstart.Size = new Size(28, 28);
      this.btnWarmstart.Text = "toolStripButton1";
      this.btnWarmstart.ToolTipText = "Warmstart controller";
      this.btnWarmstart.Click += new EventHandler(this.btnWarmstart_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new Size(6, 31);
      // 
      // btnJobQueue
      // 
      this.btnJobQueue.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.btnJobQueue.Image = Properties.Resources.JobQueue24;
      this.btnJobQueue.ImageScaling = ToolStripItemImageScaling.None;
      this.btnJobQueue.ImageTransparentColor = Color.Magenta;
      this.btnJobQueue.Name = "btnJobQueue";
      this.btnJobQueue.Size = new Size(28, 28);
      this.btnJobQueue.Text = "toolStripButton2";
      this.btnJobQueue.ToolTipText = "JobQueue";
      this.btnJobQueue.Click += new EventHandler(this.btnJobQueue_Click);
      // 
      // btnCavities
      // 
      this.btnCavities.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.btnCavities.Image = Properties.Resources.palette2_24;
      this.btnCavities.ImageScaling = ToolStripItemImageScaling.None;
      this.btnCavities.ImageTransparentColor = Color.Magenta;
      this.btnCavities.Name = "btnCavities";
      this.btnCavities.Size = new Size(28, 28);
      this.btnCavities.Text = "toolStripButton3";
      this.btnCavities.ToolTipText = "Cavities";
      this.btnCavities.Click += new EventHandler(this.btnCavities_Click);
      // 
      // btnProductionLog
      // 
      this.btnProductionLog.Alignment = ToolStripItemAlignment.Right;
      this.btnProductionLog.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.btnProductionLog.Image = Properties.Resources.factoryData24;
      this.btnProductionLog.ImageScaling = ToolStripItemImageScaling.None;
      this.btnProductionLog.ImageTransparentColor = Color.Magenta;
      this.btnProductionLog.Name = "btnProductionLog";
      this.btnProductionLog.Size = new Size(28, 28);
      this.btnProductionLog.Text = "Open Production Data plugin";
      this.btnProductionLog.ToolTipText = "Open Production Data plugin";
      this.btnProductionLog.Click += new EventHandler(this.btnProductionLog_Click);
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      this.toolStripSeparator2.Size = new Size(6, 31);
      // 
      // elementHostCavities
      // 
      this.elementHostCavities.Location = new System.Drawing.Point(0, 0);
      this.elementHostCavities.Name = "elementHostCavities";
      this.elementHostCavities.Size = new Size(394, 254);
      this.elementHostCavities.TabIndex = 4;
      this.elementHostCavities.Text = "elementHost1";
      this.elementHostCavities.Visible = false;
      this.elementHostCavities.Child = this.cavityControl1;
      // 
      // elementHostJobQueue
      // 
      this.elementHostJobQueue.Location = new System.Drawing.Point(0, 0);
      this.elementHostJobQueue.Name = "elementHostJobQueue";
      this.elementHostJobQueue.Size = new Size(504, 304);
      this.elementHostJobQueue.TabIndex = 3;
      this.elementHostJobQueue.Text = "elementHost1";
      this.elementHostJobQueue.Visible = false;
      this.elementHostJobQueue.Child = this.jobQueueControl1;
      // 
      // elementHostStartProductionMenu
      // 
      this.elementHostStartProductionMenu.Location = new System.Drawing.Point(0, 0);
      this.elementHostStartProductionMenu.Name = "elementHostStartProductionMenu";
      this.elementHostStartProductionMenu.Size = new Size(198, 131);
      this.elementHostStartProductionMenu.TabIndex = 2;
      this.elementHostStartProductionMenu.Text = "elementHost1";
      this.elementHostStartProductionMenu.Visible = false;
      this.elementHostStartProductionMenu.Child = this.startProductionMenu1;
      // 
      // elementHostProduction
      // 
      this.elementHostProduction.Dock = DockStyle.Fill;
      this.elementHostProduction.Location = new System.Drawing.Point(0, 0);
      this.elementHostProduction.Name = "elementHostProduction";
      this.elementHostProduction.Size = new Size(784, 762);
      this.elementHostProduction.TabIndex = 0;
      this.elementHostProduction.Text = "elementHost1";
      this.elementHostProduction.Child = this.production1;
      // 
      // ProductionPlugin
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = Color.White;
      this.ClientSize = new Size(784, 762);
      this.Controls.Add(this.toolStrip1);
      this.Controls.Add(this.elementHostCavities);
      this.Controls.Add(this.elementHostJobQueue);
      this.Controls.Add(this.elementHostStartProductionMenu);
      this.Controls.Add(this.elementHostProduction);
      this.Name = "ProductionPlugin";
      this.Text = "ProductionPlugin";
      this.toolStrip1.ResumeLayout(false);
      this.toolStrip1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion
  }
}
