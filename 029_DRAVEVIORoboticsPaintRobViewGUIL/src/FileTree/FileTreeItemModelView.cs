/*
 * Wraps a file item as a tree node: the public constructor makes a root node, loading its children
 * if needed and expanding it, while AddChildren builds child nodes through the private
 * constructor, which neither loads nor expands them.
 */
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.Common;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree
{
    public class FileTreeItemModelView : TreeItemModelView
    {
        public FileTreeItemModelView(IFileItem fileItem, bool expand = false)
            : this(fileItem, null)
        {
            if (!fileItem.ChildrenLoaded)
            {
                GetChildren();
            }
            // A drive root stays collapsed unless expand is true; any other root is always
            // expanded.
            if (expand || fileItem.Element != ElementType.Drive)
            {
                this.IsExpanded = true;
            }
        }

        private FileTreeItemModelView(IFileItem fileItem, TreeItemModelView parent)
            : base(fileItem, parent)
        {
        }

        public override void AddChildren()
        {
            this._children = new System.Collections.ObjectModel.ObservableCollection<TreeItemModelView>();
            foreach (var child in this._file.Children)
            {
                // Children that failed to load get no node.
                if (child.LoadedSuccessfully)
                {
                    this._children.Add(new FileTreeItemModelView(child, this));
                }
            }
        }

    }
}
