/*
 * Shows the optional arguments of one selected dispense instruction in a side panel and lets the
 * user edit them. SetController subscribes to the controller's ModelUpdated event. On selection,
 * program, execute or undo changes, RapidProgram_Update first commits any pending textbox edit,
 * then fills the controls through SetControls or hides the panel through Clear. Each accepted
 * edit, whether from Return, focus loss or a bead choice, is sent to the controller as a
 * SetDispenseInstrOptionalArgCommand. The bead button edits local bead data through a command, or
 * a global variable in the robot system file that is saved only after a Yes/No warning.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    public partial class DispenseInstructionView : UserControl
    {
        /// <summary>
        /// Instruction currently shown. It is kept when the selection is not exactly one dispense
        /// instruction and dropped when the active program changes.
        /// </summary>
        private DispenseInstruction _dispenseInstruction;
        private DrawableController _controller;
        private ShopFloorEditorForm _shopFloorEditorForm;
        /// <summary>
        /// Program of the shown instruction. Each update compares it with the controller's program
        /// to detect a program switch.
        /// </summary>
        private RapidProgram _rapidProgram;
        /// <summary>
        /// Textbox whose text changed since the last commit or cancel, or null. Programmatic fills
        /// do not set it because SetTextBoxAdditionalArg detaches TextChanged while writing.
        /// </summary>
        private TextBox _textBoxAdditionalArgEdited;
        /// <summary>
        /// Separate from the designer's ttDispenseInstruction: Clear removes this one's tips, while
        /// the bead button tooltip lives on the designer instance.
        /// </summary>
        private ToolTip _toolTip = new ToolTip();

        public DispenseInstructionView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Sets values.
        /// </summary>
        /// <param name="controller">Drawable window controller.</param>
        /// <param name="shopFloorEditorForm">The ShopFloorEditorForm.</param>
        internal void SetController(DrawableController controller, ShopFloorEditorForm shopFloorEditorForm)
        {
            // This must run before any event arrives, since every handler dereferences
            // _controller. Each call adds one more ModelUpdated subscription.
            _controller = controller;
            _shopFloorEditorForm = shopFloorEditorForm;

            _controller.ModelUpdated += _controller_ModelUpdated;
            _rapidProgram = _controller.RapidProgram;
        }

        internal void OnTranslation()
        {
            // Reapplied on every SetControls, so the tooltip follows the current translation. The
            // second argument is the fallback text.
            ttDispenseInstruction.SetToolTip(btnEditBead, Translation.GetString("ttOpenBeaddataEditor", "Open beaddata editor..."));
        }

        internal void UpdateUAS()
        {
            // Disables the whole group box, nested parameters included, when the static edit flag
            // is false.
            gbDispenseInstruction.Enabled = ShopFloorEditorForm.UAS_EditProcessData;
        }

        private void _controller_ModelUpdated(object sender, DrawableControllerEventArgs e)
        {
            // Any other reason is ignored, so the panel refreshes only for these four.
            if (e.Reason == DrawableControllerReason.SelectionChanged ||
                e.Reason == DrawableControllerReason.ProgramSelected ||
                e.Reason == DrawableControllerReason.Execute ||
                e.Reason == DrawableControllerReason.Undo)
            {
                RapidProgram_Update();
            }
        }

        private void RapidProgram_Update()
        {
            // The pending edit is committed while _dispenseInstruction and _rapidProgram still
            // point to the old instruction. Committing after the reassignment below would write
            // the old text into the newly selected instruction.
            UpdatePendingChanges();

            // An instruction of another program than the active one is dropped, as if none was shown.
            if (_rapidProgram != _controller.RapidProgram) _dispenseInstruction = null;

            _rapidProgram = _controller.RapidProgram;

            // Unless exactly one dispense instruction is selected, the panel keeps showing the
            // last one of the active program. It is cleared only if none is shown.
            if (_rapidProgram.SelectedStatus.SelectedDispenseInstructions.Count != 1)
            {
                if (_dispenseInstruction == null)
                {
                    Clear();
                }

                return;
            }

            // With a count of exactly 1 this is that instruction. The null branch covers a null
            // entry in the collection.
            _dispenseInstruction = _rapidProgram.SelectedStatus.SelectedDispenseInstructions.FirstOrDefault();

            if (_dispenseInstruction != null)
            {
                SetControls();
            }
            else
            {
                Clear();
            }
        }

        /// <summary>
        /// Update if there's pending changes in the textbox.
        /// </summary>
        internal void UpdatePendingChanges()
        {
            if (_textBoxAdditionalArgEdited != null)
            {
                UpdateAdditionalArg(_textBoxAdditionalArgEdited);
            }
        }

        private void SetControls()
        {
            // The control work runs inside the delegate, which reads _dispenseInstruction and
            // _rapidProgram when it executes, not when SetControls is called.
            this.BeginInvokeCheckDisposed(delegate
            {
                OnTranslation();

                Visible = true;
                errorProvider.Clear();

                tbRoutine.Text = _controller.GetRoutineName();
                // The items are rebuilt for every instruction, because the program's bead list and
                // the current bead can differ each time.
                cbBead.Items.Clear();

                if (_dispenseInstruction.BeadData != null)
                {
                    var selectedBead = _dispenseInstruction.BeadData.Name;

                    // "None" stands for an empty bead argument. cbBead_SelectionChangeCommitted
                    // maps it back to an empty string.
                    cbBead.Items.Add("None");
                    cbBead.Items.AddRange(_rapidProgram.BeadData.ToArray());

                    // Case-insensitive lookup of the current bead among the program's bead names.
                    // It returns -1 when the name is not there.
                    var index = _rapidProgram.BeadData.FindIndex(s => s.Equals(selectedBead, StringComparison.InvariantCultureIgnoreCase));

                    // An empty name selects "None". A name such as "b9" that is missing from the
                    // program list and not inline is appended so it can still be selected.
                    if (selectedBead.Equals(String.Empty)) selectedBead = "None";
                    else if (index == -1 && !_dispenseInstruction.BeadData.Inline) cbBead.Items.Add(selectedBead);

                    cbBead.SelectedItem = selectedBead;

                    lbBead.Visible = cbBead.Visible = btnEditBead.Visible = true;

                    // Enabled for editable bead data, or for read-only bead data that has a
                    // same-named variable in the robot motion data. Either way the edit flag must
                    // also be true.
                    btnEditBead.Enabled = (!_dispenseInstruction.BeadData.ReadOnly || _shopFloorEditorForm.RobotMotionData.GetVariable(_dispenseInstruction.BeadData.Name) != null)
                                          && ShopFloorEditorForm.UAS_EditProcessData;
                }
                else
                {
                    lbBead.Visible = cbBead.Visible = btnEditBead.Visible = false;
                }

                // Each label and textbox pair is visible only when the instruction carries that
                // argument, that is, when it is non-null.
                lblPrePressure.Visible = tbPrePressure.Visible = _dispenseInstruction.PrePressure != null;
                lblNeedleNo.Visible = tbNeedleNo.Visible = _dispenseInstruction.NeedleNo != null;
                lblFilterNo.Visible = tbFilterNo.Visible = _dispenseInstruction.FilterNo != null;

                lblFillAmount.Visible = tbFillAmount.Visible = _dispenseInstruction.FillAmount != null;
                lblFillLevel.Visible = tbFillLevel.Visible = _dispenseInstruction.FillLevel != null;

                // The name prefix decides which boxes are filled and how tall the group is. At a
                // DpiFactor of 1.5, 143 becomes 214 and 83 becomes 124 after truncation.
                if(_dispenseInstruction.Instruction.Name.StartsWith("PrepareBead"))
                {
                    SetTextBoxAdditionalArg(tbPrePressure, _dispenseInstruction.PrePressure);
                    SetTextBoxAdditionalArg(tbNeedleNo, _dispenseInstruction.NeedleNo);
                    SetTextBoxAdditionalArg(tbFilterNo, _dispenseInstruction.FilterNo);
                    gbParameters.Size = new Size(gbParameters.Size.Width, (int)(143 * _shopFloorEditorForm.DpiFactor));
                }
                else if (_dispenseInstruction.Instruction.Name.StartsWith("ForceFill"))
                {
                    SetTextBoxAdditionalArg(tbFillAmount, _dispenseInstruction.FillAmount);
                    SetTextBoxAdditionalArg(tbFillLevel, _dispenseInstruction.FillLevel);
                    // FillAmount and FillLevel exclude each other: each box is editable only while
                    // the other argument is empty. For example, FillLevel "5" disables
                    // tbFillAmount.
                    tbFillAmount.Enabled = _dispenseInstruction.FillLevel.Equals(String.Empty);
                    tbFillLevel.Enabled = _dispenseInstruction.FillAmount.Equals(String.Empty);
                    gbParameters.Size = new Size(gbParameters.Size.Width, (int)(83 * _shopFloorEditorForm.DpiFactor));
                }

                errorProvider.Clear();
            });
        }

        internal void Clear()
        {
            this.BeginInvokeCheckDisposed(delegate
            {
                // Only the tooltips, the routine box and visibility are reset. The other controls
                // keep their content until the next SetControls.
                _toolTip.RemoveAll();
                tbRoutine.Text = string.Empty;
                tbRoutine.ReadOnly = true;
                Visible = false;
            });
        }

        private void cbBead_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // The current choice is compared with the instruction's Bead argument, so re-picking
            // the same bead executes no command.
            String selectedBead=cbBead.SelectedItem.ToString();

            if (selectedBead.Equals("None")) selectedBead = String.Empty;

            if (_dispenseInstruction != null && selectedBead!=_dispenseInstruction.GetArgumentText("Bead"))
            {
                // The change goes through the controller's Execute rather than writing to the
                // instruction directly.
                _controller.Execute(new SetDispenseInstrOptionalArgCommand(_dispenseInstruction, _rapidProgram, "Bead", selectedBead));
            }
        }

        private void btnEditBead_Click(Object sender, EventArgs e)
        {
            // rmd and variable stay null for editable bead data. Later, a non-null variable
            // selects the global-variable path.
            RobotMotionData rmd = null;
            BeadData beadData = _dispenseInstruction.BeadData;
            String variableName = beadData.Name;
            Variable variable = null;

            // Change caption text if read-only
            String caption = Translation.GetString("LocalBeadDataHeader", "Local beaddata: {0}");

            // For read-only bead data the system file is reloaded and searched for a variable with
            // the bead's name. If found, the variable's value replaces the local bead data. If
            // not, an error is logged and no dialog opens.
            if (beadData.ReadOnly)
            {
                rmd = _shopFloorEditorForm.RobotMotionData;
                rmd.Reload();
                variable = rmd.GetVariable(variableName);

                if (variable != null)
                {
                    caption = Translation.GetString("GlobalBeadDataHeader", "Global beaddata: {0}");
                    beadData = new BeadData(variableName, variable.Value.ToString(), false, true) ;
                }
                else
                {
                    String errMessage = Translation.GetString("BeadDataNotFound", "Beaddata variable '{0}' not found in robot system file '{1}'");
                    Logger.Operator.LogErrorMessage(true, Translation.GetString("ShopFloorEditor"), String.Format(errMessage, variableName, rmd.Filename));
                    return;
                }
            }

            // The counts must match because the loop below pairs definitions and bead record items
            // by position.
            if (_shopFloorEditorForm.BeadDataDef.RecordItems.Count != beadData.RecordItems.Count)
            {
                String errMessage = Translation.GetString("BeadDataNumberMismatchText", "Number of record items in beaddata definition (SFE_Settings.xml) does not match the parser configuration");
                Logger.Operator.LogErrorMessage(true, Translation.GetString("ShopFloorEditor"), errMessage);
                return;
            }

            var viewModels = new List<BeadDataRecordItemViewModel>();

            foreach (var recordItemDef in _shopFloorEditorForm.BeadDataDef.RecordItems)
            {
                // The position pairs this definition with the bead record item at the same index.
                // It must also have the same type, or the editor aborts.
                var index = _shopFloorEditorForm.BeadDataDef.RecordItems.IndexOf(recordItemDef);

                if (!recordItemDef.Type.Equals(beadData.RecordItems[index].Type))
                {
                    String errMessage = Translation.GetString("BeadDataTypeMismatchText", "Record item type in beaddata definition (SFE_Settings.xml) does not match the parser configuration");
                    Logger.Operator.LogErrorMessage(true, Translation.GetString("ShopFloorEditor"), errMessage);
                    return;
                }

                viewModels.Add(new BeadDataRecordItemViewModel(
                    recordItemDef.DisplayName,
                    beadData.RecordItems[index].Value,
                    recordItemDef.Type,
                    recordItemDef.Editable));
            }

            var dialog = new BeadDataEditorDialog(String.Format(caption, variableName));
            dialog.Translate();
            dialog.DataContext = viewModels;
            // Clicks on the graphical view are blocked while the modal dialog is open. The early
            // returns above happen before this line, so they never leave clicks blocked.
            _controller.GraphicalViewClickAllowed = false;

            if (dialog.ShowDialog() == true)
            {
                // Values are copied back by position, which works because the view models were
                // built in record item order.
                foreach(var viewModel in viewModels)
                {
                    var index = viewModels.IndexOf(viewModel);
                    beadData.RecordItems[index].Value = viewModel.Value;
                }

                // Local bead data changes through a controller command. A global variable is
                // written to the system file instead, and the warning states that undo is not
                // supported there.
                if (variable == null)
                {
                    _controller.Execute(new EditBeadDataRecordItemCommand(_rapidProgram, beadData));
                }
                else
                {
                    if (rmd.EditBeadDataRecordItem(beadData))
                    {
                        String warningText = Translation.GetString("BeadDataSaveWarning", "Modification of bead data will influence on global beaddata variable");
                        // The bead data's string form, in quotes, is shown in both the warning and
                        // the log.
                        String variableData = String.Format("'{0}'", beadData);
                        
                        // The file is saved and the change logged only when the user answers Yes.
                        if (ShowSaveOnSysFileWarning(warningText, variableName, rmd.Filename, variableData) == DialogResult.Yes)
                        {
                            rmd.Save();
                            String infoText = Translation.GetString("InfoBeadDataChanged", "Beaddata variable '{0}' in robot system file '{1}' is modified. New values are '{2}'");
                            Logger.Operator.LogInformationMessage(Translation.GetString("ShopFloorEditor"),
                                String.Format(infoText, variableName, rmd.Filename, variableData));
                        }
                    }
                    else
                    {
                        String errMessage = Translation.GetString("BeadDataNotChanged", "Edit of beaddata variable '{0}' in robot system file '{1}' failed");
                        Logger.Operator.LogErrorMessage(true, Translation.GetString("ShopFloorEditor"), String.Format(errMessage, variableName, rmd.Filename));     
                    }
                }
            }

            _controller.GraphicalViewClickAllowed = true;
        }

        private DialogResult ShowSaveOnSysFileWarning(String text, String variableName, String filename, String variableData)
        {
            // The placeholders {0} to {3} receive text, variableName, filename and variableData in
            // that order.
            String messageText = Translation.GetString("SaveOnSysFileWarningText", "{0} '{1}' located in robot system file '{2}'.\nNew variable data is {3}.\nUndo function is not supported.\nAre you sure you want to save?");
            String messageCaption = Translation.GetString("SaveOnSysFileWarningCaption", "Save data in robot system file");
            return MessageBox.Show(this, 
                String.Format(messageText, new object[] { text, variableName, filename, variableData }),
                messageCaption, 
                MessageBoxButtons.YesNo, 
                MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Update operational parameters.
        /// </summary>
        private void tbAdditionalArg_KeyDown(object sender, KeyEventArgs e)
        {
            var textBox = sender as TextBox;

            if (textBox == null) return;

            // Return commits the box and suppresses the key press. Escape drops the pending edit,
            // clears error icons and restores the instruction's current value without marking the
            // box as edited.
            switch (e.KeyCode)
            {
                case Keys.Return:
                    UpdateAdditionalArg(textBox);
                    e.SuppressKeyPress = true;
                    break;

                case Keys.Escape:
                    _textBoxAdditionalArgEdited = null;
                    errorProvider.Clear();
                    SetTextBoxAdditionalArg(textBox, _dispenseInstruction.GetArgumentText(GetAdditionalArgType(textBox)));
                    break;
            }
        }
        /// <summary>
        /// Update when textbox focus is lost.
        /// </summary>
        private void tbAdditionalArg_Leave(object sender, EventArgs e)
        {
            var textBox = sender as TextBox;

            if (textBox == null) return;

            // Commits the textbox being left whenever any edit is pending.
            if (_textBoxAdditionalArgEdited != null)
            {
                UpdateAdditionalArg(textBox);
            }
        }
        /// <summary>
        /// Update the value in the RapidCode.
        /// </summary>
        private void UpdateAdditionalArg(TextBox textBox)
        {
            // Cleared first, so a rejected value stops being pending. Its error icon stays until a
            // later commit, Escape or SetControls clears it.
            _textBoxAdditionalArgEdited = null;

            // Unchanged text, or no instruction shown, executes nothing.
            if (_dispenseInstruction == null || textBox.Text == _dispenseInstruction.GetArgumentText(GetAdditionalArgType(textBox))) return;

            // Float boxes accept a float or empty text; the others accept an int or empty text.
            // For example, "1.5" in tbNeedleNo fails int parsing and shows the format error, while
            // "" passes and clears the argument.
            if (textBox == tbPrePressure || textBox == tbFillAmount || textBox == tbFillLevel) // The textboxes that only accept floating point values
            {
                float number;
                if (!float.TryParse(textBox.Text, out number) && !textBox.Text.Equals(String.Empty))
                {
                    errorProvider.SetError(textBox, Translation.GetString("ValueNotANnumber", "Value is not a number!"));
                    return;
                }
            } else
            {
                int number;
                if (!int.TryParse(textBox.Text, out number) && !textBox.Text.Equals(String.Empty))
                {
                    errorProvider.SetError(textBox, Translation.GetString("WrongFormat", "Value has wrong format!"));
                    return;
                }
            }

            errorProvider.Clear();

            _controller.Execute(new SetDispenseInstrOptionalArgCommand(_dispenseInstruction, _rapidProgram, GetAdditionalArgType(textBox), textBox.Text));
        }

        /// <summary>
        /// The mapping relies on the designer Name strings, so renaming a textbox drops it to an
        /// empty argument name.
        /// </summary>
        private String GetAdditionalArgType(TextBox textBox)
        {
            switch(textBox.Name)
            {
                case "tbPrePressure":
                    return "PrePressure";
                case "tbNeedleNo":
                    return "NeedleNo";
                case "tbFilterNo":
                    return "FilterNo";
                case "tbFillAmount":
                    return "FillAmount";
                case "tbFillLevel":
                    return "FillLevel";
            }

            return String.Empty;
        }

        private void tbAdditionalArg_TextChanged(object sender, EventArgs e)
        {
            // Any user change marks this box as pending until it is committed or cancelled.
            _textBoxAdditionalArgEdited = sender as TextBox;
        }

        private void SetTextBoxAdditionalArg(TextBox textbox, String value)
        {
            //Set textbox text but avoid calling textchanged
            textbox.TextChanged -= tbAdditionalArg_TextChanged;
            // TextChanged is detached around the assignment so that filling from the instruction
            // does not mark the box as edited.
            textbox.Text=value;
            textbox.TextChanged += tbAdditionalArg_TextChanged;
        }

        private void tbAdditionalArg_KeyPress(object sender, KeyPressEventArgs e)
        {
            var textBox = sender as TextBox;

            if (textBox == null) return;

            // Digits and control characters always pass, and '.' passes only in the float boxes.
            // Ctrl+V arrives as a control character, so pasted text is not filtered here and is
            // checked by the parse in UpdateAdditionalArg.
            if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
            {
                if(textBox == tbPrePressure || textBox == tbFillAmount || textBox == tbFillLevel)
                {
                    if (e.KeyChar != '.') e.Handled = true;
                }
                else
                {
                    e.Handled = true;
                }
            }
        }
    }
}
