/*
 * Code-behind for a signal tree. Double-clicking a selected signal item passes its
 * "group.signal@server" name to the view model's AddSignal, and a right mouse press first selects
 * the tree item under the pointer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup.Model;

namespace DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup.GUI
{
    /// <summary>
    /// Interaction logic for SignalTreeView.xaml
    /// </summary>
    public partial class SignalTreeView : UserControl
    {
        public SignalTreeView()
        {
            InitializeComponent();
        }

        public SignalTreeViewViewModel SignalTreeViewViewModel
        {
            get
            {
                return this.DataContext as SignalTreeViewViewModel;
            }
        }

        private void OnItemMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Returns when the sender is an item that isn't selected, so only the selected item
            // acts on the double click.
            if (sender is TreeViewItem && !((TreeViewItem) sender).IsSelected)
                return;
            
                var selected = trvSignalView.SelectedItem as ServerSignalViewModel;
            
            if (selected != null && SignalTreeViewViewModel != null)
            {
                SignalTreeViewViewModel.AddSignal(selected.GetFullName());
                e.Handled = true;
            }

        }

        private void trvSignalView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem treeViewItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);

            if (treeViewItem != null)
            {
                var tviewmodel = treeViewItem.DataContext as TreeViewItemViewModel;
                if (tviewmodel != null)
                {
                    if(!tviewmodel.IsSelected)
                        treeViewItem.IsSelected = true;
                }
            }
            // Marks the press handled even when no tree item was found under the pointer.
            e.Handled = true;
        }

        static TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            // Walks visual parents from the clicked element until a TreeViewItem or the top is
            // reached; null means the click was outside any item.
            while (source != null && !(source is TreeViewItem))
                source = VisualTreeHelper.GetParent(source);

            return source as TreeViewItem;
        }
    }
}
