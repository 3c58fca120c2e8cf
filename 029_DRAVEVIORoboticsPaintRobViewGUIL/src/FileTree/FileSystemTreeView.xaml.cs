using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.Common;
using System.Xml.Serialization;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree
{
    /// <summary>
    /// Interaction logic for FileSystemTreeView.xaml
    /// </summary>
    public partial class FileSystemTreeView : UserControl
    {
        /// <summary>
        /// This event is triggered when the root of the tree has changed
        /// </summary>
        public event EventHandler<RootChangeEventArgs> RootChanged = (sender, args) => { };

        /// <summary>
        /// This event is called when the enabled state of the model view changes
        /// </summary>
        public event EventHandler<EnabledChangeEventArgs> EnabledChanged = (sender, args) => { };

        /// <summary>
        /// This event is called when a new message needs to be output
        /// </summary>
        public event EventHandler<NewMessageEventArgs> OnNewMessage = (sender, args) => { };

        #region TREE_ITEM_EVENTS

        /// <summary>
        /// Every event starts with an empty handler, so it can be raised without a null check. The
        /// left button, drag-over, drop and expanded events send the item's TreeItemModelView as
        /// sender, while the right button and mouse move events send the TreeViewItem itself.
        /// </summary>
        public event EventHandler<MouseButtonEventArgs> TreeItem_LeftMouseButtonDown = (sender, args) => { };
        public event EventHandler<MouseButtonEventArgs> TreeItem_RightMouseButtonDown = (sender, args) => { };
        public event EventHandler<MouseEventArgs> TreeItem_MouseMove = (sender, args) => { };
        public event EventHandler<DragEventArgs> TreeItem_DragOver = (sender, args) => { };
        public event EventHandler<DragEventArgs> TreeItem_Drop = (sender, args) => { };
        public event EventHandler<RoutedEventArgs> TreeItem_Expanded = (sender, args) => { };

        #endregion

        private FileTreeModelView _fileTreeModelView;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileSystemTreeView"/> class.
        /// </summary>
        public FileSystemTreeView()
        {
            InitializeComponent();

            // SetRoot must run first because it creates the model view that the next three lines
            // subscribe to.
            SetRoot(null);

            this._fileTreeModelView.RootChanged += new EventHandler<RootChangeEventArgs>(_fileTreeModelView_RootChanged);
            this._fileTreeModelView.EnabledChanged += new EventHandler<EnabledChangeEventArgs>(_fileTreeModelView_EnabledChanged);
            this._fileTreeModelView.OnNewMessage += new EventHandler<NewMessageEventArgs>(_fileTreeModelView_OnNewMessage);
        }

        /// <summary>
        /// Gets the refresh command, which causes the tree to refresh the contents of the current root
        /// </summary>
        /// <value>
        /// The refresh command.
        /// </value>
        public ICommand RefreshCommand
        {
            // Returns null instead of throwing if no model view exists.
            get { return (this._fileTreeModelView == null) ? null : this._fileTreeModelView.RefreshCommand; }
        }

        /// <summary>
        /// Gets the set root command, which causes the tree to set the root to the selected tree item (if a directory
        /// item is selected)
        /// </summary>
        /// <value>
        /// The set root command.
        /// </value>
        public ICommand SetRootCommand
        {
            get { return (this._fileTreeModelView == null) ? null : this._fileTreeModelView.SetRootCommand; }
        }

        #region EVENT_HANDLERS

        /// <summary>
        /// Handles the RootChanged event of the model view
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RootChangeEventArgs"/> instance containing the event data.</param>
        private void _fileTreeModelView_RootChanged(object sender, RootChangeEventArgs e)
        {
            RootChanged(this, e);
        }

        /// <summary>
        /// Handles the EnabledChanged event of the model view.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EnabledChangeEventArgs"/> instance containing the event data.</param>
        private void _fileTreeModelView_EnabledChanged(object sender, EnabledChangeEventArgs e)
        {
            EnabledChanged(this, e);
        }

        /// <summary>
        /// Handles the OnNewMessage event of the model view.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NewMessageEventArgs"/> instance containing the event data.</param>
        private void _fileTreeModelView_OnNewMessage(object sender, NewMessageEventArgs e)
        {
            OnNewMessage(this, e);
        }

        #region TREE_ITEM_EVENT_HANDLERS

        /// <summary>
        /// BeginInvoke needs a concrete delegate type to re-enter SetDataContext on the dispatcher
        /// thread.
        /// </summary>
        private delegate void SetDataContextDelegate(System.Windows.Controls.TreeView treeView, FileTreeModelView modelView);

        private void SetRoot(string root)
        {
            this._fileTreeModelView = new FileTreeModelView(root);
            this.SetDataContext(fileSystemTree, this._fileTreeModelView);
        }

        private void SetDataContext(System.Windows.Controls.TreeView treeView, FileTreeModelView dataContext)
        {
            // Off the UI thread the assignment is queued with BeginInvoke, so DataContext may
            // still hold the old value when this method returns.
            if (!treeView.Dispatcher.CheckAccess())
            {
                treeView.Dispatcher.BeginInvoke(new SetDataContextDelegate(this.SetDataContext), treeView, dataContext);
            }
            else
            {
                treeView.DataContext = dataContext;
            }
        }

        /// <summary>
        /// This is called when a tree viewer item has a mouse button pressed down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var item = GetItemFromSender(sender);
            if (item != null)
            {
                TreeItem_LeftMouseButtonDown(item, e);
            }
        }

        private void TreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var treeviewItem = sender as TreeViewItem;
            if (treeviewItem != null)
            {
                TreeItem_RightMouseButtonDown(treeviewItem, e);
            }
        }

        private void TreeViewItem_MouseMove(object sender, MouseEventArgs e)
        {
            var treeviewItem = sender as TreeViewItem;
            if (treeviewItem != null)
            {
                TreeItem_MouseMove(treeviewItem, e);
            }
        }

        private void TreeViewItem_DragOver(object sender, DragEventArgs e)
        {
            var item = GetItemFromSender(sender);
            if (item != null)
            {
                TreeItem_DragOver(item, e);
            }
        }

        private void TreeViewItem_Drop(object sender, DragEventArgs e)
        {
            var item = GetItemFromSender(sender);
            if (item != null)
            {
                TreeItem_Drop(item, e);
            }
        }

        /// <summary>
        /// Expanded bubbles through nested TreeViewItems, so ancestor items raise this too, each
        /// with their own model view as sender.
        /// </summary>
        private void TreeViewItem_Expanded(object sender, RoutedEventArgs e)
        {
            var item = GetItemFromSender(sender);
            if (item != null)
            {
                TreeItem_Expanded(item, e);
            }
        }

        /// <summary>
        /// Returns null unless the item's Header is a TreeItemModelView, and callers then drop the
        /// event.
        /// </summary>
        private TreeItemModelView GetItemFromSender(object sender)
        {
            var treeviewItem = sender as TreeViewItem;
            if (treeviewItem != null)
            {
                var itemmodelView = treeviewItem.Header as TreeItemModelView;
                if (itemmodelView != null)
                {
                    return itemmodelView;
                }
            }

            return null;
        }

        #endregion

        #region TREE_EVENT_HANDLERS

        /// <summary>
        /// A drop on the tree is reported against the selected item and ignored when nothing is
        /// selected. A drop on an item also bubbles here unless a handler sets Handled, so
        /// TreeItem_Drop can fire twice.
        /// </summary>
        private void fileSystemTree_Drop(object sender, DragEventArgs e)
        {
            var treeview = sender as System.Windows.Controls.TreeView;
            if (treeview != null)
            {
                var selectedItem = treeview.SelectedItem as TreeItemModelView;
                if (selectedItem != null)
                {
                    TreeItem_Drop(selectedItem, e);
                }
            }
        }

        #endregion

        #endregion
    }
}
