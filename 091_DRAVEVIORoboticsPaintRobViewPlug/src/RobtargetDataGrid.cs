/*
 * Links the robtarget grid to the RobtargetTableViewModel found in the grid's DataContext.
 * Initialize must run after that DataContext is set. It caches the view model and subscribes to
 * its controller's ModelUpdated event, which this control uses to scroll the first selected
 * robtarget into view. Row-header clicks become select or ctrl-select calls on the view model.
 * Cell edits and pastes go to its ChangeItems methods. UpdateUAS switches every column between
 * editable and read-only from a static permission flag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    /// <summary>
    /// Interaction logic for RobtargetDataGrid.xaml
    /// </summary>
    public partial class RobtargetDataGrid : UserControl
    {
        public RobtargetDataGrid()
        {
            this.InitializeComponent();
        }

        RobtargetTableViewModel _robtargetTableViewModel;
        public void Initialize() {
            // The as-cast gives null when the DataContext is not a RobtargetTableViewModel, and
            // the next line then throws, so the XAML must set it first.
            _robtargetTableViewModel = this.dgRobtargetTable.DataContext as RobtargetTableViewModel;
            _robtargetTableViewModel.Controller.ModelUpdated += _controller_ModelUpdated;
        }

        public void UpdateUAS() {
            // One style instance is shared by all columns. This control reads the flag only here,
            // so call this again whenever the flag changes. With the flag false, every column
            // becomes read-only and its text turns DarkSlateGray.
            Style readOnlyStyle = new Style(typeof(DataGridCell));
            readOnlyStyle.Setters.Add(new Setter(Control.ForegroundProperty, ShopFloorEditorForm.UAS_EditMotionPath ? Brushes.Black : Brushes.DarkSlateGray));

            foreach (var item in this.dgRobtargetTable.Columns) {
                item.IsReadOnly = !ShopFloorEditorForm.UAS_EditMotionPath;
                item.CellStyle = readOnlyStyle;
            }
        }

        void _controller_ModelUpdated(object sender, DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.DrawableControllerEventArgs e) {
            // bring item into view
            if (e.Reason == DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.DrawableControllerReason.SelectionChanged && this.dgRobtargetTable != null) {
                // Only the first entry of the selection is scrolled to. With nothing selected the
                // handler does nothing.
                DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.RobTarget lastSelected = _robtargetTableViewModel.Controller.SelectedStatus.SelectedRobTargets.FirstOrDefault();

                if (lastSelected != null) {
                    var index = _robtargetTableViewModel.Controller.RapidProgram.AllRobTargets.IndexOf(lastSelected);

                    if (index >= 0 && index < this.dgRobtargetTable.Items.Count) {
                        var item = this.dgRobtargetTable.Items[index];

                        // ContainerFromIndex returns null for a row that has no generated
                        // container, such as one virtualized out of view. ScrollIntoView makes the
                        // grid generate it.
                        DataGridRow row = this.dgRobtargetTable.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
                        if (row == null) { 
                            this.dgRobtargetTable.ScrollIntoView(item);
                            row = this.dgRobtargetTable.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
                        }
                    }
                }
            }
        }

        // event handler to focus item 
        void RobtargetDataGridRowSeletedItemChanged(object sender, RoutedEventArgs e) {
            DataGridRow row = sender as DataGridRow;
            if (row != null) {
                row.BringIntoView();
                e.Handled = true;
            }
        }

        void DataGridRowHeaderPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // if shift down, swallow
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) {
                // Handling the preview event stops the DataGrid's own header click handling, so
                // shift does not extend the grid's selection. The mouse-up handler below then sees
                // no ctrl and does a plain select.
                e.Handled = true;
            }
        }
        void DataGridRowHeaderPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            // Selection goes through the controller rather than the grid. The view model then
            // refreshes each row's IsSelected when the controller reports SelectionChanged.
            var tableItem = ((FrameworkElement)sender).DataContext as RobtargetTableItem;

            if (_robtargetTableViewModel != null && tableItem != null) {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) {
                    _robtargetTableViewModel.CtrlSelectItem(tableItem);
                }
                else {
                    _robtargetTableViewModel.SelectItem(tableItem);
                }
            }
        }

        void dgRobtargetTable_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e) {
            if (e.EditAction == DataGridEditAction.Cancel) { return; }
            var editingTextBox = e.EditingElement as TextBox;

            var selectedCells = this.dgRobtargetTable.SelectedCells;
            var lastSelection = selectedCells.LastOrDefault();

            // The typed text is applied to every selected cell, not only the edited one. On
            // failure, focus returns to the editing box, and cancelling the event keeps the cell
            // in edit mode so the value can be corrected.
            if (_robtargetTableViewModel.ChangeItemsTextBox(selectedCells, editingTextBox)) {
                this.dgRobtargetTable.CurrentCell = lastSelection;
            }
            else {
                editingTextBox.Focus();
                Keyboard.Focus(editingTextBox);
                e.Cancel = true;
            }
        }

        void RobtargetDataGridPastingCellClipboardContent(object sender, DataGridCellClipboardEventArgs e) {
            var selectedCells = this.dgRobtargetTable.SelectedCells;

            // Expects the event content to be a list of string arrays, one per clipboard row. The
            // view model places the block starting at the first selected cell.
            _robtargetTableViewModel.ChangeItemsPaste(selectedCells, (List<string[]>)e.Content);
        }
    }
}
