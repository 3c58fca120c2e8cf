/*
 * Lets a user browse, create, modify and delete user-defined move instructions and edit each one's
 * ordered list of typed arguments. The instruction list is read from lvInstructions.DataContext,
 * which is expected to be an ObservableCollection of UserMoveInstructionViewModel. New and Modify
 * build a separate working copy in _editInstructionVM and switch to edit mode. Argument edits,
 * data-type radio buttons and the name box change only that copy. Apply numbers the copy's
 * arguments, validates it and puts it into the collection, while Cancel restores the display. Each
 * change rebuilds a sample call line shown in tbInstructionSample.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;

    public partial class UserMoveInstructionsView : UserControl
    {
        /// <summary>
        /// Instruction being modified. Non-null makes Apply replace it in place and keeps it out of
        /// the unique-name check. It is cleared on instruction selection change, Apply and Cancel,
        /// and stays null for New.
        /// </summary>
        private UserMoveInstructionViewModel _oldInstructionVM;
        /// <summary>
        /// Working copy edited in edit mode, null otherwise. The argument buttons and Apply use it
        /// without a null check; they are enabled only by EnableEditMode(true), which New and
        /// Modify call after setting it.
        /// </summary>
        private UserMoveInstructionViewModel _editInstructionVM;

        public UserMoveInstructionsView()
        {
            this.InitializeComponent();
            // The argument list starts empty until an instruction is selected or created.
            this.lvArguments.ItemsSource = null;
        }

        /// <summary>
        /// Sets every caption from a key paired with English text. The optional wobjdata choice
        /// appends a fixed " wobjdata" to the translated word.
        /// </summary>
        public void Translate()
        {
            this.lblUserMoveInstructionsParInstructions.Content = Translation.GetString("lblUserMoveInstructionsParInstructions.Content", "Defined instructions:");
            this.btnUserMoveInstructionsParNewInstr.Content = Translation.GetString("btnUserMoveInstructionsParNewInstr.Content", "New");
            this.btnUserMoveInstructionsParModifyInstr.Content = Translation.GetString("btnUserMoveInstructionsParModifyInstr.Content", "Modify");
            this.btnUserMoveInstructionsParDeleteInstr.Content = Translation.GetString("btnUserMoveInstructionsParDeleteInstr.Content", "Delete");
            this.lblUserMoveInstructionsParInstructionName.Content = Translation.GetString("lblUserMoveInstructionsParInstructionName.Content", "Instruction name:");
            this.lblUserMoveInstructionsParArguments.Content = Translation.GetString("lblUserMoveInstructionsParArguments.Content", "Arguments:");
            this.btnUserMoveInstructionsParNewArg.Content = Translation.GetString("btnUserMoveInstructionsParNewArg.Content", "New");
            this.btnUserMoveInstructionsParMoveUpArg.Content = Translation.GetString("btnUserMoveInstructionsParMoveUpArg.Content", "Move Up");
            this.btnUserMoveInstructionsParMoveDownArg.Content = Translation.GetString("btnUserMoveInstructionsParMoveDownArg.Content", "Move Down");
            this.btnUserMoveInstructionsParDeleteArg.Content = Translation.GetString("btnUserMoveInstructionsParDeleteArg.Content", "Delete");
            this.lblUserMoveInstructionsParDataType.Content = Translation.GetString("lblUserMoveInstructionsParDataType.Content", "Data type:");
            this.rdbUserMoveInstructionsParOtherType.Content = Translation.GetString("rdbUserMoveInstructionsParOtherType.Content", "Other type:");
            this.rdbUserMoveInstructionsParOptWobjData.Content = Translation.GetString("rdbUserMoveInstructionsParOptWobjData.Content", "Optional") + " wobjdata";
            this.rdbUserMoveInstructionsParOptOtherType.Content = Translation.GetString("rdbUserMoveInstructionsParOptOtherType.Content", "Optional other type:");
            this.btnUserMoveInstructionsParApply.Content = Translation.GetString("btnUserMoveInstructionsParApply.Content", "Apply");
            this.btnUserMoveInstructionsParCancel.Content = Translation.GetString("btnUserMoveInstructionsParCancel.Content", "Cancel");
        }

        private void LvInstruction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Null when the selection is cleared, which empties the name, argument list and
            // sample.
            UserMoveInstructionViewModel instructionVM = this.lvInstructions.SelectedItem as UserMoveInstructionViewModel;

            this.UpdateInstructionName(instructionVM);
            this.UpdateArgumentListView(instructionVM);
            this.UpdateSample(instructionVM);

            // Leaving edit mode here also covers selections made by Apply, which selects the entry
            // it just stored.
            this.EnableEditMode(false);
            this._oldInstructionVM = null;
        }

        /// <summary>
        /// Builds a preview call line from the name and arguments in list order. Required arguments
        /// print as "[type] name", separated by commas. Optional ones print as "\name:=[type]
        /// value", or only "\name" for type switch. Example: MyMove with required robtarget
        /// ToPoint, required speeddata Speed and optional wobjdata WObj gives "MyMove [robtarget]
        /// ToPoint,[speeddata] Speed\WObj:=[wobjdata] value;".
        /// </summary>
        private void UpdateSample(UserMoveInstructionViewModel instruction)
        {
            if (instruction != null)
            {
                StringBuilder sample = new StringBuilder();
                if (instruction != null)
                {
                    sample.Append(instruction.Name);
                    sample.Append(" ");

                    foreach (Argument argument in instruction.Arguments)
                    {
                        if (argument.Optional)
                        {
                            sample.Append("\\");
                            sample.Append(argument.Name);
                            if (!argument.Type.Equals("switch"))
                            {
                                sample.Append(":=[");
                                sample.Append(argument.Type);
                                sample.Append("] value");
                            }
                        }
                        else
                        {
                            // The position is taken in the whole argument list, so only the
                            // argument at index 0 gets no leading comma; optional arguments never
                            // get one.
                            if (instruction.Arguments.IndexOf(argument) != 0)
                            {
                                sample.Append(",");
                            }
                            sample.Append("[");
                            sample.Append(argument.Type);
                            sample.Append("] ");
                            sample.Append(argument.Name);
                        }
                    }
                    sample.Append(";");
                }
                this.tbInstructionSample.Text = sample.ToString();
            }
            else
            {
                this.tbInstructionSample.Text = "";
            }
        }

        /// <summary>
        /// Arguments is a plain List that raises no change notifications. Clearing the source and
        /// setting it again makes the list view re-read it after adds, moves and deletes. The
        /// rebind drops the selection, so callers reselect afterwards.
        /// </summary>
        private void UpdateArgumentListView(UserMoveInstructionViewModel instruction)
        {
            if (instruction != null)
            {
                this.lvArguments.ItemsSource = null;
                this.lvArguments.ItemsSource = instruction.Arguments;
            }
            else
            {
                this.lvArguments.ItemsSource = null;
            }
        }

        /// <summary>
        /// Setting Text raises TbInstructionName_TextChanged, which writes the text back into
        /// _editInstructionVM whenever one exists.
        /// </summary>
        private void UpdateInstructionName(UserMoveInstructionViewModel instruction)
        {
            if (instruction != null)
            {
                this.tbUserMoveInstructionsParInstructionName.Text = instruction.Name;
            }
            else
            {
                this.tbUserMoveInstructionsParInstructionName.Text = "";
            }
        }

        /// <summary>
        /// Switches between browsing and editing. While editing, the instruction list and its
        /// buttons are disabled, so the selected instruction cannot change until Apply or Cancel.
        /// </summary>
        private void EnableEditMode(bool enable)
        {
            this.lvInstructions.IsEnabled = !enable;
            this.btnUserMoveInstructionsParNewInstr.IsEnabled = !enable;
            this.btnUserMoveInstructionsParModifyInstr.IsEnabled = !enable;
            this.btnUserMoveInstructionsParDeleteInstr.IsEnabled = !enable;

            this.tbUserMoveInstructionsParInstructionName.IsEnabled = enable;
            this.tbUserMoveInstructionsParNewArg.IsEnabled = enable;
            this.btnUserMoveInstructionsParNewArg.IsEnabled = enable;
            this.btnUserMoveInstructionsParMoveUpArg.IsEnabled = enable;
            this.btnUserMoveInstructionsParMoveDownArg.IsEnabled = enable;
            this.btnUserMoveInstructionsParDeleteArg.IsEnabled = enable;

            this.rdbUserMoveInstructionsParRobtarget.IsEnabled = enable;
            this.rdbUserMoveInstructionsParSpeedData.IsEnabled = enable;
            this.rdbUserMoveInstructionsParZoneData.IsEnabled = enable;
            this.rdbUserMoveInstructionsParToolData.IsEnabled = enable;
            this.rdbUserMoveInstructionsParOptWobjData.IsEnabled = enable;
            this.rdbUserMoveInstructionsParOtherType.IsEnabled = enable;
            this.rdbUserMoveInstructionsParOptWobjData.IsEnabled = enable;
            this.rdbUserMoveInstructionsParOptOtherType.IsEnabled = enable;
            this.tbUserMoveInstructionsParOtherType.IsEnabled = enable;
            this.tbUserMoveInstructionsParOptOtherType.IsEnabled = enable;

            this.btnUserMoveInstructionsParApply.IsEnabled = enable;
            this.btnUserMoveInstructionsParCancel.IsEnabled = enable;
        }

        private void BtnNewInstr_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the selection first lets its SelectionChanged handler empty the fields
            // while _editInstructionVM still holds the previous value, usually null. Done after
            // the copy is built, the emptied name box would write "" into the new copy.
            this.lvInstructions.SelectedIndex = -1;
            // The new instruction starts with the name NewInstr and no arguments, and
            // _oldInstructionVM stays null, so Apply will append it.
            this._editInstructionVM = new UserMoveInstructionViewModel(new Instruction("NewInstr"));

            this.UpdateInstructionName(this._editInstructionVM);
            this.UpdateArgumentListView(this._editInstructionVM);
            this.tbUserMoveInstructionsParNewArg.Text = "NewArg";

            this.UpdateSample(this._editInstructionVM);

            this.EnableEditMode(true);
        }

        private void BtnModifyInstr_Click(object sender, RoutedEventArgs e)
        {
            // Remembered so Apply can replace this entry and the duplicate-name check can skip it.
            this._oldInstructionVM = this.lvInstructions.SelectedItem as UserMoveInstructionViewModel;
            if (this._oldInstructionVM == null)
            {
                return;
            }
            // Each argument is copied into a new Argument, so edits touch only the copy and Cancel
            // can discard them.
            this._editInstructionVM = new UserMoveInstructionViewModel(new Instruction());

            // The name is set on the copy before filling the text box, so the TextChanged
            // write-back stores the same value.
            this._editInstructionVM.Name = this._oldInstructionVM.Name;
            this.UpdateInstructionName(this._editInstructionVM);
            foreach (Argument originalArgument in this._oldInstructionVM.Arguments)
            {
                this._editInstructionVM.Arguments.Add(new Argument(originalArgument.Name,
                                                                   originalArgument.Type,
                                                                   originalArgument.Number,
                                                                   originalArgument.Optional));
            }
            this.UpdateArgumentListView(this._editInstructionVM);
            this.tbUserMoveInstructionsParNewArg.Text = "NewArg";

            this.EnableEditMode(true);
        }

        /// <summary>
        /// Removes the selected entry from the DataContext collection at once, without
        /// confirmation. This relies on the list view showing that collection in order, so
        /// SelectedIndex matches its index. It does nothing when nothing is selected or the
        /// DataContext is another type.
        /// </summary>
        private void BtnDeleteInstr_Click(object sender, RoutedEventArgs e)
        {
            ObservableCollection<UserMoveInstructionViewModel> instructionsVM =
                this.lvInstructions.DataContext as ObservableCollection<UserMoveInstructionViewModel>;

            if (instructionsVM != null && this.lvInstructions.SelectedIndex > -1)
            {
                instructionsVM.RemoveAt(this.lvInstructions.SelectedIndex);
            }
        }

        private void TbInstructionName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Outside edit mode there is no copy, so text set by selection changes is not stored
            // anywhere.
            if (this._editInstructionVM != null)
            {
                this._editInstructionVM.Name = this.tbUserMoveInstructionsParInstructionName.Text;
                this.UpdateSample(this._editInstructionVM);
            }
        }

        private void LvArguments_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Argument selectedItemAsArgument = this.lvArguments.SelectedItem as Argument;

            this.ShowArgumentDataType(selectedItemAsArgument);
        }

        /// <summary>
        /// Shows the argument's type by checking the matching radio button. Setting IsChecked
        /// raises that button's Checked handler, which writes the type back through UpdateArgument.
        /// That handler changes nothing outside edit mode, because UpdateArgument needs
        /// _editInstructionVM.
        /// </summary>
        private void ShowArgumentDataType(Argument argument)
        {
            // Disconnect OtherType TextChanged event methods
            this.tbUserMoveInstructionsParOtherType.TextChanged -= this.TbOtherType_TextChanged;
            // With the text handlers detached, filling or clearing the type boxes cannot check the
            // other-type radio buttons or rewrite the argument's type.
            this.tbUserMoveInstructionsParOptOtherType.TextChanged -= this.TbOptOtherType_TextChanged;

            this.ClearDataType();

            // A newly added argument has an empty type, so every choice stays cleared.
            if (argument != null && !string.IsNullOrEmpty(argument.Type))
            {
                switch (argument.Type)
                {
                    case "robtarget":
                        this.rdbUserMoveInstructionsParRobtarget.IsChecked = true;
                        break;
                    case "speeddata":
                        this.rdbUserMoveInstructionsParSpeedData.IsChecked = true;
                        break;
                    case "zonedata":
                        this.rdbUserMoveInstructionsParZoneData.IsChecked = true;
                        break;
                    case "tooldata":
                        this.rdbUserMoveInstructionsParToolData.IsChecked = true;
                        break;
                    case "wobjdata":
                        // Any wobjdata argument shows as the optional choice. In edit mode, its
                        // Checked handler then sets Optional to true.
                        this.rdbUserMoveInstructionsParOptWobjData.IsChecked = true;
                        break;
                    default:
                        if (argument.Optional)
                        {
                            // The text is set before the radio button is checked, because the
                            // Checked handler reads the type from this text box.
                            this.tbUserMoveInstructionsParOptOtherType.Text = argument.Type;
                            this.rdbUserMoveInstructionsParOptOtherType.IsChecked = true;
                        }
                        else
                        {
                            this.tbUserMoveInstructionsParOtherType.Text = argument.Type;
                            this.rdbUserMoveInstructionsParOtherType.IsChecked = true;
                        }
                        break;
                }
            }

            // Reconnect OtherType TextChanged event methods
            this.tbUserMoveInstructionsParOtherType.TextChanged += this.TbOtherType_TextChanged;
            this.tbUserMoveInstructionsParOptOtherType.TextChanged += this.TbOptOtherType_TextChanged;
        }

        /// <summary>
        /// Unchecking raises no Checked events, and the text boxes are emptied while their
        /// TextChanged handlers are detached by the caller.
        /// </summary>
        private void ClearDataType()
        {
            this.rdbUserMoveInstructionsParRobtarget.IsChecked = false;
            this.rdbUserMoveInstructionsParSpeedData.IsChecked = false;
            this.rdbUserMoveInstructionsParZoneData.IsChecked = false;
            this.rdbUserMoveInstructionsParToolData.IsChecked = false;
            this.rdbUserMoveInstructionsParOptWobjData.IsChecked = false;
            this.rdbUserMoveInstructionsParOtherType.IsChecked = false;
            this.rdbUserMoveInstructionsParOptWobjData.IsChecked = false;
            this.rdbUserMoveInstructionsParOptOtherType.IsChecked = false;
            this.tbUserMoveInstructionsParOtherType.Text = "";
            this.tbUserMoveInstructionsParOptOtherType.Text = "";
        }

        private void BtnNewArg_Click(object sender, RoutedEventArgs e)
        {
            // A new argument has the typed name, an empty type, number 0 and is required. Apply
            // renumbers all arguments, and validation rejects the empty type until one is chosen.
            this._editInstructionVM.Arguments.Add(new Argument(this.tbUserMoveInstructionsParNewArg.Text, "", 0, false));
            this.UpdateArgumentListView(this._editInstructionVM);

            // Selecting the added argument shows its empty type and lets the radio buttons apply
            // to it.
            this.lvArguments.SelectedIndex = this.lvArguments.Items.Count - 1;

            this.UpdateSample(this._editInstructionVM);
        }

        private void TbNewArg_GotFocus(object sender, RoutedEventArgs e)
        {
            // While the new-argument box has focus, Enter presses the New button.
            this.btnUserMoveInstructionsParNewArg.IsDefault = true;
        }

        private void TbNewArg_LostFocus(object sender, RoutedEventArgs e)
        {
            this.btnUserMoveInstructionsParNewArg.IsDefault = false;
        }

        private void BtnMoveUpArg_Click(object sender, RoutedEventArgs e)
        {
            // Example: selected index 2 gives newIndex 1. The same object is inserted at 1, the
            // original moves to 3 and is removed at SelectedIndex + 1. SelectedIndex still reads 2
            // because the list view has not been rebound yet. No selection (-1) and the first item
            // (0) give a negative newIndex and do nothing.
            int newIndex = this.lvArguments.SelectedIndex - 1;
            if (newIndex > -1)
            {
                Argument selectedItemAsArgument = this.lvArguments.SelectedItem as Argument;
                if (selectedItemAsArgument != null)
                {
                    this._editInstructionVM.Arguments.Insert(newIndex, selectedItemAsArgument);
                    this._editInstructionVM.Arguments.RemoveAt(this.lvArguments.SelectedIndex + 1);
                    this.UpdateArgumentListView(this._editInstructionVM);

                    this.lvArguments.SelectedIndex = newIndex;

                    this.UpdateSample(this._editInstructionVM);
                }
            }
        }

        private void BtnMoveDownArg_Click(object sender, RoutedEventArgs e)
        {
            // Example: with four arguments and index 1 selected, newIndex is 3. Inserting at 3
            // places the object after the next item, [a,b,c,b,d], and RemoveAt(1) leaves
            // [a,c,b,d]; index 2 is then reselected. Inserting at Count appends, so index 2 of 4
            // still moves down. For the last item newIndex exceeds Count and nothing happens. With
            // no selection SelectedItem is null and the move is skipped.
            int newIndex = this.lvArguments.SelectedIndex + 2;
            if (newIndex <= this.lvArguments.Items.Count)
            {
                Argument selectedItemAsArgument = this.lvArguments.SelectedItem as Argument;
                if (selectedItemAsArgument != null)
                {
                    this._editInstructionVM.Arguments.Insert(newIndex, selectedItemAsArgument);
                    this._editInstructionVM.Arguments.RemoveAt(this.lvArguments.SelectedIndex);
                    this.UpdateArgumentListView(this._editInstructionVM);

                    this.lvArguments.SelectedIndex = newIndex - 1;

                    this.UpdateSample(this._editInstructionVM);
                }
            }
        }

        private void BtnDeleteArg_Click(object sender, RoutedEventArgs e)
        {
            if (this.lvArguments.SelectedIndex > -1)
            {
                // The rebind afterwards clears the selection, which also clears the data-type
                // controls.
                this._editInstructionVM.Arguments.RemoveAt(this.lvArguments.SelectedIndex);
                this.UpdateArgumentListView(this._editInstructionVM);

                this.UpdateSample(this._editInstructionVM);
            }
        }

        /// <summary>
        /// Fixed types from these radio buttons are stored as required arguments.
        /// </summary>
        private void RdbRobtarget_Checked(object sender, RoutedEventArgs e)
        {
            this.UpdateArgument("robtarget", false);
        }

        private void RdbSpeedData_Checked(object sender, RoutedEventArgs e)
        {
            this.UpdateArgument("speeddata", false);
        }

        private void RdbZoneData_Checked(object sender, RoutedEventArgs e)
        {
            this.UpdateArgument("zonedata", false);
        }

        private void RdbToolData_Checked(object sender, RoutedEventArgs e)
        {
            this.UpdateArgument("tooldata", false);
        }

        /// <summary>
        /// The other-type choices take their type from the text box beside them, as typed.
        /// </summary>
        private void RdbOtherType_Checked(object sender, RoutedEventArgs e)
        {
            this.UpdateArgument(this.tbUserMoveInstructionsParOtherType.Text, false);
        }

        /// <summary>
        /// wobjdata is offered only as an optional argument.
        /// </summary>
        private void RdbOptWobjData_Checked(object sender, RoutedEventArgs e)
        {
            this.UpdateArgument("wobjdata", true);
        }

        private void RdbOptOtherType_Checked(object sender, RoutedEventArgs e)
        {
            this.UpdateArgument(this.tbUserMoveInstructionsParOptOtherType.Text, true);
        }

        /// <summary>
        /// Typing checks the radio button if needed, and its Checked handler then stores the text.
        /// Otherwise the text is stored directly, so each keystroke updates the argument once.
        /// </summary>
        private void TbOtherType_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.rdbUserMoveInstructionsParOtherType.IsChecked == false)
            {
                this.rdbUserMoveInstructionsParOtherType.IsChecked = true;
            }
            else
            {
                this.UpdateArgument(this.tbUserMoveInstructionsParOtherType.Text, false);
            }
        }

        private void TbOptOtherType_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.rdbUserMoveInstructionsParOptOtherType.IsChecked == false)
            {
                this.rdbUserMoveInstructionsParOptOtherType.IsChecked = true;
            }
            else
            {
                this.UpdateArgument(this.tbUserMoveInstructionsParOptOtherType.Text, true);
            }
        }

        /// <summary>
        /// Changes the selected argument in place. In edit mode that argument belongs to the
        /// working copy, so the listed instruction is unchanged until Apply.
        /// </summary>
        private void UpdateArgument(string dataType, bool optional)
        {
            if (this._editInstructionVM != null)
            {
                Argument selectedItemAsArgument = this.lvArguments.SelectedItem as Argument;
                if (selectedItemAsArgument != null)
                {
                    selectedItemAsArgument.Type = dataType;
                    selectedItemAsArgument.Optional = optional;
                    this.UpdateSample(this._editInstructionVM);
                }
            }
        }

        private void BtnApply_Click(object sender, RoutedEventArgs e)
        {
            // Numbers arguments 1, 2, 3 and so on by position before validation, so error messages
            // cite the numbers the user sees.
            foreach (Argument arg in this._editInstructionVM.Arguments)
            {
                arg.Number = this._editInstructionVM.Arguments.IndexOf(arg) + 1;
            }
            string warning = this.VerifyInstruction(this._editInstructionVM);
            if (!string.IsNullOrEmpty(warning))
            {
                // On failure the message is put above the sample and edit mode stays on. Pressing
                // Apply again without an edit adds another line on top.
                this.tbInstructionSample.Text = warning + "\n" + this.tbInstructionSample.Text;
                return;
            }

            ObservableCollection<UserMoveInstructionViewModel> instructionsVM =
                this.lvInstructions.DataContext as ObservableCollection<UserMoveInstructionViewModel>;

            if (this._oldInstructionVM != null)
            {
                // The instruction list is disabled while editing, so the selection still points at
                // the entry being modified. Inserting the copy there pushes the old entry to index
                // + 1, where it is removed after the copy is selected.
                int index = this.lvInstructions.SelectedIndex;
                instructionsVM.Insert(index, this._editInstructionVM);
                this.lvInstructions.SelectedIndex = index;
                instructionsVM.RemoveAt(index + 1);
            }
            else
            {
                // A new instruction is appended and selected; the selection change refreshes the
                // display from it.
                instructionsVM.Add(this._editInstructionVM);
                this.lvInstructions.SelectedIndex = this.lvInstructions.Items.Count - 1;
            }

            this.EnableEditMode(false);
            this._oldInstructionVM = null;
            this._editInstructionVM = null;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Modify left the original untouched, so it is shown again. New cleared the selection,
            // so the fields are emptied instead.
            if (this._oldInstructionVM != null)
            {
                UserMoveInstructionViewModel instructionVM = this.lvInstructions.SelectedItem as UserMoveInstructionViewModel;

                // _editInstructionVM is still set here, so the name TextChanged handler writes
                // into the copy, which is discarded below.
                this.UpdateInstructionName(instructionVM);
                this.UpdateArgumentListView(instructionVM);
                this.UpdateSample(instructionVM);
            }
            else
            {
                this.lvInstructions.SelectedIndex = -1;

                this.UpdateInstructionName(null);
                this.UpdateArgumentListView(null);
                this.UpdateSample(null);
            }

            this.EnableEditMode(false);
            this._oldInstructionVM = null;
            this._editInstructionVM = null;
        }

        /// <summary>
        /// Returns null when the instruction is valid, otherwise the first failure prefixed with a
        /// translated error word and a label. Checks run in order: name syntax, unique name, then
        /// for each argument in list order its name syntax, unique name and type syntax, and
        /// finally the robtarget count. An argument with no type chosen fails the type check with
        /// the no-name message.
        /// </summary>
        private string VerifyInstruction(UserMoveInstructionViewModel instruction)
        {
            string verificationError = Translation.GetString("ErrorString", "Error:");

            string check = this.CheckName(instruction.Name);
            if (!string.IsNullOrEmpty(check))
            {
                string name = Translation.GetString("InstructionName", "Instruction name:");
                return $"{verificationError} {name} {check}";
            }
            check = this.CheckUniqueInstructionName(instruction.Name);
            if (!string.IsNullOrEmpty(check))
            {
                string name = Translation.GetString("InstructionName", "Instruction name:");
                return $"{verificationError} {name} {check}";
            }
            foreach (Argument argument in instruction.Arguments)
            {
                check = this.CheckName(argument.Name);
                if (!string.IsNullOrEmpty(check))
                {
                    string name = string.Format(Translation.GetString("ArgumentName", "Argument {0} name:"), argument.Number);
                    return $"{verificationError} {name} {check}";
                }
                check = this.CheckUniqueArgumentName(argument, instruction.Arguments);
                if (!string.IsNullOrEmpty(check))
                {
                    string name = string.Format(Translation.GetString("ArgumentName", "Argument {0} name:"), argument.Number);
                    return $"{verificationError} {name} {check}";
                }
                check = this.CheckName(argument.Type);
                if (!string.IsNullOrEmpty(check))
                {
                    string name = string.Format(Translation.GetString("ArgumentType", "Argument {0} type:"), argument.Number);
                    return $"{verificationError} {name} {check}";
                }
            }
            check = this.CheckNumberOfRobtargetTypeArguments(instruction.Arguments);
            if (!string.IsNullOrEmpty(check))
            {
                return $"{verificationError} {check}";
            }
            return null;
        }

        /// <summary>
        /// Returns null for a valid identifier or a translated reason. The name must not be blank,
        /// must start with a letter, and every character must be a letter, digit, control
        /// character, '_' or '#'. Examples: "Move_1" passes, "1Move" fails on the first character,
        /// "My Move" fails at the space, and " Move" fails the first-letter check.
        /// </summary>
        private string CheckName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return Translation.GetString("NoName", "No name is given!");
            }
            if (!char.IsLetter(name[0]))
            {
                return Translation.GetString("LetterFirst", "First character is not a letter!");
            }
            foreach (char c in name)
            {
                if (!(char.IsLetterOrDigit(c) || char.IsControl(c) || c.Equals('_') || c.Equals('#')))
                {
                    return Translation.GetString("InvalidName", "Invalid name!");
                }
            }
            return null;
        }

        private string CheckUniqueInstructionName(string instrName)
        {
            ObservableCollection<UserMoveInstructionViewModel> instructionsVM =
                                                this.lvInstructions.DataContext as ObservableCollection<UserMoveInstructionViewModel>;

            // The comparison is case-sensitive. When modifying, the entry being replaced is
            // excluded so it can keep its name; for New, every existing entry counts.
            if (instructionsVM.Where(x => x.Name == instrName).Where(x => x != this._oldInstructionVM).Any())
            {
                return Translation.GetString("NameAlready", "Name is already in use!");
            }
            return null;
        }

        private string CheckUniqueArgumentName(Argument argument, List<Argument> arguments)
        {
           // The argument itself is excluded. With two arguments named Speed each finds the other,
           // so the earlier one is reported.
           if (arguments.Where(x => x.Name == argument.Name).Where(x => x != argument).Any())
            {
                return Translation.GetString("NameAlready", "Name is already in use!");
            }
            return null;
        }

        private string CheckNumberOfRobtargetTypeArguments(List<Argument> arguments)
        {
            // The type must match robtarget exactly, including case, to be counted.
            IEnumerable<Argument> queryGetRobtargetArgs = arguments.Where(x => x.Type == "robtarget");
            if (!queryGetRobtargetArgs.Any())
            {
                return Translation.GetString("NoRobtargetArg", "No arguments of type 'robtarget' exists!");
            }
            // Valid instructions have one or two robtarget arguments: zero gives the first
            // message, three or more the second.
            if (queryGetRobtargetArgs.Count() > 2)
            {
                return Translation.GetString("TooManyRobtargetArgs", "More than two arguments of type 'robtarget' exist!");
            }
            return null;
        }
    }
}
