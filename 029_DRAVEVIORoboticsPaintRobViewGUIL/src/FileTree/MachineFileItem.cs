namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.Common;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

    /// <summary>
    /// A Machine file item
    /// </summary>
    public class MachineFileItem : IFileItem
    {
        /// <summary>
        /// The image icon for this file item
        /// </summary>
        private Image _image = null;

        /// <summary>
        /// The name for this machine file item
        /// </summary>
        private string _name = null;

        /// <summary>
        /// The files children
        /// </summary>
        private List<IFileItem> _children = new List<IFileItem>();

        /// <summary>
        /// The path to the parent directory of this item
        /// </summary>
        private string _path = null;

        /// <summary>
        /// The size of the file
        /// </summary>
        private string _size;

        /// <summary>
        /// A reference to the replica for this file item
        /// </summary>
        private IReplica _replica = null;

        /// <summary>
        /// A reference to the FileInfo for this file item
        /// </summary>
        private IFileServiceInfo _fileInfo = null;

        /// <summary>
        /// The element type reference for this file item
        /// </summary>
        private ElementType _element = ElementType.File;

        /// <summary>
        /// The display path 
        /// </summary>
        private string _displayPath = "/";

        /// <summary>
        /// Prevents a default instance of the <see cref="MachineFileItem" /> class from being created
        /// </summary>
        /// <param name="name">The name of this file item</param>
        /// <param name="replica">A reference to the replica</param>
        /// <param name="fileInfo">A reference to the File Information</param>
        private MachineFileItem(string name, IReplica replica, IFileServiceInfo fileInfo = null)
        {
            // if the fileinfo is null this is a machine or subsystem file item
            this._name = name;
            // The display path starts as the replica name. Controller and IPS replicas replace it
            // with the owning device's name, and a connection replica keeps the replica name.
            this._replica = replica;
            this._fileInfo = fileInfo;

            if (this._replica != null)
            {
                this._displayPath = this._replica.Name;
                switch (this._replica.ReplicaElement)
                {
                    case ReplicatorElement.Connection:
                        break;
                    case ReplicatorElement.Controller:
                        if (this._replica.Machine != null && this._replica.Machine.Controller != null)
                        {
                            this._displayPath = this._replica.Machine.Controller.Name;
                        }

                        break;
                    case ReplicatorElement.IPS:
                        if (this._replica.Machine != null && this._replica.Machine.IPS != null)
                        {
                            this._displayPath = this._replica.Machine.IPS.Name;
                        }

                        break;
                }
            }
            else
            {
                this._displayPath = this._name;
            }

            // A replica with a machine gives a null path, which Path shows as "/" and DisplayPath
            // shows as _displayPath. An item with no replica, such as the machine root, uses its
            // name as its path.
            if (this._fileInfo != null)
            {
                this._size = this._fileInfo.Size.ToString();
                this._path = this._fileInfo.Path;
            }
            else if (this._replica != null && this._replica.Machine != null)
            {
                // root directory
                this._path = null;
            }
            else
            {
                this._path = this._name;
            }

            // Directories and device items with a replica list their contents here. Each child
            // directory does the same in its own constructor, so the whole tree under a replica is
            // read while it is built. That eager load is why ChildrenLoaded is always true.
            if (this._fileInfo == null || this._fileInfo.IsDirectory)
            {
                if (this._replica != null)
                {
                    this.GetChildren();
                }
            }
        }

        /// <summary>
        /// Gets the collection of children for this file item
        /// </summary>
        public List<IFileItem> Children
        {
            get { return this._children; }
        }

        /// <summary>
        /// Gets the element type
        /// </summary>
        public ElementType Element
        {
            get { return this._element; }
        }

        /// <summary>
        /// Gets the name for this machine file item
        /// </summary>
        public string Name
        {
            get { return this._name; }
        }

        /// <summary>
        /// Gets the size of the file
        /// </summary>
        public string Size
        {
            get { return this._size; }
        }

        /// <summary>
        /// Gets the path of the parent file item for the file browser
        /// </summary>
        public string Path
        {
            get
            {
                if (this._path == null)
                {
                    // no parent directory for the Machine File Item
                    return "/";
                }

                return this._path;
            }
        }

        /// <summary>
        /// Gets the path to display in the file browser
        /// </summary>
        public string DisplayPath
        {
            get
            {
                // display the name of the path supplied for the root item if applicable
                if (this._path == null)
                {
                    return this._displayPath;
                }

                return this._path;
            }
        }

        /// <summary>
        /// Gets the icon for the item
        /// </summary>
        public Image Image
        {
            get { return this._image; }
        }

        /// <summary>
        /// Gets the replica used by this file item
        /// </summary>
        public IReplica Replica
        {
            get { return this._replica; }
        }

        /// <summary>
        /// Gets the file information
        /// </summary>
        public IFileServiceInfo FileInfo
        {
            get { return this._fileInfo; }
        }

        /// <summary>
        /// Gets a value indicating whether the children for this file item have been loaded
        /// </summary>
        public bool ChildrenLoaded
        {
            // Always true because the constructor loads children eagerly. This means the tree view
            // never needs to ask for a deferred load.
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the children loaded successfully
        /// </summary>
        public bool LoadedSuccessfully
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the associated Machine reference with this Machine File Item
        /// </summary>
        internal IMachine Machine { get; private set; }

        /// <summary>
        /// Determines if this File Item contains the child specified
        /// </summary>
        /// <param name="path">The path to check for a child</param>
        /// <returns>Yes if the file item contains the child otherwise no</returns>
        public bool HasChild(string path)
        {
            // Path.Combine joins with the platform separator, so it is replaced with '/' for the
            // replica. For example, "/prog" and "a.txt" become "/prog\a.txt", which is sent as
            // "/prog/a.txt". If the argument is rooted, Combine returns it alone.
            return this.Replica.FileExists(System.IO.Path.Combine(this.Path, path).Replace(System.IO.Path.DirectorySeparatorChar, '/'));
        }

        /// <summary>
        /// Gets the children for a given directory
        /// </summary>
        public void GetChildren()
        {
            // Clearing first lets a repeated call replace the children instead of appending
            // duplicates.
            this._children.Clear();

            // An item with no file info lists from the top of its replica.
            string path = "/";

            if (this._fileInfo != null)
            {
                path = this._fileInfo.Path;
            }

            if (this._replica != null)
            {
                // The list starts empty, so a ReplicaException leaves this item with no children
                // and a warning instead of failing the build. Other exception types are not caught
                // here.
                IList<IFileServiceInfo> list = new List<IFileServiceInfo>();
                try
                {
                    list = this._replica.Dir(path, "*.*");
                }
                catch (ReplicaException re)
                {
                    Internal.LogExceptionAsDebug(re);
                    Operator.LogWarningMessage(true, "Machine", "Problem communicating with Machine, the file tree may not be correct");
                }

                List<IFileServiceInfo> files = new List<IFileServiceInfo>();
                // Both passes walk this name-ordered list. That puts all directories first and
                // then all files, each group in name order.
                list = list.OrderBy(x => x.Name).ToList();
                foreach (IFileServiceInfo info in list)
                {
                    ElementType element = ElementType.Directory;
                    if (info.IsDirectory)
                    {
                        // The element type is set by the initializer after the constructor has
                        // already run and listed this directory's contents. The constructor's own
                        // check therefore tests the file info, not _element.
                        this.Children.Add(new MachineFileItem(info.Name, this._replica, info) { _element = element });
                    }
                    else
                    {
                        files.Add(info);
                    }
                }

                foreach (IFileServiceInfo info in files)
                {
                    ElementType element = ElementType.File;
                    this.Children.Add(new MachineFileItem(info.Name, this._replica, info) { _element = element });
                }
            }
        }

        /// <summary>
        /// Sets the image for this File Item
        /// </summary>
        /// <param name="image">An image reference</param>
        internal void UpdateImage(Image image)
        {
            this._image = image;
        }

        /// <summary>
        /// Creates a collection of MachineFileItems for a given machine
        /// </summary>
        /// <param name="machine">Machine reference to use to create the file tree</param>
        /// <returns>A MachineFileItem containing children</returns>
        public static MachineFileItem CreateMachineFileItem(IMachine machine)
        {
            if (machine != null)
            {
                // The machine root has no replica, so the constructor lists nothing. Its children
                // come only from AddChildren, and DisplayPath shows the machine name.
                MachineFileItem device = new MachineFileItem(machine.Name, null) { _image = machine.Image, _element = ElementType.Machine, Machine = machine };

                AddChildren(machine, device);

                return device;
            }

            // A null machine gives a placeholder root with no children.
            return new MachineFileItem("No Machine", null) { _element = ElementType.Machine };
        }

        /// <summary>
        /// Creates the first child's  for the machine root file item
        /// </summary>
        /// <param name="machine">The machine reference</param>
        /// <param name="fileItem">The current machine file item</param>
        private static void AddChildren(IMachine machine, MachineFileItem fileItem)
        {
            // add the controller as a child of the machine
            if (machine.Controller != null)
            {
                // The order is controller, then IPS, then file servers. SetItemConnection finds
                // the controller and IPS among the root's direct children by element type.
                AddControllerChild(fileItem, machine.Controller);
            }

            // Add the IPS as a child of the machine
            if (machine.IPS != null)
            {
                AddIpsChild(fileItem, machine.IPS);
            }

            // Add all the servers
            if (machine.Servers != null)
            {
                AddServerChildren(fileItem, machine.Servers);
            }
        }

        /// <summary>
        /// Adds the controller child to the machine file item
        /// </summary>
        /// <param name="fileItem">The machine file item parent</param>
        /// <param name="controller">A reference to the controller as a child item</param>
        private static void AddControllerChild(MachineFileItem fileItem, IController controller)
        {
            // Image, element and machine are set after the constructor has already read the
            // controller replica's file listing.
            fileItem.Children.Add(new MachineFileItem(controller.Name, controller.Replica) { _image = controller.Image, _element = ElementType.Controller, Machine = controller.ParentMachine });
        }

        /// <summary>
        /// Adds the ips as a child to the machine
        /// </summary>
        /// <param name="fileItem">A reference to the current machine file item</param>
        /// <param name="ips">A reference to the IPS as a child item</param>
        private static void AddIpsChild(MachineFileItem fileItem, IIPS ips)
        {
            fileItem.Children.Add(new MachineFileItem(ips.Name, ips.Replica) { _image = ips.Image, _element = ElementType.IPS, Machine = ips.ParentMachine });
        }

        /// <summary>
        /// Adds the servers as a child of the machine
        /// </summary>
        /// <param name="fileItem">A reference to the current machine file item</param>
        /// <param name="servers">A reference to the servers as child items</param>
        private static void AddServerChildren(MachineFileItem fileItem, IList<IServer> servers)
        {
            foreach (IServer server in servers)
            {
                // Servers that are not file servers are skipped and get no node.
                IFileServer file = server as IFileServer;
                if (file != null)
                {
                    fileItem.Children.Add(new MachineFileItem(file.Name, file.Replica) { _image = file.Image, _element = ElementType.Server, Machine = server.ParentMachine });
                }
            }
        }
    }
}
