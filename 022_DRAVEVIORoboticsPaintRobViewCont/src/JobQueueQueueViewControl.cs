/*
 * Shows one machine's paint job queue in a list, with the current program, material and option
 * above it and command buttons below, and sends append, insert, edit, delete, clear, inhibit and
 * start requests to the paint process. A machine arrives either through MachineName, matched by
 * name against the plant elements, or from a machine selector. Both paths end in
 * m_MachineSelector_MachineChangedEvent, which detaches from the old machine and queues Initialize
 * on the thread pool. Initialize finds the paint process, waits for a process-created or
 * process-initialized event when the process is not ready, then subscribes to queue and status
 * events and fills the view through UpdateControlState. Queue commands run on pool threads and
 * report their outcome as operator log messages, and control updates made from those threads are
 * marshalled back to the UI thread.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeConverters;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.JobQueue;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.JobQueueControl
{
    /// <summary>
    /// Job queue control for RobView plugin
    /// </summary>
    [ControlInfo("JobQueueControl", "Controller Related", "DRAVEVIO AS, Robotics")]
    [ToolboxBitmap(typeof(JobQueueQueueViewControl), "Resources.Bitmap.JobQueue32.png")]
    public partial class JobQueueQueueViewControl : ControlBase, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeConverters.IMachineTypeConverterUser
    {
        /// <summary>
        /// Static, so it is shared by every instance. LoadImageList fills it once, before
        /// InitializeComponent, because the designer code assigns it to each button's ImageList.
        /// Indices 0 to 6 follow the key names set there, and btnInhibit switches between 5 and 6.
        /// </summary>
        private static ImageList imageList;
        /// <summary>
        /// True while the editor is on screen. ShowAppendEditControl treats it as a toggle, so
        /// pressing an opening button again hides the editor instead of moving it.
        /// </summary>
        private bool appendScreenshowing = false;
        private string m_machineName;
        /// <summary>
        /// The current machine. ConnectionChanged, and ProcessCreated when needed, are attached to
        /// it, and m_MachineSelector_MachineChangedEvent detaches them before replacing it.
        /// </summary>
        private IMachine m_Machine;
        /// <summary>
        /// The machine's paint process. It stays null until Initialize finds it, and handlers such
        /// as m_Machine_ConnectionChanged check it before acting. Setting MachineSelector to null
        /// also clears it.
        /// </summary>
        private IPaint m_Paint;
        /// <summary>
        /// One editor instance, created in the constructor and reused for New, Insert and Edit. The
        /// EditType passed to DataBind tells the command handler which queue call to make.
        /// </summary>
        JobQueueEditorControl jobQueueEditorControl;
        private IMachineSelector m_machineSelector;
        /// <summary>
        /// When true, the MachineName setter only stores the name, and OnInitControl obtains a
        /// selector that drives machine changes instead.
        /// </summary>
        private bool _useGlobalMachineSelector;
        private bool _showEditInSamePlace;

        public JobQueueQueueViewControl()
        {
            LoadImageList();
            InitializeComponent();
            // Reading Handle forces the window handle to be created now, so InvokeRequired and
            // BeginInvoke calls made later from pool threads have a handle to marshal to.
            IntPtr h = this.Handle;
            lstJobQueue.FullRowSelect = true;
            jobQueueEditorControl = new JobQueueEditorControl();
            // The editor is a child of this control, so ShowAppendEditControl can position it in
            // this control's coordinates over the list.
            this.Controls.Add(jobQueueEditorControl);
            jobQueueEditorControl.CancelButtonPressedEvent += jobQueueEditorControl_CancelButtonPressedEvent;
            jobQueueEditorControl.CommandButtonPressedEvent += jobQueueEditorControl_CommandButtonPressedEvent;
        }

        /// <summary>
        /// Returns early once the static list exists, so only the first instance reads the image
        /// stream from the resources.
        /// </summary>
        private void LoadImageList()
        {
            if (imageList != null)
                return;
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(JobQueueQueueViewControl));
            imageList = new System.Windows.Forms.ImageList();
            imageList.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("imageList.ImageStream");
            imageList.TransparentColor = System.Drawing.Color.Magenta;
            imageList.Images.SetKeyName(0, "index_new.png");
            imageList.Images.SetKeyName(1, "index_add.png");
            imageList.Images.SetKeyName(2, "index_edit.png");
            imageList.Images.SetKeyName(3, "index_down.png");
            imageList.Images.SetKeyName(4, "index_delete.png");
            imageList.Images.SetKeyName(5, "index_pause.png");
            imageList.Images.SetKeyName(6, "index_play.png");
        }

        #region SelectableMachine

        /// <summary>
        /// The setter stores the name and, unless the global selector is in use, looks it up
        /// through MachineChanged. With the global selector enabled the name is stored but has no
        /// effect on which machine is shown.
        /// </summary>
        [TypeConverter(typeof(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeConverters.IMachineTypeConverter))]
        [DesignerVisible(true)]
        public string MachineName
        {
            get
            {
                return m_machineName;
            }
            set
            {
                m_machineName = value;
                if (!_useGlobalMachineSelector)
                    MachineChanged();
            }
        }

        /// <summary>
        /// Read only in OnInitControl and in the MachineName setter. Changing it after
        /// OnInitControl has run neither fetches nor drops a selector here.
        /// </summary>
        [DesignerVisible(true)]
        [Description("Set this to True if it should be possible to change machine using the machine selector.\n" +
            "If set to False, it is not possible to change machine in runmode, and the machine is then set by the MachineName property.")]
        public bool UseGlobalMachineSelector
        {
            get
            {
                return _useGlobalMachineSelector;
            }
            set
            {
                _useGlobalMachineSelector = value;
            }
        }

        /// <summary>
        /// Maps directly to the bottom button panel's visibility.
        /// </summary>
        [DesignerVisible(true)]
        [Category("Appearance")]
        [Description("Set to false to hide commands")]
        public bool ShowCommands
        {
            get
            {
                return this.pnlBottom.Visible;
            }
            set
            {
                pnlBottom.Visible = value;
            }
        }

        /// <summary>
        /// Maps directly to the top panel that holds the current-job view.
        /// </summary>
        [DesignerVisible(true)]
        [Category("Appearance")]
        [Description("Set to false to hide current job")]
        public bool ShowCurrentJob
        {
            get
            {
                return this.pnlTop.Visible;
            }
            set
            {
                pnlTop.Visible = value;
            }
        }

        /// <summary>
        /// When true, ShowAppendEditControl places the editor at btnAppend's X, whichever button
        /// opened it.
        /// </summary>
        [DesignerVisible(true)]
        [Category("Appearance")]
        [Description("Will allways show the edit job window above append button")]
        public bool ShowEditInSamePlace
        {
            get
            {
                return _showEditInSamePlace;
            }
            set
            {
                _showEditInSamePlace = value;
            }
        }

        /// <summary>
        /// Property for the machine selector style property.
        /// </summary>
        public IMachineSelector MachineSelector
        {
            get
            {
                return this.m_machineSelector;
            }
            // The handler is detached from the old selector first, so that replacing the selector
            // does not leave the control listening to two. A non-null selector is subscribed and
            // its current selection is applied at once through ControllerSelectorChanged.
            set
            {
                if (m_machineSelector != null)
                    m_machineSelector.SelectedChangedEvent -= m_machineSelector_SelectedMachineChangedEvent;
                m_machineSelector = value;
                if (m_machineSelector == null)
                {
                    m_Machine = null;
                    m_Paint = null;
                }
                else
                {
                    ControllerSelectorChanged();
                }
            }
        }
        #endregion SelectableMachine

        /// <summary>
        /// Scans every IMachine in the plant structure for a name equal to m_machineName. When
        /// nothing matches, the previous machine stays in place. When several machines share the
        /// name, each one is applied in turn and the last one wins.
        /// </summary>
        private void MachineChanged()
        {
            if (this.DesignMode)
                return;

            try
            {
                if (base.API.PlantStructure != null)
                {
                    foreach (IMachine machine in base.API.PlantStructure.GetAllElements<IMachine>())
                    {
                        if (machine.Name == this.m_machineName)
                            m_MachineSelector_MachineChangedEvent(machine);
                    }
                }
            }
            catch (Exception exc)
            {
                // Lookup failures are logged and swallowed, so a bad name or an unready plant
                // structure leaves the control unchanged.
                Logger.Internal.LogException(exc);
            }
        }

        /// <summary>
        /// When called off the UI thread, the method reposts itself through BeginInvoke, so
        /// ShowMachineSelector always runs on the UI thread. A selector is requested only in run
        /// mode and only when the global selector is enabled.
        /// </summary>
        protected override void OnInitControl()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(OnInitControl));
                return;
            }
            if (_useGlobalMachineSelector && !this.DesignMode)
            {
                MachineSelector = this.API.PlantStructure.Selector.ShowMachineSelector(this);
            }
        }


        private delegate void EnableButtonsDelegate(bool value);
        /// <summary>
        /// Writes the message with its severity to the internal log and also sends the unformatted
        /// msg to the operator log. The args are used only by the internal log call.
        /// </summary>
        private void LogError(Severity severity, string source, string msg, params object[] args)
        {
            Logger.Internal.LogMessage(severity, source, msg, args);
            SetStatusText(msg);
        }

        /// <summary>
        /// The exception is always logged internally. Its message goes to the operator log only
        /// when it is not null.
        /// </summary>
        private void LogError(Exception ex)
        {
            Logger.Internal.LogException(ex);
            if (ex.Message != null)
                SetStatusText(ex.Message);
        }

        /// <summary>
        /// Subscribes, then calls the handler once with the selector's current selection, so the
        /// control shows the already selected machine instead of waiting for the next change. The
        /// setter calls this only after checking that m_machineSelector is not null.
        /// </summary>
        private void ControllerSelectorChanged()
        {
            m_machineSelector.SelectedChangedEvent += new EventHandler<MachineSelectorEventArgs>(m_machineSelector_SelectedMachineChangedEvent);
            m_machineSelector_SelectedMachineChangedEvent(this,
                new MachineSelectorEventArgs(m_machineSelector.Selected));
        }

        private void m_machineSelector_SelectedMachineChangedEvent(object sender, MachineSelectorEventArgs e)
        {
            m_MachineSelector_MachineChangedEvent(e.Machine);
        }

        private delegate void SetStatusTextDelegate(string id);

        /// <summary>
        /// The id is a translation key such as "Insert.success". The translated text becomes the
        /// status message.
        /// </summary>
        private void SetStatusTextFromResources(string id)
        {
            SetStatusText(Translation.GetString(id));
        }

        /// <summary>
        /// Status text goes only to the operator log. This control has no label that shows it.
        /// </summary>
        private void SetStatusText(string text)
        {
            Logger.Operator.LogInformationMessage("Job Queue Control", text);
        }

        /// <summary>
        /// The steps run in order: clear the views, detach from the old machine and its paint
        /// process, swap in the new machine, then initialize. Detaching has to come before the swap
        /// because RemoveEvents works through m_Paint, which still refers to the old machine's
        /// process at that point.
        /// </summary>
        private void m_MachineSelector_MachineChangedEvent(IMachine machine)
        {
            if (DesignMode)
                return;

            ClearAllControls();

            if (m_Machine != null)
            {
                m_Machine.ConnectionChanged -= m_Machine_ConnectionChanged;
                m_Machine.ProcessCreated -= m_Machine_ProcessCreated;
                if (m_Paint != null)
                {
                    RemoveEvents();
                }
            }


            m_Machine = machine;
            if (m_Machine != null)
            {
                // Initialize runs on a pool thread, and its control updates are marshalled back
                // through the helper methods it calls.
                ThreadPool.QueueUserWorkItem(Initialize);
            }
            else
            {
                EnableButtons(false);
            }
        }

        /// <summary>
        /// Detaches the handlers Initialize attached to the paint process, its job queue and the
        /// current-job view. Callers run it before dropping the process so the old process no
        /// longer calls into this control.
        /// </summary>
        private void RemoveEvents()
        {
            if(m_Paint != null)
            {
                m_Paint.PaintProcessInitialized -= m_Paint_PaintProcessInitialized;
                if (m_Paint.JobQueue != null)
                {
                    m_Paint.JobQueue.QueueChanged -= JobQueue_QueueChanged;
                    m_Paint.JobQueue.MaterialChanged -= sjvCurrentJobView.Paint_MaterialChanged;
                    m_Paint.JobQueue.ProgramChanged -= sjvCurrentJobView.Paint_ProgramChanged;
                    m_Paint.JobQueue.OptionChanged -= sjvCurrentJobView.Paint_OptionChanged;
                    m_Paint.ProcessStatus.OperationModeChanged -= ProcessStatus_OperationModeChanged;
                }
            }
        }

        /// <summary>
        /// Connection changes are ignored until a paint process has been found. After that, the
        /// buttons follow the connection state.
        /// </summary>
        private void m_Machine_ConnectionChanged(IMachine sender, object content, bool connected)
        {
            if (m_Paint == null)
                return;
            if (connected)
            {
                EnableButtons(true);
            }
            else
            {
                EnableButtons(false);
            }
        }

        /// <summary>
        /// Enables or disables all six command buttons together and shows a wait cursor while they
        /// are disabled. The work is posted through the Extensions helper because callers include
        /// pool threads and process event handlers.
        /// </summary>
        public void EnableButtons(bool value)
        {
            Extensions.BeginInvokeCheckDisposed(this, () =>
            {
                if (!value)
                    Cursor.Current = Cursors.WaitCursor;
                else
                    Cursor.Current = Cursors.Default;
                btnAppend.Enabled = value;
                btnClearQueue.Enabled = value;
                btnEdit.Enabled = value;
                btnInsert.Enabled = value;
                btnInhibit.Enabled = value;
                btnDelete.Enabled = value;
            });
        }

        /// <summary>
        /// Empties the queue list and blanks the current-job view. It runs whenever the machine
        /// changes, so stale data from the old machine is not shown while the new one loads.
        /// </summary>
        private void ClearAllControls()
        {
            Extensions.BeginInvokeCheckDisposed(this, () =>
            {
                lstJobQueue.Items.Clear();
                sjvCurrentJobView.DataBind(string.Empty, string.Empty, string.Empty);
            });
        }

        /// <summary>
        /// lblLoadingListView was added to Controls before lstJobQueue, so it sits in front of the
        /// list and, both being docked Fill, covers it while shown.
        /// </summary>
        private void SetLoadingScreen()
        {
            Extensions.BeginInvokeCheckDisposed(this, () => lblLoadingListView.Visible = true);
        }

        private void ClearLoadingScreen()
        {
            Extensions.BeginInvokeCheckDisposed(this, () => lblLoadingListView.Visible = false);
        }

        /// <summary>
        /// Runs on a pool thread and may run several times for one machine: first from the machine
        /// change, and again after ProcessCreated or PaintProcessInitialized. The finally block
        /// hides the loading label on every exit, including the early return that waits for
        /// initialization.
        /// </summary>
        private void Initialize(object obj)
        {
            try
            {
                SetLoadingScreen();
                m_Paint = m_Machine.GetProcess<IPaint>();
                // Removing the handler before adding it keeps exactly one ConnectionChanged
                // subscription, however many times Initialize runs.
                m_Machine.ConnectionChanged -= m_Machine_ConnectionChanged;
                m_Machine.ConnectionChanged += m_Machine_ConnectionChanged;
                if (m_Paint != null)
                {
                    // The process exists but is not ready yet. The handler requeues Initialize
                    // once the process reports it is initialized, and the buttons keep their
                    // current state until then.
                    if (!m_Paint.Initialized)
                    {
                        m_Paint.PaintProcessInitialized += m_Paint_PaintProcessInitialized;
                        return;
                    }
                    if (m_Paint.JobQueue != null)
                    {
                        m_Paint.JobQueue.QueueChanged += JobQueue_QueueChanged;
                        m_Paint.JobQueue.MaterialChanged += sjvCurrentJobView.Paint_MaterialChanged;
                        m_Paint.JobQueue.ProgramChanged += sjvCurrentJobView.Paint_ProgramChanged;
                        m_Paint.JobQueue.OptionChanged += sjvCurrentJobView.Paint_OptionChanged;
                        m_Paint.ProcessStatus.OperationModeChanged += ProcessStatus_OperationModeChanged;

                        // The editor needs the machine too, so it is given the same machine once
                        // the queue is known to exist.
                        jobQueueEditorControl.Machine = this.m_Machine;
                        var program = m_Paint.JobQueue.Program;
                        var material = m_Paint.JobQueue.Material;
                        var status = m_Paint.JobQueue.Option;

                        // Fills the list and the current-job view and enables the buttons, or
                        // disables them if reading the queue fails.
                        UpdateControlState();
                    }
                }
                else
                {
                    // failed to aquire process, maybe due to process just were created.. registring to ProcessCreated event to try again
                    m_Machine.ProcessCreated += new ContentChange<IMachine, IProcess>(m_Machine_ProcessCreated);
                    // The failure goes only to the internal log, and the buttons stay disabled
                    // until a later Initialize run finds the process.
                    Logger.Internal.LogWarningMessage("Job Queue control", Translation.GetString("Could not find paint process on controller"));
                    EnableButtons(false);
                }
            }
            catch (Exception e)
            {
                // Any failure while looking up or subscribing leaves the buttons disabled. The
                // operator sees a general warning, and the exception details go to the internal
                // log.
                Logger.Operator.LogWarningMessage("Job Queue control", Translation.GetString("An error occured while looking for paint process on controller"));
                Logger.Internal.LogException(e);
                EnableButtons(false);
            }
            finally
            {
                ClearLoadingScreen();
            }
        }

        /// <summary>
        /// A one-shot handler: it unsubscribes itself before requeuing Initialize, so the process
        /// can trigger initialization only once per wait.
        /// </summary>
        private void m_Paint_PaintProcessInitialized(IPaint paint)
        {
            m_Paint.PaintProcessInitialized -= m_Paint_PaintProcessInitialized;
            ThreadPool.QueueUserWorkItem(Initialize);
        }

        /// <summary>
        /// Ignores sender and e and reads RobotState directly, so UpdateControlState can call it
        /// with nulls. With RobotState at ExecutingJob or ExecutingIdle, the button offers Inhibit
        /// (image 5); in any other state it offers Start (image 6). btnInhibit_Click reads the
        /// image index back to choose the command, so the image index also records the button's
        /// mode.
        /// </summary>
        private void ProcessStatus_OperationModeChanged(object sender, ProcessStatusEventArgs e)
        {
            try
            {
                if (m_Paint.ProcessStatus.RobotState == Status.ExecutingJob || m_Paint.ProcessStatus.RobotState == Status.ExecutingIdle)
                {
                    // The event can arrive off the UI thread, so the button and tooltip changes
                    // are posted to this control. Each posted block catches its own exceptions,
                    // because they would otherwise surface on the UI thread.
                    this.BeginInvoke((MethodInvoker)delegate()
                    {
                        try
                        {
                            btnInhibit.ImageIndex = 5;
                            btnInhibit.Text = Translation.GetString("pnlBottom.btnInhibit");
                            toolTip.SetToolTip(btnInhibit, Translation.GetString("Inhibit production"));
                        }
                        catch (Exception ex)
                        {
                            Logger.Internal.LogException(ex);
                        }
                    });
                }
                else
                {
                    this.BeginInvoke((MethodInvoker)delegate()
                    {
                        try
                        {
                            btnInhibit.ImageIndex = 6;
                            btnInhibit.Text = Translation.GetString("Start");
                            toolTip.SetToolTip(btnInhibit, Translation.GetString("Start production"));
                        }
                        catch (Exception ex)
                        {
                            Logger.Internal.LogException(ex);
                        }
                    });
                }
            }
            catch (Exception exc)
            {
                Logger.Internal.LogException(exc);
            }
        }

        /// <summary>
        /// A one-shot handler: it detaches itself and retries Initialize after any process is
        /// created. If that process is still not a paint process, Initialize subscribes to
        /// ProcessCreated again.
        /// </summary>
        private void m_Machine_ProcessCreated(IMachine element, IProcess content)
        {
            if (m_Machine != null)
            {
                m_Machine.ProcessCreated -= m_Machine_ProcessCreated;
            }
            ThreadPool.QueueUserWorkItem(Initialize);
        }

        /// <summary>
        /// Reads the queue and the current program, material, option and robot state on the calling
        /// thread, then pushes them to the current-job view in a single marshalled call. Returns
        /// false after logging and disabling the buttons when any read throws, and true otherwise.
        /// </summary>
        private bool UpdateControlState()
        {
            IList<IJobData> queue;
            try
            {
                queue = m_Paint.JobQueue.Queue; //this is invoked on the paint process thread
                UpdateListView(queue);

                var program = m_Paint.JobQueue.Program;
                var material = m_Paint.JobQueue.Material;
                var status = m_Paint.JobQueue.Option;
                var runningOption = m_Paint.ProcessStatus.RobotState;

                Extensions.BeginInvokeCheckDisposed(this, () =>
                {
                    sjvCurrentJobView.Paint_ProgramChanged(null, program);
                    sjvCurrentJobView.Paint_MaterialChanged(null, material);
                    sjvCurrentJobView.Paint_OptionChanged(null, status);
                    // Called with nulls so the Inhibit/Start button is set from the current robot
                    // state without waiting for the next mode change.
                    ProcessStatus_OperationModeChanged(null, null);
                });

                EnableButtons(true);
            }
            catch (Exception e)
            {
                Logger.Operator.LogWarningMessage("Job Queue control", Translation.GetString("Had a problem getting jobqueue status"));
                EnableButtons(false);
                LogError(Severity.Error, "JobQueueControl", e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A null queue is logged and ignored, which leaves the list showing the previous queue.
        /// </summary>
        private void JobQueue_QueueChanged(object sender, IList<IJobData> queue)
        {
            try
            {
                if (queue == null)
                {
                    LogError(Severity.Error, "JobQueueControl", "::Paint_NextProgramChanged{...} queue is null in JobQueue_QueueChanged");
                    return;
                }
                UpdateListView(queue); //this is invoked on the paint process thread
            }
            catch (Exception exc)
            {
                LogError(Severity.Warning, "JobQueueControl", "NexMaterialChanged::" + exc.ToString());
            }
        }

        private delegate void UpdateListViewDelegate(IList<IJobData> queue);
        /// <summary>
        /// Rebuilds the whole list from the queue. Job numbers are one-based display positions
        /// taken from the current item count, so the third item added gets "3".
        /// </summary>
        private void UpdateListView(IList<IJobData> queue)
        {
            if (lstJobQueue.InvokeRequired)
            {
                // The update is posted to the list's thread and the method returns at once, so the
                // list changes later, after the caller has returned.
                lstJobQueue.BeginInvoke(new UpdateListViewDelegate(UpdateListView), new object[] { queue });
                return;
            }

            lstJobQueue.Items.Clear();
            foreach (var entry in queue)
            {
                try
                {
                    var item = new JobQueueEntryListViewItem(entry);
                    // An entry that throws is skipped, and numbering follows the items actually
                    // added. If the second entry fails, the third one shows "2".
                    item.JobNumber = (lstJobQueue.Items.Count + 1).ToString();
                    lstJobQueue.Items.Add(item);
                }
                catch (Exception e)
                {
                    LogError(Severity.Error, "JobQueueControl", string.Concat("UpdateListView:: ", e.Message));
                }
            }
        }

        /// <summary>
        /// Shows the edit control
        /// </summary>
        /// <param name="sender">btnInsert</param>
        /// <param name="e">buttonClickEventArgs</param>
        private void btnInsert_Click(object sender, EventArgs e)
        {
            jobQueueEditorControl.DataBind(null, EditType.Insert);
            ShowAppendEditControl(btnInsert);
        }

        /// <summary>
        /// Anything that is not IJobData is ignored without a message. Otherwise the result of
        /// Insert is reported to the operator log by translation key.
        /// </summary>
        private void JobQueueInsert(object obj)
        {
            var jobData = obj as IJobData;
            try
            {
                if (jobData != null)
                {
                    if (m_Paint.JobQueue.Insert(jobData))
                    {
                        SetStatusTextFromResources("Insert.success");
                    }
                    else
                    {
                        SetStatusTextFromResources("Insert.Error");
                    }
                }
            }
            catch (Exception e)
            {
                LogError(Severity.Error, "JobQueueEditorControl", string.Concat("::JobQueueInsert{...} ", e.ToString()));
            }
        }

        /// <summary>
        /// Disables the buttons before queuing the command so it cannot be sent twice. Image index
        /// 5 means production is running, so the click inhibits; any other index starts production.
        /// Both workers re-enable the buttons on success, failure or exception. The button's own
        /// mode changes only when OperationModeChanged fires.
        /// </summary>
        private void btnInhibit_Click(object sender, EventArgs e)
        {
            try
            {
                EnableButtons(false);
                if (btnInhibit.ImageIndex == 5)
                {
                    SetStatusTextFromResources("Attempting.Inhibit");
                    ThreadPool.QueueUserWorkItem(JobQueueInhibit);
                }
                else
                {
                    SetStatusTextFromResources("Attempting.Start");
                    ThreadPool.QueueUserWorkItem(JobQueueStart);
                }
            }
            catch (Exception exc)
            {
                LogError(Severity.Error, "JobQueueEditorControl", string.Concat("::btnJobQueueShift_Click{...} ", exc.ToString()));
            }
        }

        /// <summary>
        /// Runs on a pool thread. A false return and an exception are reported differently, the
        /// first by translation key and the second through LogError.
        /// </summary>
        private void JobQueueInhibit(object obj)
        {
            try
            {
                if (m_Paint.PaintCommands.InhibitProduction())
                {
                    SetStatusTextFromResources("Production.Inhibit");
                }
                else
                {
                    SetStatusTextFromResources("Production.Inhibit.Error");
                }

                EnableButtons(true);
            }
            catch (Exception e)
            {
                LogError(Severity.Error, "JobQueueEditorControl", string.Concat("::JobQueueInhibit{...} ", e.ToString()));
                EnableButtons(true);
            }
        }

        private void JobQueueStart(object obj)
        {
            try
            {
                // Production is restarted with a plain start (Continue).
                if (m_Paint.PaintCommands.Start(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.StartupMode.Continue))
                {
                    SetStatusTextFromResources("Production.Start");
                }
                else
                {
                    SetStatusTextFromResources("Production.Start.Error");
                }

                EnableButtons(true);
            }
            catch (Exception e)
            {
                LogError(Severity.Error, "JobQueueEditorControl",string.Concat("::JobQueueStart{...} ", e.ToString()));
                EnableButtons(true);
            }
        }

        /// <summary>
        /// Erases the whole queue without asking for confirmation, and unlike Inhibit it leaves the
        /// buttons enabled while the erase runs.
        /// </summary>
        private void btnClearQueue_Click(object sender, EventArgs e)
        {
            try
            {
                SetStatusTextFromResources("Attempting.delete");
                ThreadPool.QueueUserWorkItem(JobQueueClearQueue);
            }
            catch (Exception exc)
            {
                LogError(Severity.Error, "JobQueueEditorControl",string.Concat("::btnJobQueueClearQueue_Click{...} ",exc.ToString()));
            }
        }

        /// <summary>
        /// This worker does not touch the list. The list changes only when the job queue raises
        /// QueueChanged with its new contents.
        /// </summary>
        private void JobQueueClearQueue(object obj)
        {
            try
            {
                if (m_Paint.JobQueue.Erase())
                {
                    SetStatusTextFromResources("Queue.delete");
                }
                else
                {
                    SetStatusTextFromResources("Queue.delete.Error");
                }
            }
            catch (Exception e)
            {
                LogError(Severity.Error, "JobQueueEditorControl", string.Concat("::JobQueueClearQueue{...} ", e.ToString()));
            }
        }

        /// <summary>
        /// Binds the editor with no job and EditType.New, so its command event leads to
        /// JobQueueAppend.
        /// </summary>
        private void btnAppend_Click(object sender, EventArgs e)
        {
            jobQueueEditorControl.DataBind(null, EditType.New);
            ShowAppendEditControl(btnAppend);
        }

        /// <summary>
        /// Acts as a toggle: when the editor is already up, any opening button hides it, even
        /// though the caller has already rebound it. The editor's bottom edge is placed on the top
        /// of the bottom panel, and its left edge lines up with the button. With the designer
        /// sizes, the panel sits at Y 229, so an editor of height h goes to Y 229 − h, and opened
        /// from btnInsert it goes to X 87. The button's X is relative to pnlBottom, which docks at
        /// X 0, so it equals the X in this control.
        /// </summary>
        private void ShowAppendEditControl(Control button)
        {
            if (appendScreenshowing)
            {
                HideAppendEditControl();
                return;
            }
            if (_showEditInSamePlace)
                button = btnAppend;

            Point loc = pnlBottom.Location;
            loc.Y -= jobQueueEditorControl.Height;
            loc.X = button.Location.X;

            jobQueueEditorControl.Location = loc;
            jobQueueEditorControl.BringToFront();
            // Alpha 100 gives the editor a partly transparent version of this control's background
            // color.
            jobQueueEditorControl.BackColor = Color.FromArgb(100, BackColor.R, BackColor.G, BackColor.B);
            jobQueueEditorControl.Show();
            appendScreenshowing = true;
        }

        private void jobQueueEditorControl_CancelButtonPressedEvent(object sender, EventArgs e)
        {
            HideAppendEditControl();
        }

        /// <summary>
        /// New leads to Append and Edit leads to ModifyJob; any other type is treated as Insert.
        /// For an insert, Position 0 is passed through unchanged, and a Position greater than the
        /// queue count falls back to Append. Otherwise the zero-based list position is replaced by
        /// the ID of the job at that index: with three jobs, Position 2 becomes the ID of the third
        /// job. The editor is hidden after every command, even if queuing it threw.
        /// </summary>
        private void jobQueueEditorControl_CommandButtonPressedEvent(IJobData entry, EditType type)
        {
            if (type == EditType.New)
            {
                try
                {
                    SetStatusTextFromResources("Attempting.append");
                    ThreadPool.QueueUserWorkItem(JobQueueAppend, entry);
                }
                catch (Exception exc)
                {
                    LogError(Severity.Error, "jobQueueEditorControl", "::btnJobQueueAppend_Click{...}" + exc.ToString());
                }
            }
            else if (type == EditType.Edit)
            {
                try
                {
                    SetStatusTextFromResources("Attempting.edit");
                    ThreadPool.QueueUserWorkItem(JobQueueEdit, entry);
                }
                catch (Exception exc)
                {
                    LogError(Severity.Error, "jobQueueEditorControl","::btnJobQueueAppend_Click{...}" + exc.ToString());
                }
            }
            else //insert
            {
                try
                {
                    SetStatusTextFromResources("Attempting.insert");
                    if (entry.Position != 0)
                    {
                        if (entry.Position > m_Paint.JobQueue.Queue.Count)  //handle the case when the user has deleted jobs, the listview is updated event handler or so
                                                                            //takes to long
                        {
                            ThreadPool.QueueUserWorkItem(JobQueueAppend, entry);
                        }
                        else
                        {
                            try
                            {
                                entry.Position = m_Paint.JobQueue.Queue[entry.Position].ID; //entry posistion is sorted order on job queue, 
                                                                                            //insert method on process need rcapi job id
                            }
                            catch (Exception e)
                            {
                                Logger.Internal.LogException(e);
                                entry.Position = 0;
                            }
                            ThreadPool.QueueUserWorkItem(JobQueueInsert, entry);
                        }
                    }
                    else
                    {
                        ThreadPool.QueueUserWorkItem(JobQueueInsert, entry);
                    }
                }
                catch (Exception exc)
                {
                    LogError(Severity.Error, "JobQueueEditorControl",string.Concat("::btnJobQueueInsert_Click{...} ", exc.ToString()));
                }
            }
            HideAppendEditControl();
        }

        /// <summary>
        /// Anything that is not IJobData is ignored without a message. Otherwise the result of
        /// Append is reported to the operator log by translation key.
        /// </summary>
        private void JobQueueAppend(object obj)
        {
            try
            {
                var jobData = obj as IJobData;
                if (jobData != null)
                {
                    if (m_Paint.JobQueue.Append(jobData))
                    {
                        SetStatusTextFromResources("Appended.success");
                    }
                    else
                    {
                        SetStatusTextFromResources("Appended.Error");
                    }
                }
            }
            catch (Exception e)
            {
                LogError(Severity.Error, "jobQueueEditorControl",string.Concat("::JobQueueAppend{...}",e.ToString()));
            }
        }

        /// <summary>
        /// The entry comes from the editor bound in ShowEditJob and is sent to ModifyJob as it is.
        /// The outcome is reported by translation key.
        /// </summary>
        private void JobQueueEdit(object obj)
        {
            try
            {
                var jobData = obj as IJobData;
                if (jobData != null)
                {
                    if (m_Paint.JobQueue.ModifyJob(jobData))
                    {
                        SetStatusTextFromResources("Job.edit");
                    }
                    else
                    {
                        SetStatusTextFromResources("Job.edit.Error");
                    }
                }
            }
            catch (Exception e)
            {
                LogError(Severity.Error, "jobQueueEditorControl", string.Concat("::JobQueueAppend{...}", e.ToString()));
            }
        }

        /// <summary>
        /// Exceptions here go only to the internal log, with no operator message, unlike the other
        /// workers.
        /// </summary>
        private void JobQueueDelete(object obj)
        {
            try
            {
                var jobData = obj as IJobData;
                if (jobData != null)
                {
                    if (m_Paint.JobQueue.Delete(jobData))
                    {
                        SetStatusTextFromResources("Job.delete");
                    }
                    else
                    {
                        SetStatusTextFromResources("Job.delete.Error");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }

        /// <summary>
        /// Clearing the flag makes the next opening button show the editor instead of hiding it.
        /// </summary>
        private void HideAppendEditControl()
        {
            jobQueueEditorControl.Hide();
            appendScreenshowing = false;
        }

        private void lstJobQueue_DoubleClick(object sender, EventArgs e)
        {
            ShowEditJob();
        }

        /// <summary>
        /// The Delete key does the same as the Delete button, without confirmation. MultiSelect is
        /// off, so only the first selected item matters. Other keys are ignored.
        /// </summary>
        private void lstJobQueue_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                ListView.SelectedListViewItemCollection items = lstJobQueue.SelectedItems;
                if (items != null)
                {
                    if (items.Count > 0)
                    {
                        var item = items[0] as JobQueueEntryListViewItem;
                        if (item != null)
                        {
                            ThreadPool.QueueUserWorkItem(JobQueueDelete, item.Entry);
                            return;
                        }
                    }
                    else
                    {
                        SetStatusTextFromResources("no.job.selected");
                    }
                }
            }
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            ShowEditJob();
        }

        /// <summary>
        /// Binds the editor to the selected entry with EditType.Edit and opens it at the Edit
        /// button. When nothing is selected, the operator gets a status message and the editor
        /// stays as it is.
        /// </summary>
        private void ShowEditJob()
        {
            ListView.SelectedListViewItemCollection items = lstJobQueue.SelectedItems;
            if (items != null)
            {
                if (items.Count > 0)
                {
                    var item = items[0] as JobQueueEntryListViewItem;
                    if (item != null)
                    {
                        jobQueueEditorControl.DataBind(item.Entry, EditType.Edit);
                        ShowAppendEditControl(btnEdit);
                        return;
                    }
                }
                else
                {
                    SetStatusTextFromResources("no.job.selected");
                }
            }
        }

        /// <summary>
        /// Widens the Program Name column so the columns fill the control, leaving 10 pixels spare.
        /// With the designer widths 37+72+93+68+60+63 = 393 (Option keeps the default 60) and a
        /// width of 513, Program Name grows by 110 to 203. The column is never narrowed when the
        /// control shrinks.
        /// </summary>
        private void JobQueueQueueViewControl_Resize(object sender, EventArgs e)
        {
            if (lstJobQueue.Columns != null && lstJobQueue.Columns.Count > 0)
            {
                var t = 0;
                foreach (ColumnHeader h in lstJobQueue.Columns)
                {
                    t += h.Width;
                }
                if (t < this.Width)
                {
                    hdrProgramName.Width += this.Width - t - 10;
                }
            }
        }

        /// <summary>
        /// Deletes the first selected job on a pool thread, as the Delete key does. When nothing is
        /// selected, the operator gets a status message instead.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            ListView.SelectedListViewItemCollection items = lstJobQueue.SelectedItems;
            if (items != null)
            {
                if (items.Count > 0)
                {
                    var item = items[0] as JobQueueEntryListViewItem;
                    if (item != null)
                    {
                        ThreadPool.QueueUserWorkItem(JobQueueDelete, item.Entry);
                        return;
                    }
                }
                else
                {
                    SetStatusTextFromResources("no.job.selected");
                }
            }
        }

        /// <summary>
        /// Read from the base API on each access; nothing is cached here.
        /// </summary>
        public IPlantStructure PlantStructure
        {
            get { return API.PlantStructure; }
        }

        /// <summary>
        /// Unlike components, the paint and selector subscriptions are removed whether or not
        /// disposing is true, so those objects stop calling into this control once it is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            if (m_Paint != null)
            {
                RemoveEvents();
            }
            if (m_machineSelector != null)
            {
                m_machineSelector.SelectedChangedEvent -= m_machineSelector_SelectedMachineChangedEvent;
            }
            base.Dispose(disposing);
        }
    }
}
