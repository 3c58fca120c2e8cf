/*
 * Adds multi-cell paste to a WPF DataGrid. A class-level command binding routes Paste to virtual
 * instance methods. These parse the clipboard text into rows of cells and hand them to the column
 * at the current cell. Paste is offered only while a current cell exists. Any exception raised
 * during the hand-off is caught and shown as one translated message.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    /// <summary>
    /// Custom datagrid for copy paste multiple selected cells
    /// </summary>
    public class CustomDataGrid : DataGrid
    {
        /// <summary>
        /// Registering on the class rather than per instance means every CustomDataGrid receives
        /// Paste. The static handlers forward to the virtual instance methods, so subclasses can
        /// override them.
        /// </summary>
        static CustomDataGrid()
        {
            // Bind Ctrl+C/Ctrl+V
            CommandManager.RegisterClassCommandBinding(
                typeof(CustomDataGrid),
                new CommandBinding(
                    ApplicationCommands.Paste,
                    OnExecutedPaste,
                    OnCanExecutePaste));
        }

        private static void OnCanExecutePaste(object target, CanExecuteRoutedEventArgs args)
        {
            ((CustomDataGrid)target).OnCanExecutePaste(args);
        }

        /// <summary>
        /// Can always paste.
        /// </summary>
        /// <param name="args"></param>
        protected virtual void OnCanExecutePaste(CanExecuteRoutedEventArgs args)
        {
            // Paste is offered only when a cell is current, because OnExecutedPaste reads the
            // current item and current column. Handled stops the check from routing further.
            args.CanExecute = CurrentCell != null;
            args.Handled = true;
        }

        private static void OnExecutedPaste(object target, ExecutedRoutedEventArgs args)
        {
            ((CustomDataGrid)target).OnExecutedPaste(args);
        }

        /// <summary>
        /// Try to copy the cells into the recepient, if they exist.
        /// </summary>
        /// <param name="args"></param>
        protected virtual void OnExecutedPaste(ExecutedRoutedEventArgs args)
        {
            List<string[]> cellsToCopy = null;
            // Only the text format is read. If the clipboard holds no text, cellsToCopy stays null
            // and that null is passed on to the column as it is.
            object clipboardData = (System.Windows.Clipboard.GetDataObject()).GetData(DataFormats.Text);
            if (clipboardData != null)
            {
                cellsToCopy = ClipboardParser.ParseTextData(clipboardData);
            }
            try
            {
                // IndexOf returns -1 when CurrentItem is not in Items. Indexing Items with -1 then
                // throws and ends in the catch below.
                var indexRow = Items.IndexOf(CurrentItem);
                // With full-row selection the paste always starts at the first displayed column;
                // otherwise it starts at the current column's display position.
                var indexColumn = SelectionUnit == DataGridSelectionUnit.FullRow ? 0 : CurrentColumn.DisplayIndex;
                var column = ColumnFromDisplayIndex(indexColumn);

                // Try to copy
                column.OnPastingCellClipboardContent(Items[indexRow], cellsToCopy);

            }
            catch (Exception)
            {
                // Any error, just show an error dialog
                MessageBox.Show(Translation.GetString("Value is not a number!"));
            }
        }
    }
}
