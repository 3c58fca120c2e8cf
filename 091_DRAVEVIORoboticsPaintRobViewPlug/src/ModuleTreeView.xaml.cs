/*
 * Routes mouse and keyboard input on the module tree to the bound TreeViewItemViewModel objects,
 * which own selection, context menus, deletion and double-click actions. Mouse handlers find the
 * clicked item by walking up the visual tree from the event's original source with
 * VisualUpwardSearch, then call the view model for that item's DataContext. Key and double-click
 * handlers work on the tree's SelectedItem instead. Multi-select and delete only apply to move,
 * set-brush and dispense instruction view models; other node types get plain selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    /// <summary>
    /// Interaction logic for ModuleTreeView.xaml
    /// </summary>
    public partial class ModuleTreeView : UserControl
    {
        public ModuleTreeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marking the event handled stops it routing further once an item has scrolled itself into
        /// view.
        /// </summary>
        private void TreeViewSelectedItemChanged(object sender, RoutedEventArgs e)
        {
            TreeViewItem newItem = sender as TreeViewItem;

            if (newItem != null)
            {
                newItem.BringIntoView();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Delegates the menu to the view model of the item under the pointer.
        /// </summary>
        private void trvModuleTreeView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            TreeViewItem source = VisualUpwardSearch(e.OriginalSource as DependencyObject);
            if (source != null)
            {
                TreeViewItemViewModel tiwm = source.DataContext as TreeViewItemViewModel;
                if (tiwm != null)
                {
                    tiwm.ShowContextMenu(source);
                }
            }

            // Handled is set even when no item was hit, so the control's own context menu never
            // opens from this tree.
            e.Handled = true;
        }

        /// <summary>
        /// Selects the item under the pointer before any context menu opens, so the menu acts on
        /// that item.
        /// </summary>
        private void trvModuleTreeView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem source = VisualUpwardSearch(e.OriginalSource as DependencyObject);
            if (source != null)
            {
                TreeViewItemViewModel tiwm = source.DataContext as TreeViewItemViewModel;
                if (tiwm != null && !tiwm.IsSelected)
                {
                    tiwm.SelectItem();
                    // Only module and routine nodes also get the TreeViewItem's own IsSelected
                    // set; instruction nodes are selected only through their view model.
                    if (tiwm is ModuleViewModel || tiwm is RoutineViewModel)
                    {
                        source.IsSelected = true;
                    }
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Ctrl is checked before Shift, so holding both performs a Ctrl selection. Modifiers are
        /// ignored for node types other than the three instruction types, which fall through to a
        /// plain SelectItem.
        /// </summary>
        private void trvModuleTreeView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem source = VisualUpwardSearch(e.OriginalSource as DependencyObject);
            if (source != null)
            {
                TreeViewItemViewModel tiwm = source.DataContext as TreeViewItemViewModel;
                if (tiwm != null)
                {
                    if ((tiwm is MoveInstructionViewModel || tiwm is SetBrushInstructionViewModel || tiwm is DispenseInstructionViewModel) &&
                        (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
                    {
                        tiwm.CtrlSelectItem();
                    }
                    else if ((tiwm is MoveInstructionViewModel || tiwm is SetBrushInstructionViewModel || tiwm is DispenseInstructionViewModel) &&
                        (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
                    {
                        tiwm.ShiftSelectItem();
                    }
                    else
                    {
                        tiwm.SelectItem();
                    }
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// By key-up time the tree has already moved its own selection, so these branches act on
        /// the newly selected item.
        /// </summary>
        private void trvModuleTreeView_KeyUp(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Down) || (e.Key == Key.Up))
            {
                TreeView tree = sender as TreeView;
                if (tree.SelectedItem != null)
                {
                    TreeViewItemViewModel tiwm = tree.SelectedItem as TreeViewItemViewModel;
                    // With Shift held, Up or Down extends the selection along the path through the
                    // controller's SelectionComponent instead of selecting one item.
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        if (e.Key == Key.Down)
                        {
                            tiwm.Controller.SelectionComponent.SelectMultipleNextInPath();
                        }
                        else
                        {
                            tiwm.Controller.SelectionComponent.SelectMultiplePreviousInPath();
                        }
                    }
                    else
                    {
                        if (tiwm != null)
                        {
                            // Syncs the view model selection with the tree's keyboard move, for
                            // instruction nodes only.
                            if (tiwm is MoveInstructionViewModel || tiwm is SetBrushInstructionViewModel || tiwm is DispenseInstructionViewModel)
                            {
                                tiwm.SelectItem();
                            }
                        }
                    }
                }
            }
            // Delete removes only instruction nodes; modules and routines are left untouched.
            if (e.Key == Key.Delete)
            {
                TreeView tree = sender as TreeView;
                if (tree.SelectedItem != null)
                {
                    TreeViewItemViewModel tiwm = tree.SelectedItem as TreeViewItemViewModel;
                    if (tiwm != null)
                    {
                        if (tiwm is MoveInstructionViewModel || tiwm is SetBrushInstructionViewModel || tiwm is DispenseInstructionViewModel)
                        {
                            tiwm.DeleteItem();
                        }
                    } 
				}
            }

            // Every key-up is marked handled, including keys these branches ignore.
            e.Handled = true;
        }

        /// <summary>
        /// The sender check means only the selected item's handler acts, and the action runs on the
        /// tree's SelectedItem. Dispense instructions have no double-click action here, and the
        /// event stays unhandled for them.
        /// </summary>
        private void OnItemMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is TreeViewItem && !((TreeViewItem)sender).IsSelected)
            {
                // Do nothing
                return;
            }

            TreeViewItemViewModel tiwm = trvModuleTreeView.SelectedItem as TreeViewItemViewModel;
            if (tiwm != null)
            {
                if (tiwm is MoveInstructionViewModel || tiwm is SetBrushInstructionViewModel)
                {
                    tiwm.DoubleClickAction();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Returns the nearest TreeViewItem at or above source, or null if the walk reaches the top
        /// of the visual tree first.
        /// </summary>
        private static TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            while (source != null && !(source is TreeViewItem))
                source = VisualTreeHelper.GetParent(source);
            return source as TreeViewItem;
        }
    }
}
