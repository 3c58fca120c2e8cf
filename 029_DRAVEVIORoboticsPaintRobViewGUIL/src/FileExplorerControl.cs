using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary
{
    /// <summary>
    /// A Control class which is a TreeView that displays the file system for an IMachine element,
    /// has properties and methods to find information about the file structure and make it visible
    /// to other elements with the same sort of capabilities as a FileServer's File Browser
    /// 
    /// FileExplorerControl objects can be added using designer to a Plugin's custom window, dragged
    /// </summary>
    public class FileExplorerControl : System.Windows.Forms.TreeView
    {
        #region Constructor
        /// <summary>
        /// Control's no arg constructor
        /// </summary>
        public FileExplorerControl()
        {
            // InitializeComponent must run before the handle is read below, so the image list and
            // the right-click handler are in place when the window is created; SetMachine's worker
            // waits until that handle exists.
            InitializeComponent();

            //I don't know why but something must be getting run in the precontructor(?)
            //so that after a refresh the this.Handle object will stop being recreated when
            //the BeginInvoke method runs. So run the handle creation here just to make sure
            IntPtr handle = this.Handle;
        }
        #endregion

        #region Interface
        /// <summary>
        /// If a branch selected in the mounted tree points to an actual file,
        /// returns it as an IFile, otherwise if a directory was selected returns null.
        /// 
        /// This may not be thread safe
        /// </summary>
        /// <returns></returns>
        public IFile GetSelectedFile()
        {
            NodeTagInfo nodeTagInfo = this.GetNodeTagInfo();

            // Directory nodes and top-level source nodes (whose Tag is an IReplica, not a
            // NodeTagInfo) both give null here.
            if (nodeTagInfo != null && !nodeTagInfo.FileServiceInfo.IsDirectory)
            {
                try
                {
                    return nodeTagInfo.Replica.GetFile(nodeTagInfo.FileServiceInfo);
                }
                catch(Exception e)
                {
                    // Only a message containing "timeout" (case-sensitive) two levels down gets a
                    // single retry; if the retry fails, that exception is not caught or logged
                    // here.
                    if (e.InnerException != null && e.InnerException.InnerException != null && e.InnerException.InnerException.Message.Contains("timeout"))
                    {
                        return nodeTagInfo.Replica.GetFile(nodeTagInfo.FileServiceInfo);
                    }
                    // Other failures are logged and rethrown with their original stack.
                    DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(e);
                    throw;
                }

            }

            return null;
        }

        /// <summary>
        /// If branch selected in the mounted tree points to an actual file, returns it as
        /// an IFileServiceInfo, otherwise if a directory was selected returns null.
        /// 
        /// This may not be thread safe
        /// </summary>
        /// <returns></returns>
        public IFileServiceInfo GetSelectedIFileServiceInfo()
        {
            NodeTagInfo nodeTagInfo = this.GetNodeTagInfo();

            //test if node selected and IFileServiceInfo object stored as a field
            if (nodeTagInfo != null)
            {
                return nodeTagInfo.FileServiceInfo;
            }

            return null;
        }

        /// <summary>
        /// Gets the instance of IReplica for the current branch selected.  All branches have the replica
        /// at each node but that should be the same as GetSelectedFile().Replica
        /// 
        /// This may not be thread safe
        /// </summary>
        /// <returns></returns>
        public IReplica GetSelectedReplica()
        {
            NodeTagInfo nodeTagInfo = this.GetNodeTagInfo();

            if (nodeTagInfo != null)
            {
                // Directory and file nodes carry the replica in their NodeTagInfo.
                return nodeTagInfo.Replica;
            }
            else if (GetSelectedNode() != null)
            {
                // Top-level controller, IPS and file server nodes store the IReplica itself as
                // their Tag.
                return GetSelectedNode().Tag as IReplica;
            }

            return null;
        }

        /// <summary>
        /// Gets the current directory of the selected branch or file.  Useful for when a file deleted
        /// is directly via IFile.Delete() so the NodeTagInfo path information in the tree may not match
        /// up with the system state.
        /// 
        /// This may not be thread safe
        /// </summary>
        /// <returns></returns>
        public string GetSelectedDirectoryPath()
        {
            NodeTagInfo nodeTagInfo = this.GetNodeTagInfo();
            if (nodeTagInfo != null)
            {
                if (nodeTagInfo.FileServiceInfo.IsDirectory)
                    return nodeTagInfo.FileServiceInfo.Path;
                else
                {
                    string path = nodeTagInfo.FileServiceInfo.Path;
                    string name = nodeTagInfo.FileServiceInfo.Name;
                    // Ordinal suffix strip, e.g. path "/a/b/x.txt" with name "x.txt" gives
                    // "/a/b/".
                    if (path != null && name != null && path.EndsWith(name, StringComparison.Ordinal))
                        return path.Substring(0, path.Length - name.Length);
                    // Reached only when the path does not end with the name; every occurrence of
                    // the name is removed, not just one.
                    return path.Replace(name, "");
                }
            }
            else if (GetSelectedNode() != null)
            {
                IReplica replica = GetSelectedNode().Tag as IReplica;
                // A source node stands for the root of its replica.
                if (replica != null)
                    return "/";
            }

            return null;
        }

        /// <summary>
        /// Selects the node of the file again, e.g. when the user keeps the open file after choosing
        /// another. AfterSelect is not raised for it, so the file is not opened anew. Nothing
        /// changes when the tree holds no node of the file.
        /// </summary>
        public void SetSelectedNode(IFile undoFile)
        {
            if (undoFile == null)
                return;
            MyInvokeIfNeeded(() =>
            {
                TreeNode node = FindFileNode(this.Nodes, undoFile);
                if (node != null)
                {
                    m_reselecting = true;
                    try
                    {
                        this.SelectedNode = node;
                    }
                    finally
                    {
                        m_reselecting = false;
                    }
                }
            });
        }

        /// <summary>
        /// The file node of the same replica and path (ignoring case) as the file, searched depth first.
        /// </summary>
        private static TreeNode FindFileNode(TreeNodeCollection nodes, IFileServiceInfo file)
        {
            foreach (TreeNode node in nodes)
            {
                NodeTagInfo tag = node.Tag as NodeTagInfo;
                if (tag != null && !tag.FileServiceInfo.IsDirectory && tag.FileServiceInfo.ReplicaId == file.ReplicaId
                    && string.Equals(tag.FileServiceInfo.Path, file.Path, StringComparison.OrdinalIgnoreCase))
                    return node;
                TreeNode found = FindFileNode(node.Nodes, file);
                if (found != null)
                    return found;
            }
            return null;
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            if (!m_reselecting)
                base.OnAfterSelect(e);
        }

        /// <summary>
        /// True for a folder node of a replica.
        /// </summary>
        public static bool IsFolderNode(TreeNode node)
        {
            return node != null && node.Tag is NodeTagInfo info && info.FileServiceInfo.IsDirectory;
        }

        /// <summary>
        /// True for a top node, which stands for a replica (controller, IPS or file server) of the machine.
        /// </summary>
        public static bool IsMachineNode(TreeNode node)
        {
            return node != null && node.Tag is IReplica;
        }

        #region Fields
        /// <summary>
        /// When a file event occurs in a machine element, this will refresh the Tree.  Probably some serious
        /// lagg resulting from this implementation.
        /// 
        /// Turns off mid refresh, but if it turned on was part way through a refresh, upon turning it back on
        /// will refresh the tree again
        /// </summary>
        public bool AutoRefreshTree
        {
            get { return m_AutoRefreshTree; }
            set
            {
                m_AutoRefreshTree = value;

                // Turning the flag back on with a change pending rebuilds the whole tree at once,
                // on the caller's thread.
                if (m_NeedRefresh && m_AutoRefreshTree)
                    this.UpdateTreeNodes();
            }
        }
        private bool m_AutoRefreshTree = true;
        #endregion
        #endregion

        #region File Events
        private void SetupMachineEvents()
        {
            if (m_machine != null)
            {
                if (m_machine.Controller != null && m_machine.Controller.Replica != null)
                {
                    m_machine.Controller.Replica.FileChanged += new EventHandler<FileChangedEventArgs>(Replica_FileChanged);
                }
                if (m_machine.IPS != null && m_machine.IPS.Replica != null)
                {
                    m_machine.IPS.Replica.FileChanged += new EventHandler<FileChangedEventArgs>(Replica_FileChanged);
                }
            }
        }

        private void RemoveMachineEvents()
        {
            if (m_machine != null)
            {
                if (m_machine.Controller != null && m_machine.Controller.Replica != null)
                {
                    // Must detach from the same replicas that SetupMachineEvents attached to, so
                    // it has to run while m_machine still holds the old machine.
                    m_machine.Controller.Replica.FileChanged -= Replica_FileChanged;
                }
                if (m_machine.IPS != null && m_machine.IPS.Replica != null)
                {
                    m_machine.IPS.Replica.FileChanged -= Replica_FileChanged;
                }
            }
        }

        void Replica_FileChanged(object sender, FileChangedEventArgs e)
        {
            // Other change types neither mark the tree stale nor refresh it. While AutoRefreshTree
            // is off, the flag stays set until it is turned back on.
            if (e.FileChangeType == FileChangedType.Deleted || e.FileChangeType == FileChangedType.Added || e.FileChangeType == FileChangedType.Changed)
                m_NeedRefresh = true;

            if (m_AutoRefreshTree && (e.FileChangeType == FileChangedType.Deleted || e.FileChangeType == FileChangedType.Added || e.FileChangeType == FileChangedType.Changed))
            {
                Internal.LogDebugMessage("Generic File Editor", "Detected a file change ({0} {1}) at {2}", e.FileServiceInfo.Name, e.FileChangeType, e.FileServiceInfo.ReplicaId);
                // Replicas may raise this on any thread; UpdateTreeNodes marshals its own UI work.
                UpdateTreeNodes();
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Sets the IMachine element that the GUI will populate the file tree of, assuming UpdateTreeNodes is called
        /// </summary>
        /// <param name="machine"></param>
        public void SetMachine(IMachine machine)
        {
            // The order matters: unsubscribing after the reassignment would leave the old
            // machine's replicas calling this control.
            RemoveMachineEvents();
            m_machine = machine;
            SetupMachineEvents();

            // The rebuild waits for a window handle, because Invoke and BeginInvoke need one. The
            // poll runs every 10 ms and does not stop until a handle exists.
            ThreadPool.QueueUserWorkItem((object obj) =>
            {
                while (!this.IsHandleCreated)
                {
                    Thread.Sleep(10);
                }

                UpdateTreeNodes();
            });
        }

        /// <summary>
        /// Reloads just the selected replica at the current location.  More efficient to use than
        /// forcing an update the entire file tree structure all at once.
        /// reloaded, if given, runs on the UI thread once the nodes are rebuilt.
        /// </summary>
        public void ReloadSelected(Action reloaded = null)
        {
            //Make sure a replica selected in the first place
            if (GetSelectedNode() != null)
            {
                //This is necessary, otherwise a crash with the event handler may occur
                MyBeginInvoke(delegate () { this.Cursor = Cursors.WaitCursor; });

                // The replica listing runs off the UI thread. Each selection getter marshals to
                // the UI thread and re-reads the current selection.
                ThreadPool.QueueUserWorkItem((object obj) =>
                    {
                        IFileServiceInfo info = GetSelectedIFileServiceInfo();
                        // A file node always sits under a folder or source node, so Parent is not
                        // null here. Rebuilding the folder removes the file's node, and with it the
                        // selection, so the file's folder alone is reloaded.
                        if (info != null && info.IsDirectory == false)
                            BuildDirNode(GetSelectedNode().Parent, GetSelectedReplica());
                        else
                            BuildDirNode(GetSelectedNode(), GetSelectedReplica());

                        //This is necessary, otherwise a crash with the event handler may occur
                        MyBeginInvoke(delegate () { this.Cursor = Cursors.Default; });
                        if (reloaded != null)
                            MyBeginInvoke(reloaded);
                    });
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Gets the NodeTagInfo from a Node in an MT Safe way
        /// </summary>
        /// <returns></returns>
        private NodeTagInfo GetNodeTagInfo()
        {
            // While the main window is disposed or has no handle, this does not marshal at all;
            // callers see this as "nothing selected".
            if (PluginAPI.RobView.Internals.GUIInternal.MainWindow.IsDisposed || !PluginAPI.RobView.Internals.GUIInternal.MainWindow.IsHandleCreated)
                return null;
            //test if node selected and IFileServiceInfo object stored as a field
            if (this.InvokeRequired)
            {
                // Blocks the calling thread until the UI thread returns the tag.
                return this.Invoke(new GetNodeTagInfoDelegate(this.GetNodeTagInfo)) as NodeTagInfo;
            }
            else
            {
                if (this.SelectedNode != null)
                {
                    return this.SelectedNode.Tag as NodeTagInfo;
                }
            }

            return null;
        }

        /// <summary>
        /// Repopulates the TreeView with all the detected machines
        /// </summary>
        private void UpdateTreeNodes(bool retry = true)
        {
            bool lockTaken = false;
            try
            {
                // One rebuild at a time, so the clear and the adds of two rebuilds never
                // interleave. On the UI thread the wait lets a rebuild that holds the lock complete
                // its synchronous calls to this thread.
                while (!lockTaken)
                {
                    Monitor.TryEnter(m_updateLock, 10, ref lockTaken);
                    if (!lockTaken && !InvokeRequired)
                    {
                        Application.DoEvents();
                    }
                }

                // The clear runs synchronously, so on any thread it comes ahead of the node adds that
                // follow.
                MyInvokeIfNeeded(() =>
                    {
                        this.Nodes.Clear();

                        this.Cursor = Cursors.WaitCursor;
                    });

                if (m_machine != null)
                {
                    try
                    {
                        if (m_machine.Controller != null && m_machine.Controller.Replica != null)
                        {
                            TreeNode controllerNode = null;

                            // The node must be created synchronously so that controllerNode is
                            // assigned before BuildDirNode uses it.
                            MyInvokeIfNeeded(() =>
                            {
                                // BuildDirNode skips nodes with empty text, so a blank controller name
                                // falls back to a fixed label; otherwise its files would never be
                                // listed.
                                if (string.IsNullOrWhiteSpace(m_machine.Controller.Name))
                                {
                                    controllerNode = this.Nodes.Add("Controller");
                                }
                                else
                                {
                                    controllerNode = this.Nodes.Add(m_machine.Controller.Name);

                                }
                                controllerNode.ImageKey = "Controller";
                                controllerNode.SelectedImageKey = "Controller";
                                // The Tag is the replica itself, which makes BuildDirNode list this
                                // node from "/".
                                controllerNode.Tag = m_machine.Controller.Replica;
                            });

                            BuildDirNode(controllerNode, m_machine.Controller.Replica);

                            this.MyBeginInvoke(() =>
                            {
                                controllerNode.Expand();
                            });
                        }

                        if (m_machine.IPS != null && m_machine.IPS.Replica != null)
                        {
                            TreeNode ipsNode = null;

                            this.MyInvokeIfNeeded(() =>
                            {
                                // The IPS name is used as it is; if it is empty, BuildDirNode leaves
                                // this node without children.
                                ipsNode = this.Nodes.Add(m_machine.IPS.Name);
                                ipsNode.ImageKey = "Ips";
                                ipsNode.SelectedImageKey = "Ips";
                                ipsNode.Tag = m_machine.IPS.Replica;
                            });

                            BuildDirNode(ipsNode, m_machine.IPS.Replica);

                            this.MyBeginInvoke(() =>
                            {
                                ipsNode.Expand();
                            });
                        }

                        if (m_machine.Servers != null)
                        {
                            foreach (IServer server in m_machine.Servers)
                            {
                                // Servers that are not IFileServer get no node. File server nodes are
                                // not expanded.
                                IFileServer fileServer = server as IFileServer;

                                if (fileServer != null)
                                {
                                    TreeNode fileServiceNode = null;

                                    this.MyInvokeIfNeeded(() =>
                                    {
                                        fileServiceNode = this.Nodes.Add(fileServer.Name);
                                        fileServiceNode.ImageKey = "FileServer";
                                        fileServiceNode.SelectedImageKey = "FileServer";
                                        fileServiceNode.Tag = fileServer.Replica;
                                    });

                                    BuildDirNode(fileServiceNode, fileServer.Replica);
                                }
                            }
                        }

                        this.MyBeginInvoke(() =>
                        {
                            if (this.Nodes.Count > 0)
                            {
                                this.Nodes[0].EnsureVisible();
                            }
                        });
                    }
                    catch (NullReferenceException e)
                    {
                        // A null reference anywhere in the rebuild restarts the whole rebuild once;
                        // one that recurs in the retry is only logged.
                        DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogExceptionAsDebug(e);

                        if (retry)
                            UpdateTreeNodes(false);
                    }
                }

                // Cleared only after the rebuild, and also when no machine is set.
                m_NeedRefresh = false;

                this.MyInvokeIfNeeded(() =>
                {
                    this.Cursor = Cursors.Default;
                });
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(m_updateLock);
                }
            }
        }

        /// <summary>
        /// Gets the selected TreeNode in an multi-thread safe way
        /// </summary>
        /// <returns></returns>
        private TreeNode GetSelectedNode()
        {
            if (PluginAPI.RobView.Internals.GUIInternal.MainWindow.IsDisposed || !PluginAPI.RobView.Internals.GUIInternal.MainWindow.IsHandleCreated)
                return null;

            //test if node selected and IFileServiceInfo object stored as a field
            if (this.InvokeRequired)
            {
                return this.Invoke(new GetSelectedNodeDelegate(this.GetSelectedNode)) as TreeNode;
            }
            else
            {
                return this.SelectedNode;
            }
        }

        private delegate NodeTagInfo GetNodeTagInfoDelegate();
        private delegate TreeNode GetSelectedNodeDelegate();

        private void BuildDirNode(TreeNode rootNode, IReplica replica)
        {
            // Skips disposed or handle-less controls and nodes with empty text; a null rootNode
            // throws here.
            if (this.IsDisposed || !this.IsHandleCreated || String.IsNullOrEmpty(rootNode.Text))
                return;

            MyInvokeIfNeeded(() =>
                {
                    rootNode.Nodes.Clear();
                });

            // Source nodes list from the root; folder and file nodes list their own path.
            string rootPath = "/";
            NodeTagInfo tag = rootNode.Tag as NodeTagInfo;
            if (tag != null)
            {
                rootPath = tag.FileServiceInfo.Path;
            }

            IList<IFileServiceInfo> files = new System.Collections.Generic.List<IFileServiceInfo>();

            try
            {
                // Sorted naturally by name, ignoring case, e.g. "Job2" before "job10".
                files = replica.Dir(rootPath, "*.*").OrderBy(x => x, new NaturalComparer<IFileServiceInfo>(x => x.Name, NaturalComparerOptions.IgnoreCase)).ToList();
            }
            catch (ReplicaException x)
            {
                // On a ReplicaException, files stays empty, so the node is left with no children.
                // Other exceptions propagate to the caller.
                Internal.LogExceptionAsDebug(x);
                Operator.LogWarningMessage(true, "Machine", "Problem communicating with Machine, the file tree may not be correct");
            }

            // First pass: folders are added and recursed into at once, so the whole subtree is
            // loaded eagerly and folders come before files.
            foreach (IFileServiceInfo info in files)
            {
                if (info.IsDirectory)
                {
                    TreeNode dirNode = null;

                    // Synchronous, so dirNode is set before the recursive call.
                    this.MyInvokeIfNeeded(() =>
                      {
                          dirNode = rootNode.Nodes.Add(info.Name);
                          dirNode.ImageKey = "Folder";
                          dirNode.SelectedImageKey = "Folder";
                          dirNode.Tag = new NodeTagInfo(info, replica);
                      });

                    BuildDirNode(dirNode, replica);
                }
            }

            foreach (IFileServiceInfo info in files)
            {
                System.Action addNode = null;

                if (!info.IsDirectory)
                {
                    if (addNode == null)
                    {
                        addNode = () =>
                        {
                            TreeNode node = rootNode.Nodes.Add(info.Name);
                            node.ImageKey = "File";
                            node.SelectedImageKey = "File";
                            node.Tag = new NodeTagInfo(info, replica);
                        };
                    }
                    // Each file is added in its own UI-thread call.
                    MyInvokeIfNeeded(addNode);
                }
            }
        }
        #endregion
        #region Fields
        private DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.IMachine m_machine;
        private ImageList imageList;
        private IContainer components;

        private bool m_NeedRefresh = false;
        private readonly object m_updateLock = new object();
        private bool m_reselecting = false;
        #endregion

        #region Control Methods
        /// <summary>
        /// Builds the control using resources in the .resx file
        /// 
        /// Never made a ico file for the file explorer, gui specific files are listed as hard-coded file icons
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileExplorerControl));
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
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
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F);
            this.ImageIndex = 0;
            this.ImageList = this.imageList;
            this.SelectedImageIndex = 0;
            this.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.FileExplorerControl_NodeMouseClick);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Change SelectedNode to the one the user right-clicks on with a mouse
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileExplorerControl_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // Right-clicking selects the node, so later selection queries return the node that
                // was clicked.
                this.SelectedNode = e.Node;
            }
        }

        /// <summary>
        /// Inherited form Control
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Detaches from the replicas, so later file changes no longer reach this control.
            RemoveMachineEvents();
        }

        #endregion

        /// <summary>
        /// Executes the specified delegate action on the thread this control was created on.
        /// </summary>
        /// <param name="action"></param>
        public void MyBeginInvoke(System.Action action)
        {
            // On a disposed control the action is dropped without error.
            if (this.IsDisposed)
                return;

            this.BeginInvokeCheckDisposed(action);
        }

        /// <summary>
        /// Executes the given delegate synchronously on the thread that the control's underlying handle was created on.
        /// </summary>
        /// <param name="action"></param>
        public void MyInvokeIfNeeded(System.Action action)
        {
            // On a disposed control the action is not run, so locals it would assign (such as new
            // tree nodes) stay null.
            if (this.IsDisposed)
                return;

            this.InvokeIfNeeded(action);
        }
    }

    #region Utils
    /// <summary>
    /// Custom TreeNode.Tag object to add extra properties nodes need which are not already
    /// available.  The Replica instance of each branch is the main use case for this class
    /// </summary>
    class NodeTagInfo
    {
        /// <summary>
        /// Tag for folder and file nodes only; source nodes hold their IReplica directly.
        /// </summary>
        public NodeTagInfo(IFileServiceInfo info, IReplica replica)
        {
            m_fileServiceInfo = info;
            m_replica = replica;
        }

        /// <summary>
        /// The detected IFileServiceInfo object at the node
        /// </summary>
        public IFileServiceInfo FileServiceInfo
        {
            get { return m_fileServiceInfo; }
            protected set { m_fileServiceInfo = value; }
        }

        /// <summary>
        /// The IReplica object of the node.  In a directory structure, all FileServiceInfo objects
        /// are subordinate to an IReplica object.
        /// 
        /// Although instances of FileServiceInfo have the same field, sometimes the event listeners
        /// need/use the Replica object of a node, and as such need to grab it quickly (in constant
        /// time or at least sub-linear).
        /// </summary>
        public IReplica Replica 
        { 
            get { return m_replica; }
            protected set { m_replica = value; }
        }

        private IFileServiceInfo m_fileServiceInfo; //object that contains the file system information of the node
        private IReplica m_replica; //the replica instance of the tree hierarchy node
    }
    #endregion
}
