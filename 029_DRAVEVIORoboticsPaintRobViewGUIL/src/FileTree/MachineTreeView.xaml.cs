/*
 * Hosts a WPF tree view whose data context is a MachineTreeModelView, and exposes that model
 * view's refresh and set-root commands. The constructor builds the model view with no machine and
 * subscribes to its RootChanged and EnabledChanged events. Both are re-raised with this control as
 * sender. Mouse, drag and expand events from tree items are also re-raised as public events. Most
 * of them pass the item's model view as sender; MouseMove passes the TreeViewItem itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.Common;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.MachineTree;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree
{
    public partial class MachineTreeView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Created by SetRoot; the event subscriptions in the constructor attach to the instance
        /// that exists at that point.
        /// </summary>
        private MachineTreeModelView _machineTreeModelView;

        public event EventHandler<RootChangeEventArgs> RootChanged;
        public event EventHandler<EnabledChangeEventArgs> EnabledChanged;

        public event EventHandler<MouseButtonEventArgs> TreeItem_LeftMouseButtonDown;
        public event EventHandler<MouseEventArgs> TreeItem_MouseMove;
        public event EventHandler<DragEventArgs> TreeItem_DragOver;
        public event EventHandler<DragEventArgs> TreeItem_Drop;
        public event EventHandler<RoutedEventArgs> TreeItem_Expanded;
    
        
        public MachineTreeView()
        {
            InitializeComponent();

            // Must run before the subscriptions below, since it creates the model view they attach
            // to.
            SetRoot(null);
            _machineTreeModelView.RootChanged += _machineTreeModelView_RootChanged;
            _machineTreeModelView.EnabledChanged += _machineTreeModelView_EnabledChanged;
        }

        public ICommand RefreshCommand
        {
            get
            {
                // Returns null rather than throwing while no model view exists, which a command
                // binding treats as no command.
                if (_machineTreeModelView == null)
                { return null; }

                return _machineTreeModelView.RefreshCommand;
            }
        }

        public ICommand SetRootCommand
        {
            get
            {
                if (_machineTreeModelView == null)
                { return null; }

                return _machineTreeModelView.SetRootCommand;
            }
        }

        private void SetRoot(IMachine machine)
        {
            _machineTreeModelView = new MachineTreeModelView(machine);
            SetDataContext(machineTree, _machineTreeModelView);
        }

        private void _machineTreeModelView_RootChanged(object sender, RootChangeEventArgs e)
        {
            if (RootChanged != null)
            {
                // Builds new args carrying the same root, so listeners see this control as sender
                // instead of the model view.
                RootChanged(this, new RootChangeEventArgs(e.Root));
            }
        }

        private void _machineTreeModelView_EnabledChanged(object sender, EnabledChangeEventArgs e)
        {
            if (EnabledChanged != null)
            {
                // Forwards the original args object unchanged.
                EnabledChanged(this, e);
            }
        }

        
        /// <summary>
        /// BeginInvoke takes a Delegate, so this method is wrapped in a delegate type matching its
        /// signature.
        /// </summary>
        private delegate void SetDataContextDelegate(System.Windows.Controls.TreeView treeView, MachineTreeModelView modelView);
        private void SetDataContext(System.Windows.Controls.TreeView treeView, MachineTreeModelView dataContext)
        {
            // CheckAccess is false when called off the tree view's UI thread. In that case the
            // call is queued on its dispatcher and returns at once, and DataContext is assigned
            // later on the UI thread.
            if (!treeView.Dispatcher.CheckAccess())
            {
                treeView.Dispatcher.BeginInvoke(new SetDataContextDelegate(this.SetDataContext), treeView, dataContext);
                return;
            }

            treeView.DataContext = dataContext;
        }

        private void TreeViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var treeItem = GetItemFromSender(sender);
            if (treeItem != null && TreeItem_LeftMouseButtonDown != null)
            {
                TreeItem_LeftMouseButtonDown(treeItem, e);
            }
        }

        private void TreeViewItem_MouseMove(object sender, MouseEventArgs e)
        {
            // Unlike the other item handlers, this passes the TreeViewItem rather than its model
            // view, so subscribers get a different sender type.
            var treeItem = sender as TreeViewItem;
            if (treeItem != null && TreeItem_MouseMove != null)
            {
                TreeItem_MouseMove(treeItem, e);
            }

        }

        private void TreeViewItem_DragOver(object sender, DragEventArgs e)
        {
            var treeItem = GetItemFromSender(sender);
            if (treeItem != null && TreeItem_DragOver != null)
            {
                TreeItem_DragOver(treeItem, e);
            }
        }

        private void TreeViewItem_Drop(object sender, DragEventArgs e)
        {
            var treeItem = GetItemFromSender(sender);
            if (treeItem != null && TreeItem_Drop != null)
            {
                TreeItem_Drop(treeItem, e);
            }
        }

        private void TreeViewItem_Expanded(object sender, RoutedEventArgs e)
        {
            var treeItem = GetItemFromSender(sender);
            if (treeItem != null && TreeItem_Expanded != null)
            {
                TreeItem_Expanded(treeItem, e);
            }
        }
        
        /// <summary>
        /// Returns the item's Header as a MachineTreeItemModelView. It returns null when the sender
        /// is not a TreeViewItem or the header is some other type, and the callers then raise
        /// nothing.
        /// </summary>
        private MachineTreeItemModelView GetItemFromSender(object sender)
        {
            TreeViewItem item = sender as TreeViewItem;
            if (item != null)
            {
                var view = item.Header as MachineTreeItemModelView;
                if (view != null)
                {
                    return view;
                }
            }

            return null;
        }
    }
}
