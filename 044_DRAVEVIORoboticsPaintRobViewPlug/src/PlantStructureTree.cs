/*
 * Shows the temporary-storage entries as a three-level tree: machines at the root, replicas under
 * each machine, and one path node per stored entry under its replica. Refresh rebuilds the whole
 * tree from RobViewTempStorage.Current. The find-or-create helpers match existing nodes by their
 * Text (machine name, replica id, path), so later calls reuse nodes instead of adding copies. Each
 * node's Tag holds its machine, replica or storage info, which GetMachine and GetReplica read
 * back. Path icons switch to the upload image to mark entries ready to sync.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.TreeView;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool
{
    using DRAVEVIO.Robotics.Paint.RobView.GUILibrary;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
    using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;
    using DRAVEVIO.Robotics.Paint.RobView.Replica;
    using DRAVEVIO.Robotics.Paint.RobView.Replica.TempStorage;
    using System.Drawing;

    public partial class PlantStructureTree : ImageTreeView
    {
        /// <summary>
        /// constructor
        /// </summary>
        public PlantStructureTree()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Refres the tree and add content
        /// </summary>
        public void Refresh()
        {
            // The clear is handed to BeginInvokeCheckDisposed before the rebuild delegate, so the
            // rebuild starts from an empty tree and the helpers cannot match stale nodes.
            this.BeginInvokeCheckDisposed(() =>
            {
                // clear nodes
                this.Nodes.Clear();
            });

            // The list is read outside the delegates, so the rebuild works on this one snapshot.
            List<RobViewTempStorageInfo> infos = RobViewTempStorage.Current.GetAll();

            this.BeginInvokeCheckDisposed(() =>
            {
                // A repeated machine name or replica id reuses the existing node; a repeated path
                // gets a second path node, because AddNode does not search for the path first.
                foreach (RobViewTempStorageInfo info in infos)
                {
                    // add nodes
                    this.AddNode(info);
                }

                this.ExpandAll();
            });

        }

        /// <summary>
        /// GetNode finds each entry's path node, creating it and any missing machine or replica
        /// node if needed, and the node then gets the ready-to-sync icon.
        /// </summary>
        internal void Notify(List<RobViewTempStorageInfo> list)
        {
            ImageTreeNode node;
            foreach (RobViewTempStorageInfo info in list)
            {
                node = this.GetNode(info);
                SetNodeReadyToSynce(node);
            }
        }

        /// <summary>
        /// Gets the replica of the info
        /// </summary>
        internal IReplica GetReplica(RobViewTempStorageInfo info)
        {
            // Goes through the find-or-create helpers, so asking about an entry not yet shown adds
            // its machine and replica nodes; the result is null if the Tag is not an IReplica.
            return this.GetReplicaNode(info).Tag as IReplica;
        }

        /// <summary>
        /// Gets the machine of the selected node
        /// </summary>
        internal IMachine GetMachine()
        {
            // The selection may be at any level: a path node's info is resolved by machine name
            // through the plant structure, a replica node gives its replica's Machine, and a
            // machine node's Tag is the machine itself.
            ImageTreeNode node = this.SelectedNode as ImageTreeNode;

            if (node != null)
            {
                RobViewTempStorageInfo info = node.Tag as RobViewTempStorageInfo;
                if (info == null)
                {
                    IReplica replica = node.Tag as IReplica;

                    if (replica != null)
                    {
                        return replica.Machine;
                    }
                    return node.Tag as IMachine;
                }

                return this.GetMachine(info.MachineName);
            }

            return null;
        }

        /// <summary>
        /// Gets whether the file service of the replica is off-line
        /// </summary>
        private bool IsOffline(RobViewTempStorageInfo info)
        {
            // A found replica is offline whenever its file service state is anything other than
            // Online; when no replica is found this returns false, so AddNode marks the entry
            // ready to sync.
            IReplica replica = this.GetReplica(info.MachineName, info.ReplicaId);
            if (replica != null)
            {
                if (replica.GetFileServiceState() == FileServiceState.Online)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds a node
        /// </summary>
        private void AddNode(RobViewTempStorageInfo info)
        {
            ImageTreeNode machineNode = this.GetMachineNode(info);
            ImageTreeNode replicaNode = this.GetReplicaNode(info, machineNode);

            // The path starts with the document icon, image 2 in the list, and keeps it only while
            // the replica is offline.
            ImageTreeNode pathNode = replicaNode.AddNode(info.Path, this.imageList1.Images[2]);
            pathNode.Tag = info;

            if (this.IsOffline(info) == false)
            {
                SetNodeReadyToSynce(pathNode);
            }
        }

        /// <summary>
        /// Only direct children of the machine node are searched, matched on ReplicaId. A new node
        /// shows the controller's image if the replica is the machine's controller replica, and the
        /// IPS image if it is the IPS replica. Any other replica, or a role whose image is null,
        /// falls back to image 1, "Replica.png".
        /// </summary>
        private ImageTreeNode GetReplicaNode(RobViewTempStorageInfo info, ImageTreeNode machineNode)
        {
            foreach (TreeNode node in machineNode.Nodes)
            {
                if (node.Text == info.ReplicaId)
                {
                    ImageTreeNode foundNode = node as ImageTreeNode;

                    return foundNode;
                }
            }

            IReplica replica = RobViewReplicaFactory.GetReplica(info.ReplicaId);

            Image image = null;
            if (replica.Machine.Controller.Replica.Name == replica.Name)
            {
                image = replica.Machine.Controller.Image;
            }
            else if (replica.Machine.IPS.Replica.Name == replica.Name)
            {
                image = replica.Machine.IPS.Image;
            }

            if (image == null)
            {
                image = this.imageList1.Images[1];
            }

            ImageTreeNode newNode = machineNode.AddNode(info.ReplicaId, image);
            newNode.Tag = replica;

            return newNode;                    
        }

        private ImageTreeNode GetReplicaNode(RobViewTempStorageInfo info)
        {
            ImageTreeNode machineNode = this.GetMachineNode(info);
            return this.GetReplicaNode(info, machineNode);            
        }

        /// <summary>
        /// Gets the machine node
        /// </summary>
        private ImageTreeNode GetMachineNode(RobViewTempStorageInfo info)
        {
            // Machine nodes live only at the root and are matched on MachineName; a new one takes
            // the machine's own image from the plant structure.
            foreach (TreeNode node in this.Nodes)
            {
                if (node.Text == info.MachineName)
                {
                    ImageTreeNode foundNode = node as ImageTreeNode;

                    return foundNode;
                }
            }

            IMachine machine = this.GetMachine(info.MachineName);

            ImageTreeNode newNode = new ImageTreeNode(info.MachineName, machine.Image);
            newNode.Tag = machine;
            this.Nodes.Add(newNode);

            return newNode;
        }

        /// <summary>
        /// Gets a node
        /// </summary>
        private ImageTreeNode GetNode(RobViewTempStorageInfo info)
        {

            ImageTreeNode machineNode = this.GetMachineNode(info);
            ImageTreeNode replicaNode = this.GetReplicaNode(info, machineNode);

            // Unlike AddNode, this searches for the path before adding, so Notify reuses the node
            // Refresh created.
            foreach (TreeNode node in replicaNode.Nodes)
            {
                if (node.Text == info.Path)
                {
                    ImageTreeNode foundNode = node as ImageTreeNode;

                    return foundNode;
                }
            }

            ImageTreeNode newNode = replicaNode.AddNode(info.Path, this.imageList1.Images[2]);
            newNode.Tag = info;

            return newNode;
        }

        /// <summary>
        /// Gets a replica
        /// </summary>
        private IReplica GetReplica(string machineName, string replicaId)
        {
            IMachine machine = this.GetMachine(machineName);

            IReplica replica = machine.GetReplica(replicaId);
            return replica;

        }

        /// <summary>
        /// Gets a machine
        /// </summary>
        private IMachine GetMachine(string machineName)
        {
            // Looks the machine up by name in the plant structure exposed by the global RobView
            // API.
            IMachine machine = PluginAPI.RobView.API.PlantStructure.GetElement<IMachine>(machineName);
            return machine;
        }

        /// <summary>
        /// Sets that the node is ready to sync
        /// </summary>
        private static void SetNodeReadyToSynce(TreeNode node)
        {
            // Nodes that are not ImageTreeNode stay unchanged. The change only goes one way:
            // nothing here sets the document icon back, but a Refresh rebuilds the nodes with it.
            ImageTreeNode imageNode = node as ImageTreeNode;

            if (imageNode != null)
            {
                imageNode.Image = Properties.Resources.document_up24;
            }
        }

    }
}
