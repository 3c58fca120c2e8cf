namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree
{
    using System.Collections.ObjectModel;
    using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.Common;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

    /// <summary>
    /// A Tree Item Model View for a Machine File Item
    /// </summary>
    public class MachineTreeItemModelView : TreeItemModelView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MachineTreeItemModelView" /> class
        /// </summary>
        /// <param name="fileItem">A machine file item to construct this tree item from</param>
        public MachineTreeItemModelView(IFileItem fileItem) : this(fileItem, null)
        {
           // Root entry point: the private constructor runs first with no parent. MachineFileItem
           // always reports its children loaded, so GetChildren is not called for it. The root is
           // expanded whatever its element type.
           if (!fileItem.ChildrenLoaded)
           {
               this.GetChildren();
           }

           this.IsExpanded = true;
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="MachineTreeItemModelView" /> class from being created
        /// </summary>
        /// <param name="fileItem">A machine file item to construct this tree item from</param>
        /// <param name="parent">The parent of this machine</param>
        private MachineTreeItemModelView(IFileItem fileItem, TreeItemModelView parent) : base(fileItem, parent)
        {
            // expand all non directory items or no file item to view
           if (fileItem != null && fileItem.Element != ElementType.Directory && fileItem.Element != ElementType.File)
           {
               // Machine, controller, IPS and server nodes open expanded, while directories and
               // files stay collapsed.
               this.IsExpanded = true;
           }
        }

        /// <summary>
        /// Adds additional children to this TreeItemModelViews Children
        /// </summary>
        public override void AddChildren()
        {
            // A fresh collection replaces the old one. Each child wraps the matching file item
            // with this node as parent.
            this._children = new ObservableCollection<TreeItemModelView>();

            foreach (IFileItem tree in this._file.Children)
            {
                this._children.Add(new MachineTreeItemModelView(tree, this));
            }
        }
    }
}
