/*
 * Shows the files of one machine's version-controlled replicas as a tree, with deleted entries
 * marked by their own icons. SetMachine subscribes to the machine's replica events and queues a
 * full rebuild. UpdateTreeNodes adds one root per controller, IPS and file server replica, then
 * BuildDirNode recursively fills each root from the replica's version-control listing. Rebuilds
 * run on worker threads but touch nodes only through synchronous or queued calls to the UI thread,
 * and _lockMachineActions keeps a machine swap and a rebuild from overlapping. Cache-update events
 * compare fresh path snapshots with the stored ones and trigger a rebuild through AutoRefreshTree
 * when they differ.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
// ReSharper disable InconsistentlySynchronizedField
namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary
{
    /// <summary>
    /// A control that can display a selectable FileManagerTreeView of files and folders on a VersionControlled machine. 
    /// </summary>
    public class VersionControlFileExplorerControl : System.Windows.Forms.TreeView
    {
        #region Events

        /// <summary>
        /// Raised once, after the first UpdateTreeNodes pass completes, on whichever thread ran
        /// that pass.
        /// </summary>
        public event EventHandler FinishedLoadingFirstTime;
        /// <summary>
        /// Raised with null event args after every full rebuild and after ReloadSelected finishes,
        /// so listeners re-read the tree rather than inspect the args.
        /// </summary>
        public event EventHandler<VersionControlEventArgs> FileWasCreatedRenamedOrRemoved;
        #endregion Events

        #region Properties

        /// <summary>
        /// Becomes true when the first rebuild completes, and gates the single
        /// FinishedLoadingFirstTime raise.
        /// </summary>
        public bool IsReady 
        { 
            get { return _isReady; }
            set { _isReady = value; }
        }
        public bool AutoRefreshTree
        {
            get { return m_AutoRefreshTree; }
            // Setting this to true also runs a pending rebuild. The cache-update handlers rely on
            // this: they set m_NeedRefresh first and then assign true here, so the rebuild runs on
            // the event's thread only when the path list changed.
            set 
            {
                m_AutoRefreshTree = value;
                if (m_NeedRefresh && m_AutoRefreshTree)
                {
                    UpdateTreeNodes();
                }
            }
        }
        #endregion Properties
       
        #region Private Methods

        /// <summary>
        /// Lets GetListOfDeletedFiles re-enter itself on the UI thread through Invoke and return
        /// the list to a worker caller.
        /// </summary>
        private delegate IList<string> GetListOfDeletedFilesDelegate(bool getIPSFiles);
        private bool m_AutoRefreshTree = true;

        #region Delegates

        private delegate NodeTagInfo GetNodeTagInfoDelegate();
        private delegate TreeNode GetSelectedNodeDelegate();

        #endregion Delegates

        private ImageList imageList;
        private IContainer components;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private IMachine m_machine;
        /// <summary>
        /// Set by the cache-update handlers when the file paths change, and cleared at the start of
        /// each rebuild.
        /// </summary>
        private bool m_NeedRefresh;
        private bool _isReady;
        /// <summary>
        /// Accumulator shared by GetListOfDeletedFiles and AddChildren; it is replaced by a new
        /// list on each call.
        /// </summary>
        private IList<string> deletedFiles = new List<string>();
        private IList<string> tempPathList = new List<string>(); 
        /// <summary>
        /// Last known controller file paths, used as the baseline that the next cache update is
        /// compared with.
        /// </summary>
        private IList<string> pathList = new List<string>();
        /// <summary>
        /// Serializes SetMachine's event rewiring with UpdateTreeNodes, so a rebuild never sees the
        /// machine change halfway through.
        /// </summary>
        private readonly object _lockMachineActions = new object();
        private bool _controllerRepositoryWasLoaded;
        private bool _IPSRepositoryWasLoaded;
        
        #endregion

        public VersionControlFileExplorerControl()
        {
            InitializeComponent();
            // Reading Handle forces the window handle to exist, so InvokeRequired and the invoke
            // helpers work from worker threads before the control is shown.
            var test = Handle;
        }

        /// <summary>
        /// Rebuilds only the selected branch on a pool thread, under a wait cursor with layout
        /// suspended.
        /// </summary>
        public void ReloadSelected()
        {
            if (GetSelectedNode() == null)
            {
                return;
            }

            MyBeginInvoke(() => 
            {
                Cursor = Cursors.WaitCursor;
                SuspendLayout();
            });

            ThreadPool.QueueUserWorkItem(obj =>
            {
                // A selected file is refreshed by rebuilding its parent folder. A folder, or a
                // root whose Tag is an IReplica, is rebuilt itself.
                if (GetSelectedIFileServiceInfo() is IFileServiceInfo file && !file.IsDirectory)
                {
                    BuildDirNode(GetSelectedNode().Parent, GetSelectedReplica());
                }
                else
                {
                    BuildDirNode(GetSelectedNode(), GetSelectedReplica());
                }

                // Runs back on the UI thread. It refreshes the stored controller path list so that
                // the next cache update compares against the listing just loaded.
                MyBeginInvoke(() =>
                {
                    Cursor = Cursors.Default;
                    ResumeLayout();
                    if (m_machine.Controller != null)
                    {
                        UpdatePathList();
                    }

                    FileWasCreatedRenamedOrRemoved?.Invoke(this, null);
                });
            });
        }

        /// <summary>
        /// Returns null for folders and roots. For a file the replica has no IFile for, such as a
        /// deleted entry, it returns a VersionControlDeletedFileHelper built from the node's info.
        /// </summary>
        public IFile GetSelectedFile()
        {
            NodeTagInfo info = GetNodeTagInfo();
            if (info != null
                && !info.FileServiceInfo.IsDirectory)
            {
                IFile selectedFile = info.Replica.GetFile(info.FileServiceInfo);

                if (selectedFile == null)
                {
                    selectedFile = new VersionControlDeletedFileHelper(info.FileServiceInfo.Name, info.FileServiceInfo.Path,
                                                     info.FileServiceInfo.ReplicaId, info.FileServiceInfo.IsDirectory);
                }

                return selectedFile;
            }
            return null;
        }

        public IFileServiceInfo GetSelectedIFileServiceInfo()
        {
            NodeTagInfo info = GetNodeTagInfo();
            return info?.FileServiceInfo;
        }

        /// <summary>
        /// Folder and file nodes carry a NodeTagInfo, while root nodes store their IReplica
        /// directly in Tag, so both kinds are checked.
        /// </summary>
        public IReplica GetSelectedReplica()
        {
            NodeTagInfo info = GetNodeTagInfo();

            if (info != null)
            {
                return info.Replica;
            }

            return (GetSelectedNode() != null ? GetSelectedNode().Tag as IReplica : null);
        }

        /// <summary>
        /// For a file the name is cut from its path, e.g. path "/progs/a.prg" with name "a.prg"
        /// gives "/progs/". A selected root returns "/", and no selection returns null.
        /// </summary>
        public string GetSelectedDirectoryPath()
        {
            NodeTagInfo info = GetNodeTagInfo();
            if (info != null)
            {
                return info.FileServiceInfo.IsDirectory ? info.FileServiceInfo.Path :
                    info.FileServiceInfo.Path.Replace(info.FileServiceInfo.Name, "");
            }

            IReplica replica = (GetSelectedNode() != null ? GetSelectedNode().Tag as IReplica : null);

            return replica != null ? "/" : null;
        }

        /// <summary>
        /// Swaps the observed machine and queues an asynchronous rebuild; the tree is not updated
        /// when this returns.
        /// </summary>
        public void SetMachine(IMachine machine)
        {
            bool lockTaken = false;
            try
            {
                // Polls in 10 ms steps instead of blocking. A rebuild holding the lock makes
                // synchronous calls to the UI thread, so a plain lock here on that thread would
                // deadlock.
                while (!lockTaken)
                {
                    Monitor.TryEnter(_lockMachineActions, 10, ref lockTaken);
                    if (!lockTaken && !InvokeRequired)
                    {
                        // Lets a rebuild holding the lock complete its synchronous calls to this thread.
                        Application.DoEvents();
                    }
                }
                // Unsubscribes from the old machine before the field changes, so its replicas stop
                // raising handlers that would now read the new machine.
                RemoveMachineEvents();
                m_machine = machine;
                SetupMachineEvents();
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_lockMachineActions);
                }
            }

            ThreadPool.QueueUserWorkItem(obj =>
            {
                // The rebuild marshals to the UI thread, so the pool thread waits until the handle
                // exists.
                while (!IsHandleCreated)
                {
                    Thread.Sleep(10);
                }
                UpdateTreeNodes();                
            });
        }

        /// <summary>
        /// UpdatePathList runs immediately on the caller's thread, while the tree rebuild from
        /// SetMachine is only queued.
        /// </summary>
        public void Reload()
        {
            SetMachine(m_machine);
            UpdatePathList();
        }
        /// <summary>
        /// This method is made for the library so it could export a list of unsaved changes files in one call for all controller types.
        /// </summary>
        /// <param name="getIPSFiles">Determine whether it should get RobView Project files or RC System files.</param>
        /// <returns></returns>
        public IList<string> GetListOfDeletedFiles(bool getIPSFiles)
        {
            // Returns null, not an empty list, when the main window is gone or has no handle yet.
            if (PluginAPI.RobView.Internals.GUIInternal.MainWindow.IsDisposed || !PluginAPI.RobView.Internals.GUIInternal.MainWindow.IsHandleCreated)
            {
                return null;
            }
            if (InvokeRequired)
            {
                return Invoke(new GetListOfDeletedFilesDelegate(GetListOfDeletedFiles), new object[] { getIPSFiles }) as IList<string>;
            }
            deletedFiles = new List<string>();
            if (Nodes.Count > 0)
            {
                var nodeToRead = Nodes[0];
                if (nodeToRead == null)
                {
                    return deletedFiles;
                }
                try
                {
                    if (getIPSFiles)
                    {
                        // The second root node is read for IPS files. When it does not exist,
                        // reading FullPath throws and the catch below returns the empty list.
                        nodeToRead = nodeToRead.NextNode;
                    }
                    // The root's path length lets AddChildren strip the root name from each entry.
                    var topNodeFullPath = nodeToRead.FullPath;
                    var lengthTopNodePath = topNodeFullPath.Length;
                    AddChildren(nodeToRead, lengthTopNodePath);
                }
                catch (NullReferenceException)
                {
                    return deletedFiles;
                }
            }

            return deletedFiles;
        }

        /// <summary>
        /// Depth-first walk. Nodes with the "FileDelete" key are collected, and all other nodes,
        /// including deleted folders, are descended into.
        /// </summary>
        private void AddChildren(TreeNode Node, int lengthFullPath)
        {
            foreach (TreeNode node in Node.Nodes)
            {

                if (node.SelectedImageKey == "FileDelete")
                {
                    // E.g. root "Controller" (length 10) and node path "Controller\progs\a.prg":
                    // Substring(11) gives "progs\a.prg", returned as "progs/a.prg".
                    deletedFiles.Add(node.FullPath.Substring(lengthFullPath + 1).Replace("\\", "/"));
                }
                else
                {
                    AddChildren(node, lengthFullPath);
                }
            }
        }

        /// <summary>
        /// Subscribes only to replicas that exist, and RemoveMachineEvents mirrors the same null
        /// checks so each subscription is removed once.
        /// </summary>
        private void SetupMachineEvents()
        {
            if (m_machine != null)
            {
                if (m_machine.Controller != null
                    && m_machine.Controller.Replica != null)
                {
                    m_machine.Controller.Replica.CacheUpdateComplete += Replica_ControllerCacheUpdateComplete;
                    m_machine.Controller.Replica.VersionControlRepositoryInitialized += Replica_ControllerVersionControlLoadedRepository;
                }
                if (m_machine.IPS != null
                    && m_machine.IPS.Replica != null)
                {
                    m_machine.IPS.Replica.CacheUpdateComplete += Replica_IPSCacheUpdateComplete;
                    m_machine.IPS.Replica.VersionControlRepositoryInitialized += Replica_IPSVersionControlLoadedRepository;
                }
            }
        }

        /// <summary>
        /// A newly initialized controller repository triggers the full SetMachine path, including
        /// the lock and the queued rebuild.
        /// </summary>
        private void Replica_ControllerVersionControlLoadedRepository(object sender, EventArgs e)
        {
            SetMachine(m_machine);
        }
        
        private void Replica_IPSVersionControlLoadedRepository(object sender, EventArgs e)
        {
            // The IPS case rebuilds directly on the raising thread and does not go through
            // SetMachine.
            _IPSRepositoryWasLoaded = true;
            UpdateTreeNodes();
        }

        /// <summary>
        /// Re-reads the full recursive file lists of the controller and IPS replicas into the
        /// stored baselines.
        /// </summary>
        private void UpdatePathList()
        {
            if (m_machine.Controller != null)
            {
                pathList = new List<string>();
                foreach (IFile file in m_machine.Controller.Replica.GetFiles(string.Empty, "*", SearchOption.AllDirectories))
                {
                    pathList.Add(file.Path);
                }
            }
            if (m_machine.IPS != null)
            {                
                ipsPathList = new List<string>();
                foreach (IFile file in m_machine.IPS.Replica.GetFiles(string.Empty, "*", SearchOption.AllDirectories))
                {
                    ipsPathList.Add(file.Path);
                }
            }
        }

        private void Replica_ControllerCacheUpdateComplete(object sender, EventArgs e)
        {
            // Takes a new snapshot of every controller file path and compares it with the baseline
            // in order. Any difference in content or order counts as a change.
            tempPathList = new List<string>();
            foreach (IFile file in m_machine.Controller.Replica.GetFiles(string.Empty, "*", SearchOption.AllDirectories))
            {
                tempPathList.Add(file.Path);
            }
            if (!tempPathList.SequenceEqual(pathList))
            {
                m_NeedRefresh = true;
            }
            _controllerRepositoryWasLoaded = true;
            // Must follow the m_NeedRefresh assignment, because the setter reads it to decide
            // whether to rebuild.
            AutoRefreshTree = true;
            // The baseline is replaced only after the comparison, so the next update is measured
            // against this snapshot.
            pathList = tempPathList;
        }

        private IList<string> ipsTempPathList = new List<string>();
        private IList<string> ipsPathList = new List<string>();
        private void Replica_IPSCacheUpdateComplete(object sender, EventArgs e)
        {
            // Updates are ignored until the IPS replica has a version-control repository.
            if (m_machine.IPS.Replica.VersionControlRepositoryExists)
            {
                ipsTempPathList = new List<string>();
                foreach (IFile file in m_machine.IPS.Replica.GetFiles(string.Empty, "*", SearchOption.AllDirectories))
                {
                    ipsTempPathList.Add(file.Path);
                }
                if (!ipsTempPathList.SequenceEqual(ipsPathList))
                {
                    m_NeedRefresh = true;
                }
                _controllerRepositoryWasLoaded = true;
                AutoRefreshTree = true;
                ipsPathList = ipsTempPathList;
            }
        }

        private void RemoveMachineEvents()
        {
            if (m_machine != null)
            {
                if (m_machine.Controller != null
                    && m_machine.Controller.Replica != null)
                {
                    m_machine.Controller.Replica.CacheUpdateComplete -= Replica_ControllerCacheUpdateComplete;
                    m_machine.Controller.Replica.VersionControlRepositoryInitialized -= Replica_ControllerVersionControlLoadedRepository;
                }
                if (m_machine.IPS != null
                    && m_machine.IPS.Replica != null)
                {
                    m_machine.IPS.Replica.CacheUpdateComplete -= Replica_IPSCacheUpdateComplete;
                    m_machine.IPS.Replica.VersionControlRepositoryInitialized -= Replica_IPSVersionControlLoadedRepository;
                }
            }
        }

        /// <summary>
        /// Recursively climbs parents until it reaches the level-0 root that holds the given node.
        /// </summary>
        private TreeNode GetNode(TreeNode node)
        {
            if (node.Level != 0)
            {
                node = node.Parent;
                node = GetNode(node);
            }
            return node;
        }

        /// <summary>
        /// Reads the selection on the UI thread, and marshals synchronously when called from a
        /// worker.
        /// </summary>
        private NodeTagInfo GetNodeTagInfo()
        {
            if (PluginAPI.RobView.Internals.GUIInternal.MainWindow.IsDisposed || !PluginAPI.RobView.Internals.GUIInternal.MainWindow.IsHandleCreated)
            {
                return null;
            }
            if (InvokeRequired)
            {
                return Invoke(new GetNodeTagInfoDelegate(GetNodeTagInfo)) as NodeTagInfo;
            }
            // Returns null for root nodes, whose Tag is an IReplica rather than a NodeTagInfo.
            return SelectedNode != null ? SelectedNode.Tag as NodeTagInfo : null;
        }

        /// <summary>
        /// Full rebuild; it may run on a pool thread, a replica event thread or the UI thread.
        /// </summary>
        private void UpdateTreeNodes()
        {
            lock (_lockMachineActions)
            {
                // Cleared first, so changes detected during the rebuild set it again and are not
                // lost.
                m_NeedRefresh = false;

                // Run synchronously, so on any thread this Clear comes before the root nodes below
                // are added, and the wait cursor before the default one.
                MyInvokeIfNeeded(() => Nodes.Clear());
                MyInvokeIfNeeded(() => { Cursor = Cursors.WaitCursor; });

                if (m_machine != null)
                {
                    if (m_machine.Controller != null && m_machine.Controller.Replica != null)
                    {
                        TreeNode controllerNode = null;

                        // The node is created synchronously so that controllerNode is assigned
                        // before BuildDirNode reads it.
                        MyInvokeIfNeeded(() =>
                        {
                            // A blank controller name falls back to the label "Controller".
                            controllerNode = string.IsNullOrWhiteSpace(m_machine.Controller.Name)
                                             ? Nodes.Add("Controller")
                                             : Nodes.Add(m_machine.Controller.Name);

                            controllerNode.ImageKey = "Controller";
                            controllerNode.SelectedImageKey = "Controller";
                            controllerNode.Tag = m_machine.Controller.Replica;
                        });

                        

                        BuildDirNode(controllerNode, m_machine.Controller.Replica);

                        // Expansion is queued rather than awaited, because later steps do not
                        // depend on it.
                        MyBeginInvoke(() => controllerNode.Expand());
                    }

                    if (m_machine.IPS != null && m_machine.IPS.Replica != null)
                    {

                        TreeNode ipsNode = null;

                        MyInvokeIfNeeded(() =>
                        {
                            ipsNode = Nodes.Add(m_machine.IPS.Name);
                            ipsNode.ImageKey = "Ips";
                            ipsNode.SelectedImageKey = "Ips";
                            ipsNode.Tag = m_machine.IPS.Replica;
                        });
                        
                        BuildDirNode(ipsNode, m_machine.IPS.Replica);
                        
                        MyBeginInvoke(() => ipsNode.Expand());
                    }
                    // Each IFileServer becomes another root after the controller and IPS roots.
                    // Other server kinds are skipped.
                    if (m_machine.Servers != null)
                    {
                        foreach (IServer server in m_machine.Servers)
                        {
                            if (server is IFileServer fileServer)
                            {
                                TreeNode fileServiceNode = null;
                                MyInvokeIfNeeded(() =>
                                {
                                    fileServiceNode = Nodes.Add(((IMachineElement)fileServer).Name);
                                    fileServiceNode.ImageKey = "FileServer";
                                    fileServiceNode.SelectedImageKey = "FileServer";
                                    fileServiceNode.Tag = fileServer.Replica;
                                });
                                BuildDirNode(fileServiceNode, fileServer.Replica);
                            }
                        }
                    }
                    MyBeginInvoke(() =>
                    {
                        if (Nodes.Count > 0)
                        {
                            Nodes[0].EnsureVisible();
                        }
                    });
                }
                MyInvokeIfNeeded(() => { Cursor = Cursors.Default; });

                // The events below are raised on the rebuilding thread while _lockMachineActions
                // is still held.
                if (!IsReady)
                {
                    IsReady = true;
                    FinishedLoadingFirstTime?.Invoke(this, EventArgs.Empty);
                }

                FileWasCreatedRenamedOrRemoved?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Same guards and marshalling as GetNodeTagInfo, but returns the node itself.
        /// </summary>
        private TreeNode GetSelectedNode()
        {
            if (PluginAPI.RobView.Internals.GUIInternal.MainWindow.IsDisposed || !PluginAPI.RobView.Internals.GUIInternal.MainWindow.IsHandleCreated)
            {
                return null;
            }
            if (InvokeRequired)
            {
                return Invoke(new GetSelectedNodeDelegate(GetSelectedNode)) as TreeNode;
            }
            // ReSharper disable once AccessToDisposedClosure
            return SelectedNode;
        }

        /// <summary>
        /// Replaces rootNode's children with the replica's listing for the node's path, then
        /// recurses into every folder, so a call covers the whole subtree.
        /// </summary>
        private void BuildDirNode(TreeNode rootNode, IReplica replica)
        {
            if (replica == null)
            {
                return;
            }
            // The empty-text check also covers a null node's default, because rootNode stays null
            // when the node-creating invoke was skipped on a disposed control.
            if (IsDisposed || !IsHandleCreated || string.IsNullOrEmpty(rootNode.Text))
            {
                return;
            }
            MyInvokeIfNeeded(() => rootNode.Nodes.Clear());

            // Root nodes carry no NodeTagInfo, so their listing starts at the replica root "/".
            string path = "/";
            var nodeInfo = rootNode.Tag as NodeTagInfo;
            if (nodeInfo != null)
            {
                path = nodeInfo.FileServiceInfo.Path;
            }

            IList<IFileServiceInfo> allFilesOnMachine = new List<IFileServiceInfo>();
            IList<IFileServiceInfo> allDeletedFilesOnMachine = new List<IFileServiceInfo>();

            try
            {
                // Index 0 holds existing entries and index 1 deleted ones, each sorted naturally
                // by name so that e.g. "p2" comes before "p10".
                IList<IFileServiceInfo>[] allFileAndFoldersOnMachine = replica.VersionControlDir(path, "*.*");

                if (allFileAndFoldersOnMachine[0] != null)
                {
                    allFilesOnMachine = allFileAndFoldersOnMachine[0]
                        .OrderBy(x => x, new NaturalComparer<IFileServiceInfo>(n => n.Name, NaturalComparerOptions.StringCompare))
                        .ToList();
                    allDeletedFilesOnMachine = allFileAndFoldersOnMachine[1]
                        .OrderBy(x => x, new NaturalComparer<IFileServiceInfo>(n => n.Name, NaturalComparerOptions.StringCompare))
                        .ToList();
                }
                else
                {
                    // With no existing-entries list the node keeps the children cleared above and
                    // stays empty.
                    return;
                }
            }
            catch (ReplicaException exception)
            {
                // A communication failure is logged and the walk continues with empty lists,
                // leaving this node without children.
                exception.LogExceptionAsDebug();
                Operator.LogWarningMessage(true, "Machine", "Problem communicating with Machine, the file tree may not be correct");
            }

            // Children are added in four passes (folders, deleted folders, files, deleted files),
            // so folders always sit above files in each node.
            foreach (IFileServiceInfo info in allFilesOnMachine)
            {
                if (info.IsDirectory)
                {
                    TreeNode dirNode = null;
                    MyInvokeIfNeeded(() =>
                        {
                            dirNode = rootNode.Nodes.Add(info.Name);
                            dirNode.ImageKey = "Folder";
                            dirNode.SelectedImageKey = "Folder";
                            dirNode.Tag = new NodeTagInfo(info, replica);
                        });
                    // dirNode is already set here because the synchronous invoke above has run.
                    BuildDirNode(dirNode, replica);

                }
            }

            foreach (IFileServiceInfo info in allDeletedFilesOnMachine)
            {
                if (info.IsDirectory)
                {
                    TreeNode dirNode = null;
                    MyInvokeIfNeeded(() =>
                    {
                        dirNode = rootNode.Nodes.Add(info.Name);
                        dirNode.ImageKey = "FolderDelete";
                        dirNode.SelectedImageKey = "FolderDelete";
                        dirNode.Tag = new NodeTagInfo(info, replica);
                    });
                    BuildDirNode(dirNode, replica);

                }
            }

            foreach (IFileServiceInfo info in allFilesOnMachine)
            {
                if (!info.IsDirectory)
                {
                    MyInvokeIfNeeded(() =>
                        {
                            TreeNode fileNode = rootNode.Nodes.Add(info.Name);
                            fileNode.ImageKey = "File";
                            fileNode.SelectedImageKey = "File";
                            fileNode.Tag = new NodeTagInfo(info, replica);
                        });
                }
            }
            foreach (IFileServiceInfo info in allDeletedFilesOnMachine)
            {
                if (!info.IsDirectory)
                {
                    MyInvokeIfNeeded(() =>
                    {
                        TreeNode fileNode = rootNode.Nodes.Add(info.Name);
                        fileNode.ImageKey = "FileDelete";
                        fileNode.SelectedImageKey = "FileDelete";
                        fileNode.Tag = new NodeTagInfo(info, replica);
                    });
                }
            }
        }

        #region InitializeComponent

        /// <summary>
        /// The key names set here must match the ImageKey strings used when nodes are built, and
        /// AddChildren identifies deleted files by the "FileDelete" key.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VersionControlFileExplorerControl));
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();

            this.imageList.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("imageList.ImageStream");
            this.imageList.TransparentColor = Color.Transparent;
            this.imageList.Images.SetKeyName(0, "FileServer");
            this.imageList.Images.SetKeyName(1, "Folder");
            this.imageList.Images.SetKeyName(2, "Cell");
            this.imageList.Images.SetKeyName(3, "File");
            this.imageList.Images.SetKeyName(4, "Ips");
            this.imageList.Images.SetKeyName(5, "Controller");
            this.imageList.Images.SetKeyName(6, "TransferWarning");
            this.imageList.Images.SetKeyName(7, "TransferOK");
            this.imageList.Images.SetKeyName(8, "TransferNone");
            this.imageList.Images.SetKeyName(9, "TransferError");
            this.imageList.Images.SetKeyName(10, "FolderDelete");
            this.imageList.Images.SetKeyName(11, "FileDelete");

            this.Font = new Font("Microsoft Sans Serif", 11);
            this.ImageIndex = 0;
            this.ImageList = this.imageList;
            this.LineColor = System.Drawing.Color.Black;
            this.SelectedImageIndex = 0;
            this.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.FileExplorerControl_NodeMouseClick);
            this.HideSelection = false;

            this.ResumeLayout(false);
        }

        /// <summary>
        /// A right click makes the clicked node the selection, so later actions that read
        /// SelectedNode act on it.
        /// </summary>
        private void FileExplorerControl_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                this.SelectedNode = e.Node;
            }
        }
        #endregion
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Unsubscribes after disposal so replica events stop calling into the disposed
            // control.
            RemoveMachineEvents();
        }

        /// <summary>
        /// Does nothing once disposed. Used for UI work whose result later steps do not need.
        /// </summary>
        public void MyBeginInvoke(Action action) 
        {
            if (IsDisposed)
            {
                return;
            }
            this.BeginInvokeCheckDisposed(action);         
        }
        
        /// <summary>
        /// Does nothing once disposed; in that case any node variable the action would have
        /// assigned stays null.
        /// </summary>
        public void MyInvokeIfNeeded(Action action)
        {
            if (IsDisposed)
            {
                return;
            }
            this.InvokeIfNeeded(action);
        }
    }   
}
