namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree
{
    using System;
    using System.Collections.ObjectModel;
    using System.Threading;
    using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.Common;
    using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.MachineTree.Commands;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

    /// <summary>
    /// A Tree Model View for a Machine filesystem
    /// </summary>
    public class MachineTreeModelView : TreeModelView
    {
        /// <summary>
        /// A reference to the Machine associated with the model view
        /// </summary>
        private IMachine _machine = null;

        /// <summary>
        /// A backing field for the SetRootCommand
        /// </summary>
        private SetRootCommand _setRootCommand;

        /// <summary>
        /// Serializes the background tree builds
        /// </summary>
        private readonly object _buildLock = new object();

        /// <summary>
        /// Incremented for every queued build; only the latest build applies its result
        /// </summary>
        private int _buildVersion;

        /// <summary>
        /// Initializes a new instance of the <see cref="MachineTreeModelView" /> class
        /// </summary>
        /// <param name="machine">The machine to base this view on</param>
        public MachineTreeModelView(IMachine machine) : base(machine)
        {
        }

        /// <summary>
        /// Gets the SetRootCommand for this Model View
        /// </summary>
        public SetRootCommand SetRootCommand
        {
            get
            {
                if (this._setRootCommand == null)
                {
                    this._setRootCommand = new SetRootCommand(this);
                }

                return this._setRootCommand;
            }
        }

        /// <summary>
        /// Sets the root for the tree model view
        /// </summary>
        /// <param name="root">An object reference to base the root off of</param>
        public override void SetRoot(object root)
        {
            // The machine must be set before the build is queued, because the worker reads
            // _machine. The build runs on the thread pool, so base.SetRoot runs before the new
            // tree exists.
            this.SetMachine(root);
            this.BuildTreeContent();
            base.SetRoot(root);
        }

        /// <summary>
        /// Refreshes the tree model
        /// </summary>
        public override void Refresh()
        {
            // Rebuilds from the current machine, and the connection event subscription is left as
            // it is.
            this.BuildTreeContent();
        }

        /// <summary>
        /// Gets the RootElement of this model view
        /// </summary>
        private TreeItemModelView RootElement
        {
            get
            {
                // Null until a build has assigned a non-empty Root.
                if (this.Root.Count > 0)
                {
                    return this.Root[0];
                }

                return null;
            }
        }

        /// <summary>
        /// Build the tree content
        /// </summary>
        private void BuildTreeContent()
        {
            // The full file listing happens inside MachineFileItem construction, so it is done off
            // the calling thread. The view stays disabled until the rebuild completes.
            int version = Interlocked.Increment(ref this._buildVersion);
            ThreadPool.QueueUserWorkItem(
                state =>
                {
                    lock (this._buildLock)
                    {
                    if (version != Thread.VolatileRead(ref this._buildVersion))
                    {
                        return;
                    }

                    this.Enabled = false;
                    // Tree state is stored before Root is replaced and reloaded afterwards, so
                    // expansion and selection can be reapplied to the new items.
                    this.StoreTreeState();

                    var root = new ObservableCollection<TreeItemModelView>();
                    root.Add(new MachineTreeItemModelView(MachineFileItem.CreateMachineFileItem(this._machine)));

                    // A newer build has been queued; it will replace the tree and enable the view.
                    if (version != Thread.VolatileRead(ref this._buildVersion))
                    {
                        return;
                    }

                    this.Root = root;
                    this.LoadTreeState();
                    // New items carry no connection state, so the current controller and IPS
                    // status and the machine image are pushed once here.
                    this.UpdateMachineConnections();
                    this.Enabled = true;
                    }
                }
            );
        }

        /// <summary>
        /// Removes the event for the machine connection
        /// </summary>
        private void RemoveMachineEvents()
        {
            if (this._machine != null)
            {
                this._machine.ConnectionChanged -= this._machine_ConnectionChanged;
            }
        }

        /// <summary>
        /// Set the machine reference for this model
        /// </summary>
        /// <param name="root">The object that may hold a machine reference</param>
        private void SetMachine(object root)
        {
            // Unsubscribing before reassigning detaches the previous machine. It also stops a
            // repeated SetRoot with the same machine from subscribing the handler twice.
            this.RemoveMachineEvents();
            this._machine = root as IMachine;
            this.SetupMachineEvents();
        }

        /// <summary>
        /// Setup a event for the machine controller connection changed
        /// </summary>
        private void SetupMachineEvents()
        {
            if (this._machine != null)
            {
                // connection changed event
                this._machine.ConnectionChanged += this._machine_ConnectionChanged;
            }
        }

        /// <summary>
        /// Upadates the machine connections
        /// </summary>
        private void UpdateMachineConnections()
        {
            // The content and connected arguments are placeholders; the handler reads the current
            // state from the machine itself.
            this._machine_ConnectionChanged(this._machine, null, false);
        }

        /// <summary>
        /// Handles the connection changed event for a machine
        /// </summary>
        /// <param name="sender">The actual sender of this event</param>
        /// <param name="content">The content object</param>
        /// <param name="connected">The machines connection state</param>
        private void _machine_ConnectionChanged(IMachine sender, object content, bool connected)
        {
            // Any exception is logged as a warning, so a failure here does not reach whoever
            // raised the event.
            try
            {
                if (sender != null)
                {
                    // update the machine image to the tree
                    this.UpdateMachineImage(sender.Image);
                    if (sender.Controller != null)
                    {
                        this.SetItemConnection(ElementType.Controller, sender.Controller.Connected);
                    }

                    // Update the IPS connection
                    if (sender.IPS != null)
                    {
                        this.SetItemConnection(ElementType.IPS, sender.IPS.Connected);
                    }
                }
            }
            catch (Exception ex)
            {
                Internal.LogWarningMessage("MachineTreeModelView", "machine_ConnectionChanged exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Set the items online status
        /// </summary>
        /// <param name="element">The element that is connecting</param>
        /// <param name="connected">Whether the element is now connected</param>
        private void SetItemConnection(ElementType element, bool connected)
        {
            if (this.RootElement != null)
            {
                // Only the root's direct children are searched, and only the first item of the
                // matching type is updated.
                foreach (TreeItemModelView child in this.RootElement.Children)
                {
                    if (child.Element == element)
                    {
                        child.Online = connected;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Update the machine image with a new connection icon overlay
        /// </summary>
        /// <param name="image">A Image reference to update with.</param>
        private void UpdateMachineImage(System.Drawing.Image image)
        {
            if (this.RootElement != null)
            {
                // The image is only updated when the root wraps a MachineFileItem. RefreshImage is
                // then needed so the view shows the new icon.
                MachineFileItem item = this.RootElement.File as MachineFileItem;
                if (item != null)
                {
                    item.UpdateImage(image);
                    this.RootElement.RefreshImage();
                }
            }
        }
    }
}
