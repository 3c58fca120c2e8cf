/*
 * Keeps a table of rows for the editable robtargets of the controller's RapidProgram and turns
 * grid edits into controller commands. ModelUpdated rebuilds the rows when a program opens or is
 * selected, and it refreshes selection marks when the selection changes. Typed and pasted values
 * both pass through MakeCommand, which parses the text, assigns the new value to the robtarget at
 * once and returns an edit command. Per robtarget and edit kind, a newer command replaces an older
 * one, and the batch runs as one CompoundCommand. If any cell fails, Abort restores every
 * robtarget changed so far and nothing is executed.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    class RobtargetTableViewModel : IDisposable, INotifyPropertyChanged
    {
        public RobtargetTableViewModel(DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.DrawableController controller) {
            _controller = controller;
            _robtargetTable = new ObservableCollection<RobtargetTableItem>();

            // Registers _syncLock as the lock WPF takes when it accesses this collection, so bound
            // views can follow changes made off the UI thread by code that holds the same lock.
            BindingOperations.EnableCollectionSynchronization(_robtargetTable, _syncLock);

            _controller.ModelUpdated += _controller_ModelUpdated;
        }

        void _controller_ModelUpdated(object sender, DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.DrawableControllerEventArgs e) {
            // Opening or selecting a program rebuilds the rows. Robtargets flagged ReadOnly are
            // left out, so the table lists only the ones that can be edited.
            if (e.Reason == DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.DrawableControllerReason.ProgramOpen || e.Reason == DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.DrawableControllerReason.ProgramSelected) {
                if (_robtargetTable != null) {
                    _robtargetTable.Clear();

                    // A program without a document, or with zero lines, leaves the table empty
                    // after the Clear.
                    if (_controller.RapidProgram.Document != null && _controller.RapidProgram.Document.Lines > 0) {
                        foreach (var item in _controller.RapidProgram.AllRobTargets.Where(rt => rt.ReadOnly == false)) {
                            _robtargetTable.Add(new RobtargetTableItem(item));
                        }
                    }
                }
            }
            else if (e.Reason == DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.DrawableControllerReason.SelectionChanged) {
                if (_robtargetTable != null) {
                    // Selection lives on the robtargets, so each row only needs to raise its
                    // IsSelected notice.
                    foreach (var item in _robtargetTable) {
                        item.RefreshSelected();
                    }
                }
            }
        }

        public DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.DrawableController Controller {
            get { return _controller; }
        }

        public ObservableCollection<RobtargetTableItem> RobtargetTable {
            get { return _robtargetTable; }
        }

        internal void SelectItem(RobtargetTableItem tableItem) {
            // Selection is handled by the controller's SelectionComponent. The grid sees the
            // result through the SelectionChanged branch above.
            _controller.SelectionComponent.RobTargetSelectCommand(tableItem.Robtarget, SFE_DrawableComponents.SelectionComponent.SelectCommand.Select);
        }

        internal void CtrlSelectItem(RobtargetTableItem tableItem) {
            _controller.SelectionComponent.RobTargetSelectCommand(tableItem.Robtarget, SFE_DrawableComponents.SelectionComponent.SelectCommand.CtrlSelect);
        }

        /// <summary>
        /// Returns true if all changes were ok.
        /// </summary>
        public bool ChangeItemsTextBox(IList<DataGridCellInfo> selectedCells, TextBox textBox) {
            // commandPool holds at most one command per robtarget and edit kind. robtargetPool
            // lists each robtarget already assigned a new value, so Abort can restore them.
            var commandPool = new List<DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.Command>();
            var robtargetPool = new List<DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.RobTarget>();

            string content = textBox.Text;

            foreach (var item in selectedCells) {
                // The column's display position, not its definition order, picks the field in
                // MakeCommand, so reordering columns changes which value a cell edits.
                var i = item.Column.DisplayIndex;
                var tableItem = item.Item as RobtargetTableItem;

                DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.RobTarget robtarget = tableItem.Robtarget;
                // Every cell gets the same text. When two cells hit the same robtarget and kind,
                // the newer command replaces the earlier one. For example, editing Tx and then Ty
                // of one row leaves only the position command built second, which was made after
                // Tx had already been assigned.
                DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.Command newCommand = MakeCommand(robtarget, i, content);

                if (newCommand != null) {
                    DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.Command existingCommand = FindCommandPreparedForSameVariable(commandPool, robtarget, newCommand);

                    if (existingCommand != null)
                        commandPool.Remove(existingCommand);

                    commandPool.Add(newCommand);

                    if (robtargetPool.IndexOf(robtarget) == -1)
                        robtargetPool.Add(robtarget);
                }
                else {
                    // One failing cell ends the whole edit: robtargets changed by earlier cells
                    // are restored and no command runs. The failing cell's own robtarget is
                    // restored only if an earlier cell changed it, since MakeCommand assigns
                    // nothing when parsing fails.
                    Abort(robtargetPool);
                    return false;
                }
            }

            // Change every item regardless existing changes
            _controller.Execute(new DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.CompoundCommand(commandPool));

            return true;
        }

        /// <summary>
        /// Returns true if all changes were ok.
        /// </summary>
        public bool ChangeItemsPaste(IList<DataGridCellInfo> selectedCells, List<string[]> clipboardData) {
            var commandPool = new List<DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.Command>();
            var robtargetPool = new List<DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.RobTarget>();

            // The first selected cell anchors the paste: its row is looked up in this table, and
            // its display column starts the block.
            var firstTableItem = selectedCells.FirstOrDefault().Item as RobtargetTableItem;

            int rowIndex = this.RobtargetTable.IndexOf(firstTableItem);
            // The block spans as many rows as the clipboard has and as many columns as its first
            // row. For example, anchor row 2 and column 3 with 2 rows of 3 values gives rows 2 to
            // 3 and columns 3 to 5.
            int rowIndexMax = rowIndex + clipboardData.Count() - 1;

            int colIndex = selectedCells.FirstOrDefault().Column.DisplayIndex;
            int colIndexMax = colIndex + clipboardData.FirstOrDefault().Count() - 1;

            // A block that reaches past the last row, or to display index 8 or beyond, is refused
            // before anything is assigned, so no Restore is needed there.
            int clipboardRow = 0;
            // Loop rows in table clipboard
            if (rowIndexMax >= this.RobtargetTable.Count || colIndexMax >= 8) {
                MessageBox.Show(
                    Translation.GetString("Trying to paste outside table!"));
                return false;
            }


            // A shorter clipboard row ends its inner loop early, while a longer one is cut at the
            // first row's column count.
            for (int i = rowIndex; i <= rowIndexMax && clipboardRow < clipboardData.Count; i++, clipboardRow++) {
                DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.RobTarget robtarget = this.RobtargetTable[i].Robtarget;

                int clipboardColumn = 0;
                // Loop columns in table clipboard
                for (int j = colIndex; j <= colIndexMax && clipboardColumn < clipboardData[clipboardRow].Length; j++, clipboardColumn++) {
                    string content = clipboardData[clipboardRow][clipboardColumn];

                    // Each cell gets its own clipboard text, then goes through the same
                    // replace-and-record steps as a typed edit.
                    DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.Command newCommand = MakeCommand(robtarget, j, content);

                    if (newCommand != null) {
                        DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.Command existingCommand = FindCommandPreparedForSameVariable(commandPool, robtarget, newCommand);

                        if (existingCommand != null)
                            commandPool.Remove(existingCommand);

                        commandPool.Add(newCommand);

                        if (robtargetPool.IndexOf(robtarget) == -1)
                            robtargetPool.Add(robtarget);
                    }
                    else {
                        // As with a typed edit, one bad value restores every robtarget changed so
                        // far and discards the whole paste.
                        Abort(robtargetPool);
                        return false;
                    }
                }
            }

            _controller.Execute(new DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.CompoundCommand(commandPool));

            return true;
        }

        /// <summary>
        /// Returns the first pooled command of exactly the same runtime type that targets the same
        /// robtarget reference, or null. Only the three edit command types are compared, so any
        /// other type never matches.
        /// </summary>
        private static DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.Command FindCommandPreparedForSameVariable(List<DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.Command> commandList, DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.RobTarget robtarget, DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.Command newCommand) {
            bool foundMatch = false;
            // GetType equality is exact, so a subclass of an edit command does not count as the
            // same kind.
            Type cmdType = newCommand.GetType();

            foreach (var item in commandList) {
                if (item.GetType() == cmdType) {
                    if (cmdType == typeof(DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.EditTargetPositionCommand)) {
                        if ((item as DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.EditTargetPositionCommand).RobTarget == robtarget)
                            foundMatch = true;
                    }
                    else if (cmdType == typeof(DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.EditTargetOrientationCommand)) {
                        if ((item as DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.EditTargetOrientationCommand).RobTarget == robtarget)
                            foundMatch = true;
                    }
                    else if (cmdType == typeof(DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.EditTargetExtAxCommand)) {
                        if ((item as DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.EditTargetExtAxCommand).RobTarget == robtarget)
                            foundMatch = true;
                    }
                }

                if (foundMatch)
                    return item;
            }

            return null;
        }

        /// <summary>
        /// Undoes the direct assignments made by MakeCommand by calling Restore on every listed
        /// robtarget.
        /// </summary>
        private static void Abort(List<DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.RobTarget> robtargets) {
            foreach (var item in robtargets) {
                item.Restore();
            }
        }

        #region Change Value

        /// <summary>
        /// Maps a display column to an edit. Axis.X to Axis.Z are position, the same values plus 3
        /// are orientation, and plus 6 picks one of the two external axes. Returns null for a
        /// non-number, which IsNumber has already reported in a message box, and for any other
        /// column.
        /// </summary>
        DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.Command MakeCommand(DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.RobTarget robtarget, int columnIndex, string content) {
            DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.Command command = null;
            double result = 0;

            switch (columnIndex) {
                case (int)DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Axis.X:
                case (int)DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Axis.Y:
                case (int)DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Axis.Z:
                    if (IsNumber(content, out result)) {
                        command = MakePositionCommmand(columnIndex, robtarget, result);
                    }

                    break;
                case (int)DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Axis.X + 3:
                case (int)DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Axis.Y + 3:
                case (int)DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Axis.Z + 3:
                    if (IsNumber(content, out result)) {
                        command = MakeOrientationCommand(columnIndex, robtarget, result);
                    }

                    break;
                case (int)DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Axis.X + 6:
                case (int)DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Axis.Y + 6:
                    // N/A is the text RobtargetTableItem shows for an axis at or above its display
                    // bound. It is turned into 9E+9 so that keeping or pasting N/A still parses.
                    if (content == "N/A") {
                        content = "9E+9";
                    }
                    if (IsNumber(content, out result)) {
                        command = MakeExtAxCommand(columnIndex, robtarget, result);
                    }

                    break;
            }

            return command;
        }

        DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.EditTargetPositionCommand MakePositionCommmand(int columnIndex, DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.RobTarget robtarget, double newValue) {
            // The column index is cast straight to Axis, so the position columns must sit at
            // display indices equal to the Axis values.
            var axis = (DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Axis)columnIndex;
            {
                var axisVector = new DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.AxisInfo(axis).Vector;
                // Keeps the other two coordinates and replaces the chosen one. With an axis vector
                // of (0,1,0), position (10,20,30) and value 5 give (10,0,30) + (0,5,0) =
                // (10,5,30). The value is narrowed to float.
                var newPosition = (Microsoft.Xna.Framework.Vector3.One - axisVector) * robtarget.Position + (float)(newValue) * axisVector;

                // Assigned before the command is built, so a later cell for the same robtarget
                // works from this value. Abort undoes it through Restore.
                robtarget.Position = newPosition;

                return new DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.EditTargetPositionCommand(robtarget, Controller.RapidProgram, newPosition);
            }
        }

        DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.EditTargetOrientationCommand MakeOrientationCommand(int columnIndex, DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.RobTarget robtarget, double newValue) {
            // Orientation columns sit 3 above their Axis value, so 3 is subtracted before the
            // cast.
            var axis = (DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Axis)(columnIndex - 3);
            {
                var axisVector = new DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.AxisInfo(axis).Vector;
                // Applies the same per-axis replacement to the Euler ZYX angles. The command
                // receives the quaternion made from them, while the robtarget is given the Euler
                // form.
                var newRotationEulerZYX = (Microsoft.Xna.Framework.Vector3.One - axisVector) * robtarget.RotationEulerZYX + (float)(newValue) * axisVector;
                var newRotationQ = SFE_DrawableComponents.Calculations.EulerZYXToQuaternion(newRotationEulerZYX);

                robtarget.RotationEulerZYX = newRotationEulerZYX;

                return new DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.EditTargetOrientationCommand(robtarget, Controller.RapidProgram, newRotationQ);
            }
        }

        DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.EditTargetExtAxCommand MakeExtAxCommand(int columnIndex, DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.RobTarget robtarget, double newValue) {
            // All six external-axis values are copied, so the new struct differs only in the
            // edited one.
            DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.RobTarget.ExtAxes eaNew = CreateExtAxes(robtarget);

            // Only eax_a and eax_f can be edited, at offsets Axis.X and Axis.Y above 6. Any other
            // offset returns null before the robtarget is touched.
            switch (columnIndex - 6) {
                case (int)DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Axis.X:
                    eaNew.eax_a = (float)newValue;
                    break;
                case (int)DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Axis.Y:
                    eaNew.eax_f = (float)newValue;
                    break;
                default:
                    return null;
            }

            robtarget.ExternalAxes = eaNew;

            return new DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands.EditTargetExtAxCommand(robtarget, Controller.RapidProgram, eaNew);
        }

        private static DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.RobTarget.ExtAxes CreateExtAxes(DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.RobTarget robtarget) {
            DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.RobTarget.ExtAxes eaNew = new SFE_DrawableComponents.RobTarget.ExtAxes {
                eax_a = robtarget.ExternalAxes.eax_a,
                eax_b = robtarget.ExternalAxes.eax_b,
                eax_c = robtarget.ExternalAxes.eax_c,
                eax_d = robtarget.ExternalAxes.eax_d,
                eax_e = robtarget.ExternalAxes.eax_e,
                eax_f = robtarget.ExternalAxes.eax_f
            };
            return eaNew;
        }

        private static bool IsNumber(string contents, out double result) {
            // TryParse uses the current culture, like the string.Format used for display. On
            // failure the user sees a translated message box, and result is left at 0.
            if (!double.TryParse(contents, out result)) {
                MessageBox.Show(
                    Translation.GetString("Value is not a number!"));
                return false;
            }
            return true;
        }

        #endregion

        #region IDisposable, INotifyPropertyChanged

        public void Dispose() {
            // After Dispose, Controller returns null and no further model updates reach the table.
            if (_controller != null) {
                _controller.ModelUpdated -= _controller_ModelUpdated;
                _controller = null;
            }
        }

        // INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName) {
            // The handler is copied to a local, so a subscriber removed between the check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Private

        DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.DrawableController _controller;
        ObservableCollection<RobtargetTableItem> _robtargetTable;
        object _syncLock = new object();
        #endregion
    }
}
