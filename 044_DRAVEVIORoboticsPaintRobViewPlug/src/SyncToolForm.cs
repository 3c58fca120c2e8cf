/*
 * Shows temporary-storage contents in a plant structure tree and lets the user publish or discard
 * them. Selecting a tree node shows one of three detail views (machine, replica or file) in the
 * bottom panel, binds it and the status control to the node, and sets the toolbar buttons;
 * otherwise an info view is shown. Events from RobViewTempStorage.Current drive the top-bar status
 * icon and tree refreshes, with UI work queued through BeginInvoke. Publish and discard run on a
 * thread-pool thread against whichever detail view is visible, then refresh the tree on the UI
 * thread. Event subscription happens in OnPluginInit, not in the constructor.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.Replica;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.Replica.TempStorage;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool
{
    [PluginInfo("Temporary storage synctool"
            , "Administration Tools"
            , "tempStorage24.png"
            , ""
            , Vendors.DRAVEVIO
            , (CreationData)6)
    , PluginStatusIcon("Temporary storage synctool" 
            , "Temporary storage synctool"
            , "tempStore16.png"
            , 2)]
    public partial class SyncToolForm : PluginBase
    {
        /// <summary>
        /// The detail view whose Visible is true is the one publish and discard act on; they check
        /// machine first, then replica, then file.
        /// </summary>
        private ReplicaViewControl replicaViewControl;
        private FileViewControl fileViewControl;
        private MachineViewControl machineViewControl;
        private InfoViewControl infoViewControl;
        
        /// <summary>
        /// Number of connected elements seen at the previous Notify. Starting at 0 means the first
        /// notification that finds files always raises the alert.
        /// </summary>
        private int _previousConnectedElementsCount;

        public SyncToolForm()
        {
            // Must run before AddViewControls, which adds controls to pnlBottom and
            // splitContainer.Panel2, both created here.
            InitializeComponent();
            SetStyle(ControlStyles.UserPaint
              | ControlStyles.AllPaintingInWmPaint
              | ControlStyles.DoubleBuffer, true);
            AddViewControls();
            // Called directly with null event args so the separator is aligned before the splitter
            // is ever moved; the handler does not read its args.
            splitContainer_SplitterMoved(this, null);
            // Both buttons stay disabled until a temp-storage node is selected in SetupView.
            btnDelete.Enabled = false;
            btnPublish.Enabled = false;
        }

        private void AddViewControls()
        {
            replicaViewControl = new ReplicaViewControl();
            fileViewControl = new FileViewControl();
            machineViewControl = new MachineViewControl();
            infoViewControl = new InfoViewControl();

            machineViewControl.Dock = DockStyle.Fill;
            replicaViewControl.Dock = DockStyle.Fill;
            fileViewControl.Dock = DockStyle.Fill;
            infoViewControl.Dock = DockStyle.Fill;
            // The starting state shows only the info view; pnlBottom and statusControl stay hidden
            // until HideAllViews runs.
            infoViewControl.Visible = true;
            pnlBottom.Visible = false;
            statusControl.Visible = false;

            pnlBottom.Controls.Add(replicaViewControl);
            pnlBottom.Controls.Add(fileViewControl);
            pnlBottom.Controls.Add(machineViewControl);
            // The info view sits directly in Panel2 rather than in pnlBottom, so it can stay
            // visible while pnlBottom is hidden.
            splitContainer.Panel2.Controls.Add(infoViewControl);

            // All three views share one handler, which decides whether Publish is enabled for
            // their current selection.
            machineViewControl.FilesSelected += ViewControl_FilesSelected;
            replicaViewControl.FilesSelected += ViewControl_FilesSelected;
            fileViewControl.FilesSelected += ViewControl_FilesSelected;
        }

        protected override void OnPluginInit()
        {
            // Hands the toolbar to the host as this plugin's menu.
            Plugin.Menu = this.toolStrip;
            if (Plugin.TopBarStatusIcon != null)
            {
                this.Plugin.TopBarStatusIcon.SetOnClickAction(Plugin.Name);
            }
            // Subscribes to the shared temp-storage instance; both handlers queue their UI work
            // with BeginInvoke.
            RobViewTempStorage.Current.Notify += new EventHandler<TempStorageNotifyEventArgs>(Current_Notify);
            RobViewTempStorage.Current.TempStorageChanged += new EventHandler<TempStorageChangedEventArgs>(Current_TempStorageChanged);
            // Files already waiting at start-up raise the alert immediately, without waiting for a
            // notification.
            if (TempStorageConnectedFilesCount() > 0)
            {
                NotifyFilesReady();
            }
        }
        
        /// <summary>
        /// Sums the per-element file counts, e.g. {A:2, B:0, C:3} gives 5; an empty dictionary
        /// gives 0.
        /// </summary>
        private int TempStorageConnectedFilesCount()
        {
            int result = 0;
            foreach (int filesInElement in RobViewTempStorage.Current.GetConnectedElementsFiles().Values)
            {
                result += filesInElement;
            }
            return result;
        }

        private void Current_TempStorageChanged(object sender, TempStorageChangedEventArgs e)
        {
            // Queues the refresh on the UI thread, so it runs after this handler returns.
            BeginInvoke(new MethodInvoker(() => { RefreshTree(); }));
        }

        private void Current_Notify(object sender, TempStorageNotifyEventArgs e)
        {
            Dictionary<ReplicatorElement, int> connectedObjects = RobViewTempStorage.Current.GetConnectedElementsFiles();
            if (TempStorageConnectedFilesCount() > 0)
            {
                // Re-alerts only if the element count did not drop: previous 2 and now 1 gives no
                // alert, previous 2 and now 3 alerts. With no files at all, the icon is hidden
                // regardless.
                if (connectedObjects.Count >= _previousConnectedElementsCount)
                {
                    NotifyFilesReady();
                }
            }
            else
            {
                HideIcon();
            }

            // Stored after the comparison, so the next notification compares against this one.
            _previousConnectedElementsCount = connectedObjects.Count;
            this.BeginInvokeCheckDisposed(() => { plantStructureTree.Refresh(); plantStructureTree.Notify(e.RobViewTempStorageInfo); });
        }

        private void HideIcon()
        {
            if (this.Plugin.TopBarStatusIcon != null)
            {
                this.Plugin.TopBarStatusIcon.Deactivate();
            }
        }

        private void NotifyFilesReady()
        {
            if (this.Plugin.TopBarStatusIcon != null)
            {
                this.Plugin.TopBarStatusIcon.Activate(IconType.Info, TimeActive.Medium, Flashing.Medium, false);
                this.Plugin.TopBarStatusIcon.SetToolTip(Translation.GetString("FilesReadyToPublish", "Files in temporary storage can now be published."));
            }
            
            // Logs the message even when there is no status icon.
            Logger.Operator.LogInformationMessage("Temporary storage", Translation.GetString("FilesReadyToPublish", "Files in temporary storage can now be published."));
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Fills the tree on first load through the same path as the Get Files button.
            btnGetFiles_Click(this, new EventArgs());
        }

        private void btnGetFiles_Click(object sender, EventArgs e)
        {
            RefreshTree();
        }

        private void RefreshTree()
        {
            plantStructureTree.Refresh();
            // An empty tree resets the view to the info view and turns off the status icon.
            if (plantStructureTree.Nodes.Count == 0)
            {
                ClearView();
                if (this.Plugin.TopBarStatusIcon != null)
                {
                    this.Plugin.TopBarStatusIcon.Deactivate();
                }
            }
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Both buttons reset on every selection; only the temp-storage-info path turns them on
            // again.
            btnDelete.Enabled = false;
            btnPublish.Enabled = false;

            // The node's Tag type picks the view, with IReplica tested before IMachine. Any other
            // tag goes to the file view through an as-cast, which yields null when Tag is not a
            // RobViewTempStorageInfo.
            if (e.Node.Tag is IReplica)
            {
                SetupView(e.Node.Tag as IReplica);
            }
            else if (e.Node.Tag is IMachine)
            {
                SetupView(e.Node.Tag as IMachine);
            }
            else if (e.Node != null)
            {
                SetupView(e.Node.Tag as RobViewTempStorageInfo);
            }
            else
            {
                ClearView();
            }
        }

        private void ClearView()
        {
            btnDelete.Enabled = false;
            btnPublish.Enabled = false;

            // Toggles visibility only when the info view is not already shown; the buttons are
            // always disabled.
            if (!infoViewControl.Visible)
            {
                statusControl.Visible = false;
                infoViewControl.Visible = true;
                pnlBottom.Visible = false;
            }
        }

        private void SetupView(IMachine machine)
        {
            // Views are swapped only when switching to a different kind of node, but binding
            // happens on every selection.
            if (!machineViewControl.Visible)
            {
                HideAllViews();
                machineViewControl.Visible = true;
            }
            statusControl.Databind(machine);
            machineViewControl.Databind(machine);
        }

        private void SetupView(IReplica replica)
        {
            if (!replicaViewControl.Visible)
            {
                HideAllViews();
                replicaViewControl.Visible = true;
            }
            statusControl.Databind(replica);
            replicaViewControl.Databind(replica);
        }

        private void SetupView(RobViewTempStorageInfo info)
        {
            if (!fileViewControl.Visible)
            {
                HideAllViews();
                fileViewControl.Visible = true;
            }
            fileViewControl.Databind(info);
            statusControl.Databind(info);
            // Delete is enabled for any bound info, Publish only when the info's replica file
            // service is not Offline.
            if (info != null)
            {
                btnDelete.Enabled = true;
                if (!IsOffline(info))
                {
                    btnPublish.Enabled = true;
                }
            }
        }

        private void HideAllViews()
        {
            // Shows the detail panel and status control and hides the info view and all detail
            // views; each caller then makes its own view visible.
            pnlBottom.Visible = true;
            statusControl.Visible = true;
            infoViewControl.Visible = false;
            machineViewControl.Visible = false;
            replicaViewControl.Visible = false;
            fileViewControl.Visible = false;
        }

        private bool IsOffline(RobViewTempStorageInfo info)
        {
            // Looks the replica up again through the factory on every call; only the Offline state
            // counts as offline.
            if (GetReplica(info.ReplicaId).GetFileServiceState() == FileServiceState.Offline)
            {
                // offline
                return true;
            }
            else
            {

                return false;
            }
        }
        
        /// <summary>
        /// Gets replica by replica id
        /// </summary>
        private IReplica GetReplica(string replicaId)
        {
            return RobViewReplicaFactory.GetReplica(replicaId);
        }

        private void splitContainer_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // A left margin equal to the splitter distance (421 px at start) pushes Publish and
            // Discard over the right pane.
            separator.Margin = new Padding(splitContainer.SplitterDistance, 0, 0, 0);
        }

        private void btnPublish_Click(object sender, EventArgs e)
        {
            // Disabled at once so a second click cannot queue another publish; it is only enabled
            // again by a new selection or files-selected event.
            btnPublish.Enabled = false;
            // The view's Visible flags are read on the worker thread; publishing runs there and
            // only the refresh goes back to the UI thread.
            ThreadPool.QueueUserWorkItem(new WaitCallback((obj) =>
            {
                if (machineViewControl.Visible)
                {
                    machineViewControl.PublishSelected();
                    BeginInvoke(new MethodInvoker(() => { RefreshTree(); }));
                }
                else if (replicaViewControl.Visible)
                {
                    replicaViewControl.PublishSelected();
                    BeginInvoke(new MethodInvoker(() => { RefreshTree(); }));
                }
                else if (fileViewControl.Visible)
                {
                    fileViewControl.PublishSelected();
                    // After publishing from the file view, the view also resets to the info view
                    // and both buttons are disabled.
                    BeginInvoke(new MethodInvoker(() => { RefreshTree(); ClearView(); }));
                }
            }));
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Unlike Publish, the Delete button is not disabled while the work runs.
            ThreadPool.QueueUserWorkItem(new WaitCallback((obj) =>
            {
                if (machineViewControl.Visible)
                {
                    machineViewControl.DeleteSelected();
                    BeginInvoke(new MethodInvoker(() => { RefreshTree(); }));
                }
                else if (replicaViewControl.Visible)
                {
                    replicaViewControl.DeleteSelected();
                    BeginInvoke(new MethodInvoker(() => { RefreshTree(); }));
                }
                else if (fileViewControl.Visible)
                {
                    fileViewControl.DeleteSelected();
                    BeginInvoke(new MethodInvoker(() => { RefreshTree(); ClearView(); }));
                }
            }));
        }

        private void ViewControl_FilesSelected(object sender, FilesSelectedEventArgs e)
        {
            // Publish is enabled if at least one selected file's replica, looked up through
            // e.Machine, is Online. A null or empty selection leaves it disabled.
            bool enablePublish = false;
            if (e != null &&
                e.Files != null &&
                e.Files.Count > 0)
            {
                foreach (var file in e.Files)
                {
                    try
                    {
                        IReplica replica = e.Machine.GetReplica(file.ReplicaId);
                        if (replica.GetFileServiceState() == FileServiceState.Online)
                        {
                            enablePublish = true;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A lookup failure is logged and that file skipped, so one bad replica id
                        // does not stop the others from being checked.
                        Logger.Internal.LogException(ex);
                    }
                }
            }
            // The button state is set through BeginInvoke, queued to the UI thread.
            BeginInvoke(new MethodInvoker(() => { btnPublish.Enabled = enablePublish; }));
        }

    }
}
