/*
 * Shows and edits the optional arguments shared by several selected dispense instructions, and
 * stays hidden unless more than one is selected. SetController subscribes to ModelUpdated. On a
 * selection, execute or undo update, any pending text edit is written first, the selection is
 * copied, and each argument row is shown only if every instruction has that argument and is filled
 * only if all values agree. Edits go to the controller as one CompoundCommand per change. The bead
 * button edits record items in a dialog and writes them through the controller or, for read-only
 * bead data, into the robot system file.
 */
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    /// <summary>
    /// Represents the view which displays the details of the selected DispenseInstructions.
    /// </summary>
    public class MultipleDispenseInstructionsView : UserControl
    {
    #region fields

        /// <summary>
        /// Taken from the head of the selection in RapidProgram_Update. Its argument values fill
        /// the text boxes when all selected values agree, and its BeadData drives the bead button
        /// state and the edit dialog.
        /// </summary>
        private DispenseInstruction _firstSelectedDispenseInstruction;
        /// <summary>
        /// Set by SetController and used by nearly every method, so SetController must run before
        /// any update or user event reaches this view.
        /// </summary>
        private DrawableController _controller;
        private ShopFloorEditorForm _shopFloorEditorForm;
        private RapidProgram _rapidProgram;
        /// <summary>
        /// Holds the text box whose text changed since it was last written, or null when no edit is
        /// pending. It is set by tbAdditionalArg_TextChanged and cleared by UpdateAdditionalArg and
        /// by Escape.
        /// </summary>
        private TextBox _textBoxAdditionalArgEdited;
        /// <summary>
        /// A copy of the selected instructions taken at the last update. UpdateAdditionalArg writes
        /// edits to these instructions, not to whatever is selected when the edit is written.
        /// </summary>
        private List<DispenseInstruction> _shownDispenseInstructions = new List<DispenseInstruction>();
        private ToolTip _toolTip = new ToolTip();

        #endregion


    #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MultipleDispenseInstructionsView"/> class.
        /// </summary>
        public MultipleDispenseInstructionsView()
        {
            InitializeComponent();
        }

        #endregion


    #region methods

        /// <summary>
        /// Sets the controller.
        /// </summary>
        /// <param name="controller">The controller to be used.</param>
        /// <param name="shopFloorEditorForm">Parent view of SFE.</param>
        internal void SetController(DrawableController controller, ShopFloorEditorForm shopFloorEditorForm)
        {
            // The controller, form and program are all needed by later handlers, so they are
            // stored before the ModelUpdated subscription can deliver an update.
            _controller = controller;
            _shopFloorEditorForm = shopFloorEditorForm;
            _controller.ModelUpdated += _controller_ModelUpdated;
            _rapidProgram = _controller.RapidProgram;
        }

        /// <summary>
        /// On translation, execute this method.  Can be used to translate UI strings.
        /// </summary>
        internal void OnTranslation()
        {
            // Re-applied at the start of each SetControls, so the tooltip follows the current
            // language.
            ttMDispenseInstructions.SetToolTip(this.btnEditBead, Translation.GetString("ttOpenBeaddataEditor", "Open beaddata editor..."));
        }

        internal void UpdateUAS()
        {
            // The static UAS_EditProcessData flag decides whether the whole group box, and so
            // every editor in it, accepts input.
            this.gbMDispenseInstructions.Enabled = ShopFloorEditorForm.UAS_EditProcessData;
        }

        #endregion


    #region event handling

        /// <summary>
        /// Update the UI according to the new selected drawable.
        /// </summary>
        private void _controller_ModelUpdated(object sender, DrawableControllerEventArgs e)
        {
            // Other update reasons leave the view unchanged. Only these three can change which
            // instructions are selected or their argument values.
            if (e.Reason == DrawableControllerReason.SelectionChanged ||
                e.Reason == DrawableControllerReason.Execute ||
                e.Reason == DrawableControllerReason.Undo)
            {
                RapidProgram_Update();
            }
        }

        #endregion


    #region private methods

        /// <summary>
        /// Update the UI according to the new selected drawable.
        /// </summary>
        private void RapidProgram_Update()
        {
            // Writes any half-finished text edit before _shownDispenseInstructions is replaced.
            // Doing it after the copy below would apply the typed value to the new selection
            // instead of the instructions it was typed for.
            UpdatePendingChanges();

            _rapidProgram = _controller.RapidProgram;
            // A new list is made so that later changes to the program's selection list do not
            // change the set that UpdateAdditionalArg edits.
            _shownDispenseInstructions = new List<DispenseInstruction>(_rapidProgram.SelectedStatus.SelectedDispenseInstructions);

            // With zero or one selected instruction this view hides itself. The copy above has
            // still been refreshed.
            if (_rapidProgram.SelectedStatus.SelectedDispenseInstructions.Count <= 1)
            {
                this.Clear();
                return;
            }

            List<DispenseInstruction> dispenseInstructions = _rapidProgram.SelectedStatus.SelectedDispenseInstructions;

            // Because the count is at least two here, this returns the first selected instruction
            // unless that list entry itself is null.
            _firstSelectedDispenseInstruction = dispenseInstructions.FirstOrDefault<DispenseInstruction>();

            if (_firstSelectedDispenseInstruction != null)
            {
                if (_rapidProgram.SelectedStatus.SelectedDispenseInstructions.Count > 1)
                {
                    this.SetControls();
                }
            }
            else
            {
                this.Clear();
            }
        }

        /// <summary>
        /// Update pending changes.
        /// </summary>
        internal void UpdatePendingChanges()
        {
            if (_textBoxAdditionalArgEdited != null)
            {
                UpdateAdditionalArg(_textBoxAdditionalArgEdited);
            }
        }

        /// <summary>
        /// Set the controls.
        /// </summary>
        private void SetControls()
        {
            // The whole refresh runs inside one delegate through BeginInvokeCheckDisposed. It
            // reads the selection from _rapidProgram again rather than taking it from the caller.
            this.BeginInvokeCheckDisposed(() =>
            {
                OnTranslation();
                this.Visible = true;
                this.errorProvider.Clear();
                this.tbRoutines.Text = _controller.GetRoutineName();
                this.ttMDispenseInstructions.SetToolTip(this.lblRoutines, this.tbRoutines.Text);
                List<DispenseInstruction> selectedDispenseInstructions = _rapidProgram.SelectedStatus.SelectedDispenseInstructions;
                // Counts the rows shown so far. Each visible row adds one, and it sets both the
                // vertical position of the next row and the group box height.
                int numberOfAdditionalArgs = 0;

                /* Bead */
                this.cbBead.Items.Clear();
                // "None" stands for an empty bead name. cbBead_SelectionChangeCommitted maps it
                // back to an empty string.
                this.cbBead.Items.Add("None");
                this.cbBead.Items.AddRange(_rapidProgram.BeadData.ToArray());
                // Lazy query, evaluated again by each Count call below. It keeps only instructions
                // that have BeadData.
                IEnumerable<string> beads = selectedDispenseInstructions.Where(x => x.BeadData != null).Select(x => x.BeadData.Name);

                // The bead row appears only when every selected instruction has BeadData. If even
                // one lacks it, the combo and edit button are hidden.
                if (beads.Count() > 0 && selectedDispenseInstructions.Count() == beads.Count())
                {
                    // Names are compared case-insensitively, so "Bead1" and "BEAD1" count as one
                    // shared bead.
                    IEnumerable<string> distinctBeads = beads.Distinct(StringComparer.OrdinalIgnoreCase);

                    if (distinctBeads.Count() == 1)
                    {
                        string selectedBead = distinctBeads.First();
                        // Finds the shared bead among the program's bead names, again ignoring
                        // case. A value of -1 means it is not in that list.
                        int index = _rapidProgram.BeadData.FindIndex(s => s.Equals(selectedBead, StringComparison.InvariantCultureIgnoreCase));

                        // An empty shared name is shown as the "None" item added above.
                        if (selectedBead.Equals(String.Empty))
                        {
                            selectedBead = "None";
                        }
                        else if (index == -1 && !_firstSelectedDispenseInstruction.BeadData.Inline)
                        {
                            //beaddata installed in pre-defined system. Value is not part of List<string> _rapidProgram.BeadData.
                            //Therefore, it should be displayed here.
                            this.cbBead.Items.Add(selectedBead);
                        }

                        // If none of the branches above put selectedBead in Items, setting
                        // SelectedItem leaves no item selected.
                        this.cbBead.SelectedItem = selectedBead;
                        //If ReadOnly we try to find corresponding global beaddata from robot system.
                        this.btnEditBead.Enabled = (_firstSelectedDispenseInstruction.BeadData.ReadOnly == false || _shopFloorEditorForm.RobotMotionData.GetVariable(selectedBead) != null) && ShopFloorEditorForm.UAS_EditProcessData;
                    }
                    else
                    {
                        // Beads differ across the selection. The combo stays visible with no item
                        // selected after the clear above, so picking one sets it for all, but
                        // there is nothing single to edit.
                        this.btnEditBead.Enabled = false;
                    }
                    this.lbBead.Visible = this.cbBead.Visible = this.btnEditBead.Visible = true;
                    // The bead row takes the first slot, so later text box rows are placed below
                    // it.
                    numberOfAdditionalArgs++;
                }
                else
                {
                    this.btnEditBead.Enabled = false;
                    this.lbBead.Visible = this.cbBead.Visible = this.btnEditBead.Visible = false;
                }

                /* PrePressure */
                IEnumerable<string> prePressures = selectedDispenseInstructions.Where(x => x.PrePressure != null).Select(x => x.PrePressure);

                // Shown only when no selected instruction has a null PrePressure. For example,
                // "1.5" and "1.5" fill the box with 1.5, while "1.5" and "2" show the box empty.
                if (selectedDispenseInstructions.Count() == prePressures.Count())
                {
                    IEnumerable<string> distinctPrePressures = prePressures.Distinct(StringComparer.OrdinalIgnoreCase);
                    string value = String.Empty;

                    if (distinctPrePressures.Count() == 1)
                    {
                        // All values agree, so the first instruction's value stands for the whole
                        // selection.
                        value = _firstSelectedDispenseInstruction.PrePressure;
                    }

                    // Passing numberOfAdditionalArgs by ref lets the helper move the row counter
                    // forward for the next row.
                    DrawAdditionalArgumentWithTextBox(this.lblPrePressure, this.tbPrePressure, value, ref numberOfAdditionalArgs);
                }
                else
                {
                    this.lblPrePressure.Visible = this.tbPrePressure.Visible = false;
                }

                /* NeedleNo */
                IEnumerable<string> needleNos = selectedDispenseInstructions.Where(x => x.NeedleNo != null).Select(x => x.NeedleNo);

                // Same rule as PrePressure: the row is shown only if every instruction has a
                // NeedleNo, and filled only if all are equal ignoring case.
                if (selectedDispenseInstructions.Count() == needleNos.Count())
                {
                    IEnumerable<string> distinctNeedleNos = needleNos.Distinct(StringComparer.OrdinalIgnoreCase);
                    string value = String.Empty;

                    if (distinctNeedleNos.Count() == 1)
                    {
                        value = _firstSelectedDispenseInstruction.NeedleNo;
                    }

                    DrawAdditionalArgumentWithTextBox(this.lblNeedleNo, this.tbNeedleNo, value, ref numberOfAdditionalArgs);
                }
                else
                {
                    this.lblNeedleNo.Visible = this.tbNeedleNo.Visible = false;
                }

                /* FilterNo */
                IEnumerable<string> filterNos = selectedDispenseInstructions.Where(x => x.FilterNo != null).Select(x => x.FilterNo);

                // Same rule for FilterNo: the row is shown only if no instruction has a null
                // FilterNo.
                if (selectedDispenseInstructions.Count() == filterNos.Count())
                {
                    IEnumerable<string> distinctFilterNos = filterNos.Distinct(StringComparer.OrdinalIgnoreCase);
                    string value = String.Empty;

                    if (distinctFilterNos.Count() == 1)
                    {
                        value = _firstSelectedDispenseInstruction.FilterNo;
                    }

                    DrawAdditionalArgumentWithTextBox(this.lblFilterNo, this.tbFilterNo, value, ref numberOfAdditionalArgs);
                }
                else
                {
                    this.lblFilterNo.Visible = this.tbFilterNo.Visible = false;
                }

                /* FillLevel and FillAmount */
                IEnumerable<string> fillAmounts = selectedDispenseInstructions.Where(x => x.FillAmount != null).Select(x => x.FillAmount);
                IEnumerable<string> fillLevels = selectedDispenseInstructions.Where(x => x.FillLevel != null).Select(x => x.FillLevel);

                // FillAmount and FillLevel are shown or hidden as a pair, and only when every
                // instruction has both.
                if (selectedDispenseInstructions.Count() == fillAmounts.Count() && selectedDispenseInstructions.Count() == fillLevels.Count())
                {
                    IEnumerable<string> distinctFillAmounts = fillAmounts.Distinct(StringComparer.OrdinalIgnoreCase);
                    IEnumerable<string> distinctFillLevel = fillLevels.Distinct(StringComparer.OrdinalIgnoreCase);

                    // Both boxes start disabled. Each can be enabled only by an agreed, empty
                    // value in the other box.
                    this.tbFillAmount.Enabled = this.tbFillLevel.Enabled = false;
                    string value = String.Empty;

                    if (distinctFillAmounts.Count() == 1)
                    {
                        value = _firstSelectedDispenseInstruction.FillAmount;
                        // FillLevel becomes editable only when all FillAmount values agree and are
                        // empty. For example, FillAmount "" on every instruction enables
                        // FillLevel, but "10" or mixed values keep it locked.
                        this.tbFillLevel.Enabled = (value.Equals(String.Empty));
                    }

                    DrawAdditionalArgumentWithTextBox(this.lblFillAmount, this.tbFillAmount, value, ref numberOfAdditionalArgs);

                    value = String.Empty;

                    if (distinctFillLevel.Count() == 1)
                    {
                        value = _firstSelectedDispenseInstruction.FillLevel;
                        // In the same way, FillAmount is editable only when all FillLevel values
                        // agree on an empty string.
                        this.tbFillAmount.Enabled = (value.Equals(String.Empty));
                    }

                    DrawAdditionalArgumentWithTextBox(this.lblFillLevel, this.tbFillLevel, value, ref numberOfAdditionalArgs);
                }
                else
                {
                    this.lblFillAmount.Visible = this.tbFillAmount.Visible = false;
                    this.lblFillLevel.Visible = this.tbFillLevel.Visible = false;
                }

                //Size and visibility
                this.gbParameters.Size = new Size(this.gbParameters.Size.Width, (int)((23 + 30 * numberOfAdditionalArgs) * _shopFloorEditorForm.DpiFactor));
                // With no row shown, the parameters box is hidden rather than left as an empty
                // frame.
                this.gbParameters.Visible = (numberOfAdditionalArgs == 0) ? false : true;

                // Cleared again at the end, because filling the text boxes above may run in the
                // same pass as error handling.
                this.errorProvider.Clear();
            });
        }

        /// <summary>
        /// Initialize label and textbox of additional argument.
        /// </summary>
        /// <param name="label">Label</param>
        /// <param name="textbox">Textbox</param>
        /// <param name="value">Value</param>
        /// <param name="numberOfAdditionalArgs">Current number of additional arguments</param>
        /// <returns>Updated number of additional arguments</returns>
        private int DrawAdditionalArgumentWithTextBox(Label label, TextBox textbox, string value, ref int numberOfAdditionalArgs)
        {
            // Rows are stacked at 30-pixel steps, with labels 4 pixels lower than text boxes. For
            // example, the second row (n = 1) puts the label at y = 55 and the box at y = 51 at
            // DPI factor 1.0.
            label.Location = new Point(label.Location.X, (int)((25 + 30 * numberOfAdditionalArgs) * _shopFloorEditorForm.DpiFactor));
            textbox.Location = new Point(textbox.Location.X, (int)((21 + 30 * numberOfAdditionalArgs) * _shopFloorEditorForm.DpiFactor));
            label.Visible = textbox.Visible = true;

            // Goes through SetTextBoxAdditionalArg, so filling the box is not taken as a user
            // edit.
            SetTextBoxAdditionalArg(textbox, value);

            // The postfix increment advances the caller's counter through the ref parameter. The
            // value returned is the count before the increment, and the callers here ignore it.
            return numberOfAdditionalArgs++;
        }

        /// <summary>
        /// Clear the view of all its instructions.
        /// </summary>
        internal void Clear()
        {
            this.BeginInvokeCheckDisposed(() =>
            {
                // Removes every tooltip on _toolTip. The tooltips set elsewhere in this view are
                // on ttMDispenseInstructions.
                this._toolTip.RemoveAll();
                this.tbRoutines.Text = String.Empty;
                this.tbRoutines.ReadOnly = true;
                this.Visible = false;
            });
        }

        /// <summary>
        /// Handle ComboBox SelectionChangeCommitted event.
        /// </summary>
        private void cbBead_SelectionChangeCommitted(object sender, EventArgs e)
        {
            List<Command> commands = new List<Command>();
            // Items are strings, either "None" or the bead names added in SetControls, so ToString
            // gives the name itself.
            string selectedBead = cbBead.SelectedItem.ToString();

            if (selectedBead.Equals("None"))
            {
                selectedBead = String.Empty;
            }

            // Uses the program's current selection. The text box path uses the
            // _shownDispenseInstructions copy instead.
            foreach (DispenseInstruction di in _rapidProgram.SelectedStatus.SelectedDispenseInstructions)
            {
                commands.Add(new SetDispenseInstrOptionalArgCommand(di, _rapidProgram, "Bead", selectedBead));
            }

            // All instructions are changed through one CompoundCommand run by the controller,
            // which in turn raises ModelUpdated with Execute and refreshes this view.
            _controller.Execute(new CompoundCommand(commands));
        }

        /// <summary>
        /// Handle Button Click event.
        /// </summary>
        private void btnEditBead_Click(object sender, EventArgs e)
        {
            RobotMotionData rsf = null;
            // This is the first selected instruction's bead. When several beads are selected the
            // button is disabled, so it stands for the bead shared by the whole selection.
            BeadData beadData = _firstSelectedDispenseInstruction.BeadData;
            string beadDataName = beadData.Name;
            Variable pv = null;
            string dialogHeader = Translation.GetString("LocalBeadDataHeader", "Local beaddata: {0}");

            //Read-only beaddata is looked up as global beaddata in the robot system.
            if (beadData.ReadOnly)
            {
                rsf = _shopFloorEditorForm.RobotMotionData;
                // Reloads the robot system data before the lookup, so the dialog shows the
                // variable's current value in that file.
                rsf.Reload();
                pv = rsf.GetVariable(beadDataName);

                if (pv != null)
                {
                    dialogHeader = Translation.GetString("GlobalBeadDataHeader", "Global beaddata: {0}");
                    //Now beadData is local no more. Update modified beaddata in local memory.
                    beadData = new BeadData(beadDataName, pv.Value.ToString(), false, true);
                }
                else
                {
                    string message = Translation.GetString("BeadDataNotFound", "Beaddata variable '{0}' not found in robot system file '{1}'");
                    Logger.Operator.LogErrorMessage(true, Translation.GetString("ShopFloorEditor"), String.Format(message, beadDataName, rsf.Filename));
                    // Stops without opening the dialog. GraphicalViewClickAllowed has not been
                    // changed yet, so no reset is needed.
                    return;
                }
            }

            // The definition from the form must have exactly as many record items as the bead,
            // because the two lists are paired by index below.
            if (_shopFloorEditorForm.BeadDataDef.RecordItems.Count != beadData.RecordItems.Count)
            {
                string message = Translation.GetString("BeadDataNumberMismatchText", "Number of record items in beaddata definition (SFE_Settings.xml) does not match the parser configuration");
                Logger.Operator.LogErrorMessage(true, Translation.GetString("ShopFloorEditor"), message);
                return;
            }

            List<BeadDataRecordItemViewModel> list = new List<BeadDataRecordItemViewModel>();
            foreach (RecordItem ri in _shopFloorEditorForm.BeadDataDef.RecordItems)
            {
                // Position of this item in the definition, used to find the matching bead record
                // item.
                int index = _shopFloorEditorForm.BeadDataDef.RecordItems.IndexOf(ri);
                //Type of RecordItem must be same in the order defined by Beaddata
                if (!ri.Type.Equals(beadData.RecordItems[index].Type))
                {
                    string message = Translation.GetString("BeadDataTypeMismatchText", "Record item type in beaddata definition (SFE_Settings.xml) does not match the parser configuration");
                    Logger.Operator.LogErrorMessage(true, Translation.GetString("ShopFloorEditor"), message);
                    return;
                }
                // The definition gives the display name, type and editable flag. The bead gives
                // the value.
                list.Add(new BeadDataRecordItemViewModel(ri.DisplayName, beadData.RecordItems[index].Value, ri.Type, ri.Editable));
            }

            BeadDataEditorDialog dialog = new BeadDataEditorDialog(String.Format(dialogHeader, beadDataName));
            dialog.Translate();
            dialog.DataContext = list;
            // Clicks in the graphical view are blocked while the modal dialog is open and allowed
            // again after it closes, whatever the result.
            _controller.GraphicalViewClickAllowed = false;
            // ShowDialog returns a nullable bool here, so only an explicit true writes the values
            // back. False or null discards them.
            if (dialog.ShowDialog() == true)
            {
                //Update beadData by list
                foreach (BeadDataRecordItemViewModel bdVM in list)
                {
                    // The view model list was built in the same order as the bead's record items,
                    // so a matching index reaches the matching item.
                    int index = list.IndexOf(bdVM);
                    beadData.RecordItems[index].Value = bdVM.Value;
                }

                // No robot variable was used, so the bead is local to the program and the change
                // goes through the controller as a command.
                if (pv == null)
                {
                    _controller.Execute(new EditBeadDataRecordItemCommand(_rapidProgram, beadData));
                }
                else if (rsf.EditBeadDataRecordItem(beadData))
                {
                    string message = Translation.GetString("BeadDataSaveWarning", "Modification of bead data will influence on global beaddata variable");
                    string variableInfo = String.Format("'{0}'", beadData.ToString());
                    if (ShowSaveOnSysFileWarning(message, beadDataName, rsf.Filename, variableInfo) == DialogResult.Yes)
                    {
                        rsf.Save();
                        string infoMessage = Translation.GetString("InfoBeadDataChanged", "Beaddata variable '{0}' in robot system file '{1}' is modified. New values are '{2}'");
                        Logger.Operator.LogInformationMessage(Translation.GetString("ShopFloorEditor"), String.Format(infoMessage, beadDataName, rsf.Filename, variableInfo));
                    }
                }
                else
                {
                    // Reached when EditBeadDataRecordItem returns false. The robot system file is
                    // not saved.
                    string message = Translation.GetString("BeadDataNotChanged", "Edit of beaddata variable '{0}' in robot system file '{1}' failed");
                    Logger.Operator.LogErrorMessage(true, Translation.GetString("ShopFloorEditor"), String.Format(message, beadDataName, rsf.Filename));
                }
            }
            _controller.GraphicalViewClickAllowed = true;
        }

        private DialogResult ShowSaveOnSysFileWarning(string text, string variableName, string filename, string variableData)
        {
            string message = Translation.GetString("SaveOnSysFileWarningText", "{0} '{1}' located in robot system file '{2}'.\nNew variable data is {3}.\nUndo function is not supported.\nAre you sure you want to save?");
            string caption = Translation.GetString("SaveOnSysFileWarningCaption", "Save data in robot system file");
            // Fills the four placeholders with the lead text, variable name, file name and new
            // data, and asks Yes or No with this view as owner.
            return MessageBox.Show(this, String.Format(message, text, variableName, filename, variableData), caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Handle textbox of additional argument KeyDown event.
        /// </summary>
        private void tbAdditionalArg_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;

            if (tb != null)
            {
                switch (e.KeyCode)
                {
                    // Enter writes the edit at once. SuppressKeyPress keeps the key out of the
                    // text box.
                    case Keys.Return:
                        UpdateAdditionalArg(tb);
                        e.SuppressKeyPress = true;
                        break;
                    case Keys.Escape:
                        // Escape drops the pending edit and any error icon, then shows the first
                        // selected instruction's value again without marking it as an edit.
                        _textBoxAdditionalArgEdited = null;
                        errorProvider.Clear();
                        SetTextBoxAdditionalArg(tb, _rapidProgram.SelectedStatus.SelectedDispenseInstructions.FirstOrDefault<DispenseInstruction>().GetArgumentText(GetAdditionalArgType(tb)));
                        break;
                }
            }
        }


        /// <summary>
        /// Handle textbox of additional argument Leave event.
        /// </summary>
        private void tbAdditionalArg_Leave(object sender, EventArgs e)
        {
            TextBox tb = sender as TextBox;

            // Leaving the box writes only if an edit is pending. Simply tabbing through an
            // unchanged box sends no command.
            if (tb != null && _textBoxAdditionalArgEdited != null)
            {
                UpdateAdditionalArg(tb);
            }
        }

        /// <summary>
        /// Update additional arg.
        /// </summary>
        /// <param name="textBox">The textBox to be handled.</param>
        private void UpdateAdditionalArg(TextBox textBox)
        {
            // Cleared before validation, so invalid input is not retried on the next Leave or
            // selection change. The error icon and typed text stay until the next edit or refresh.
            _textBoxAdditionalArgEdited = null;
            List<Command> commands = new List<Command>();

            // PrePressure, FillAmount and FillLevel take decimal values. NeedleNo and FilterNo
            // take whole numbers.
            if (textBox == tbPrePressure || textBox == tbFillAmount || textBox == tbFillLevel)
            {
                //Only allow float value
                float value;
                // An empty text passes validation and is sent as an empty argument value. Any
                // other text must parse in full.
                if (!Single.TryParse(textBox.Text, out value) && !textBox.Text.Equals(String.Empty))
                {
                    errorProvider.SetError(textBox, Translation.GetString("ValueNotANnumber", "Value is not a number!"));
                    return;
                }
            }
            else
            {
                //Only allow int value
                int value;
                if (!Int32.TryParse(textBox.Text, out value) && !textBox.Text.Equals(String.Empty))
                {
                    errorProvider.SetError(textBox, Translation.GetString("WrongFormat", "Value has wrong format!"));
                    return;
                }
            }

            // Works on the copy taken at the last refresh, so text typed before a selection change
            // goes to the instructions that were shown.
            foreach (DispenseInstruction di in _shownDispenseInstructions)
            {
                // Skips instructions that already hold this exact text. For example, with values
                // "2", "2" and "3" and the text "3", only the first two get a command.
                if (textBox.Text != di.GetArgumentText(GetAdditionalArgType(textBox)))
                {
                    commands.Add(new SetDispenseInstrOptionalArgCommand(di, _rapidProgram, GetAdditionalArgType(textBox), textBox.Text));
                }
            }

            errorProvider.Clear();

            // When nothing differs, no command runs, so no model update or refresh is raised.
            if (commands.Any())
            {
                _controller.Execute(new CompoundCommand(commands));
            }
        }

        /// <summary>
        /// Get the additional argument type of the given textbox.
        /// </summary>
        /// <param name="textBox">The textbox to be handled.</param>
        /// <returns>The additional argument type.</returns>
        private string GetAdditionalArgType(TextBox textBox)
        {
            // Maps a text box to the argument name used by GetArgumentText and
            // SetDispenseInstrOptionalArgCommand, based on the control's Name. An unknown box
            // gives an empty string.
            switch (textBox.Name)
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
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Handle textbox of additional argument TextChanged event.
        /// </summary>
        private void tbAdditionalArg_TextChanged(object sender, EventArgs e)
        {
            // Any change from the user marks this box as pending. Text set in code goes through
            // SetTextBoxAdditionalArg and does not reach here.
            _textBoxAdditionalArgEdited = sender as TextBox;
        }

        /// <summary>
        /// Set the given textbox with given value.
        /// </summary>
        /// <param name="textbox">The textbox to be set</param>
        /// <param name="value">The value to be set</param>
        private void SetTextBoxAdditionalArg(TextBox textbox, string value)
        {
            // The handler is detached while Text is assigned, so filling the box from the model
            // does not mark it edited. Otherwise the next Leave or refresh would send the
            // displayed value back as a change.
            textbox.TextChanged -= new EventHandler(tbAdditionalArg_TextChanged);
            textbox.Text = value;
            textbox.TextChanged += new EventHandler(tbAdditionalArg_TextChanged);
        }

        /// <summary>
        /// Handle tbAdditionalArg KeyPress event
        /// </summary>
        private void tbAdditionalArg_KeyPress(object sender, KeyPressEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            if (textBox != null)
            {
                // Digits and control characters such as backspace always pass. Any other character
                // is blocked, except '.' in the decimal boxes.
                if (!Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar))
                {
                    if (textBox == tbPrePressure || textBox == tbFillAmount || textBox == tbFillLevel)
                    {
                        if (e.KeyChar != '.')
                            e.Handled = true;
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components holds the error provider and tooltip created by the designer, so they are
            // disposed with the view.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.gbMDispenseInstructions = new System.Windows.Forms.GroupBox();
            this.lblRoutines = new System.Windows.Forms.Label();
            this.tbRoutines = new System.Windows.Forms.TextBox();
            this.gbParameters = new System.Windows.Forms.GroupBox();
            this.tbPrePressure = new System.Windows.Forms.TextBox();
            this.tbNeedleNo = new System.Windows.Forms.TextBox();
            this.tbFillLevel = new System.Windows.Forms.TextBox();
            this.lblPrePressure = new System.Windows.Forms.Label();
            this.tbFilterNo = new System.Windows.Forms.TextBox();
            this.lblNeedleNo = new System.Windows.Forms.Label();
            this.lblFilterNo = new System.Windows.Forms.Label();
            this.lbBead = new System.Windows.Forms.Label();
            this.btnEditBead = new System.Windows.Forms.Button();
            this.cbBead = new System.Windows.Forms.ComboBox();
            this.lblFillAmount = new System.Windows.Forms.Label();
            this.lblFillLevel = new System.Windows.Forms.Label();
            this.tbFillAmount = new System.Windows.Forms.TextBox();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.ttMDispenseInstructions = new System.Windows.Forms.ToolTip(this.components);
            this.gbMDispenseInstructions.SuspendLayout();
            this.gbParameters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // gbMDispenseInstructions
            // 
            this.gbMDispenseInstructions.Controls.Add(this.lblRoutines);
            this.gbMDispenseInstructions.Controls.Add(this.tbRoutines);
            this.gbMDispenseInstructions.Controls.Add(this.gbParameters);
            this.gbMDispenseInstructions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbMDispenseInstructions.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbMDispenseInstructions.Location = new System.Drawing.Point(0, 0);
            this.gbMDispenseInstructions.Name = "gbMDispenseInstructions";
            this.gbMDispenseInstructions.Size = new System.Drawing.Size(190, 864);
            this.gbMDispenseInstructions.TabIndex = 0;
            this.gbMDispenseInstructions.TabStop = false;
            this.gbMDispenseInstructions.Text = "Multiple Dispense Instruction";
            // 
            // lblRoutines
            // 
            this.lblRoutines.AutoSize = true;
            this.lblRoutines.Location = new System.Drawing.Point(6, 33);
            this.lblRoutines.Name = "lblRoutines";
            this.lblRoutines.Size = new System.Drawing.Size(61, 17);
            this.lblRoutines.TabIndex = 0;
            this.lblRoutines.Text = "Routines:";
            // 
            // tbRoutines
            // 
            this.tbRoutines.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbRoutines.Enabled = false;
            this.tbRoutines.Location = new System.Drawing.Point(70, 30);
            this.tbRoutines.Name = "tbRoutines";
            this.tbRoutines.ReadOnly = true;
            this.tbRoutines.Size = new System.Drawing.Size(101, 25);
            this.tbRoutines.TabIndex = 0;
            this.tbRoutines.TabStop = false;
            // 
            // gbParameters
            // 
            this.gbParameters.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbParameters.Controls.Add(this.tbPrePressure);
            this.gbParameters.Controls.Add(this.tbNeedleNo);
            this.gbParameters.Controls.Add(this.tbFillLevel);
            this.gbParameters.Controls.Add(this.lblPrePressure);
            this.gbParameters.Controls.Add(this.tbFilterNo);
            this.gbParameters.Controls.Add(this.lblNeedleNo);
            this.gbParameters.Controls.Add(this.lblFilterNo);
            this.gbParameters.Controls.Add(this.lbBead);
            this.gbParameters.Controls.Add(this.btnEditBead);
            this.gbParameters.Controls.Add(this.cbBead);
            this.gbParameters.Controls.Add(this.lblFillAmount);
            this.gbParameters.Controls.Add(this.lblFillLevel);
            this.gbParameters.Controls.Add(this.tbFillAmount);
            this.gbParameters.Location = new System.Drawing.Point(5, 61);
            this.gbParameters.Name = "gbParameters";
            this.gbParameters.Size = new System.Drawing.Size(180, 183);
            this.gbParameters.TabIndex = 1;
            this.gbParameters.TabStop = false;
            this.gbParameters.Text = "Parameters";
            // 
            // tbPrePressure
            // 
            this.tbPrePressure.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbPrePressure.BackColor = System.Drawing.SystemColors.Window;
            this.tbPrePressure.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.tbPrePressure.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbPrePressure.Location = new System.Drawing.Point(100, 51);
            this.tbPrePressure.Name = "tbPrePressure";
            this.tbPrePressure.Size = new System.Drawing.Size(64, 25);
            this.tbPrePressure.TabIndex = 3;
            this.tbPrePressure.Tag = "";
            this.tbPrePressure.WordWrap = false;
            this.tbPrePressure.TextChanged += new System.EventHandler(this.tbAdditionalArg_TextChanged);
            this.tbPrePressure.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbAdditionalArg_KeyDown);
            this.tbPrePressure.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbAdditionalArg_KeyPress);
            this.tbPrePressure.Leave += new System.EventHandler(this.tbAdditionalArg_Leave);
            // 
            // tbNeedleNo
            // 
            this.tbNeedleNo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbNeedleNo.BackColor = System.Drawing.SystemColors.Window;
            this.tbNeedleNo.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.tbNeedleNo.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbNeedleNo.Location = new System.Drawing.Point(100, 81);
            this.tbNeedleNo.Name = "tbNeedleNo";
            this.tbNeedleNo.Size = new System.Drawing.Size(64, 25);
            this.tbNeedleNo.TabIndex = 4;
            this.tbNeedleNo.Tag = "";
            this.tbNeedleNo.WordWrap = false;
            this.tbNeedleNo.TextChanged += new System.EventHandler(this.tbAdditionalArg_TextChanged);
            this.tbNeedleNo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbAdditionalArg_KeyDown);
            this.tbNeedleNo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbAdditionalArg_KeyPress);
            this.tbNeedleNo.Leave += new System.EventHandler(this.tbAdditionalArg_Leave);
            // 
            // tbFillLevel
            // 
            this.tbFillLevel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbFillLevel.BackColor = System.Drawing.SystemColors.Window;
            this.tbFillLevel.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.tbFillLevel.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbFillLevel.Location = new System.Drawing.Point(100, 51);
            this.tbFillLevel.Name = "tbFillLevel";
            this.tbFillLevel.Size = new System.Drawing.Size(64, 25);
            this.tbFillLevel.TabIndex = 7;
            this.tbFillLevel.Tag = "";
            this.tbFillLevel.WordWrap = false;
            this.tbFillLevel.TextChanged += new System.EventHandler(this.tbAdditionalArg_TextChanged);
            this.tbFillLevel.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbAdditionalArg_KeyDown);
            this.tbFillLevel.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbAdditionalArg_KeyPress);
            this.tbFillLevel.Leave += new System.EventHandler(this.tbAdditionalArg_Leave);
            // 
            // lblPrePressure
            // 
            this.lblPrePressure.AutoSize = true;
            this.lblPrePressure.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPrePressure.Location = new System.Drawing.Point(6, 55);
            this.lblPrePressure.Name = "lblPrePressure";
            this.lblPrePressure.Size = new System.Drawing.Size(80, 17);
            this.lblPrePressure.TabIndex = 0;
            this.lblPrePressure.Text = "PrePressure:";
            // 
            // tbFilterNo
            // 
            this.tbFilterNo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbFilterNo.BackColor = System.Drawing.SystemColors.Window;
            this.tbFilterNo.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.tbFilterNo.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbFilterNo.Location = new System.Drawing.Point(100, 111);
            this.tbFilterNo.Name = "tbFilterNo";
            this.tbFilterNo.Size = new System.Drawing.Size(64, 25);
            this.tbFilterNo.TabIndex = 5;
            this.tbFilterNo.Tag = "";
            this.tbFilterNo.WordWrap = false;
            this.tbFilterNo.TextChanged += new System.EventHandler(this.tbAdditionalArg_TextChanged);
            this.tbFilterNo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbAdditionalArg_KeyDown);
            this.tbFilterNo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbAdditionalArg_KeyPress);
            this.tbFilterNo.Leave += new System.EventHandler(this.tbAdditionalArg_Leave);
            // 
            // lblNeedleNo
            // 
            this.lblNeedleNo.AutoSize = true;
            this.lblNeedleNo.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNeedleNo.Location = new System.Drawing.Point(6, 85);
            this.lblNeedleNo.Name = "lblNeedleNo";
            this.lblNeedleNo.Size = new System.Drawing.Size(71, 17);
            this.lblNeedleNo.TabIndex = 0;
            this.lblNeedleNo.Text = "NeedleNo:";
            // 
            // lblFilterNo
            // 
            this.lblFilterNo.AutoSize = true;
            this.lblFilterNo.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFilterNo.Location = new System.Drawing.Point(6, 115);
            this.lblFilterNo.Name = "lblFilterNo";
            this.lblFilterNo.Size = new System.Drawing.Size(57, 17);
            this.lblFilterNo.TabIndex = 0;
            this.lblFilterNo.Text = "FilterNo:";
            // 
            // lbBead
            // 
            this.lbBead.AutoSize = true;
            this.lbBead.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbBead.Location = new System.Drawing.Point(6, 25);
            this.lbBead.Name = "lbBead";
            this.lbBead.Size = new System.Drawing.Size(40, 17);
            this.lbBead.TabIndex = 0;
            this.lbBead.Text = "Bead:";
            // 
            // btnEditBead
            // 
            this.btnEditBead.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEditBead.BackgroundImage = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor.Properties.Resources.greenLines;
            this.btnEditBead.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnEditBead.Location = new System.Drawing.Point(139, 20);
            this.btnEditBead.Name = "btnEditBead";
            this.btnEditBead.Size = new System.Drawing.Size(26, 26);
            this.btnEditBead.TabIndex = 2;
            this.btnEditBead.UseVisualStyleBackColor = true;
            this.btnEditBead.Click += new System.EventHandler(this.btnEditBead_Click);
            // 
            // cbBead
            // 
            this.cbBead.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbBead.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBead.FormattingEnabled = true;
            this.cbBead.IntegralHeight = false;
            this.cbBead.Location = new System.Drawing.Point(80, 21);
            this.cbBead.MaxDropDownItems = 16;
            this.cbBead.Name = "cbBead";
            this.cbBead.Size = new System.Drawing.Size(56, 25);
            this.cbBead.TabIndex = 1;
            this.cbBead.SelectionChangeCommitted += new System.EventHandler(this.cbBead_SelectionChangeCommitted);
            // 
            // lblFillAmount
            // 
            this.lblFillAmount.AutoSize = true;
            this.lblFillAmount.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFillAmount.Location = new System.Drawing.Point(6, 25);
            this.lblFillAmount.Name = "lblFillAmount";
            this.lblFillAmount.Size = new System.Drawing.Size(71, 17);
            this.lblFillAmount.TabIndex = 0;
            this.lblFillAmount.Text = "FillAmount:";
            // 
            // lblFillLevel
            // 
            this.lblFillLevel.AutoSize = true;
            this.lblFillLevel.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFillLevel.Location = new System.Drawing.Point(6, 55);
            this.lblFillLevel.Name = "lblFillLevel";
            this.lblFillLevel.Size = new System.Drawing.Size(55, 17);
            this.lblFillLevel.TabIndex = 0;
            this.lblFillLevel.Text = "FillLevel:";
            // 
            // tbFillAmount
            // 
            this.tbFillAmount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbFillAmount.BackColor = System.Drawing.SystemColors.Window;
            this.tbFillAmount.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.tbFillAmount.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbFillAmount.Location = new System.Drawing.Point(100, 21);
            this.tbFillAmount.Name = "tbFillAmount";
            this.tbFillAmount.Size = new System.Drawing.Size(64, 25);
            this.tbFillAmount.TabIndex = 6;
            this.tbFillAmount.Tag = "";
            this.tbFillAmount.WordWrap = false;
            this.tbFillAmount.TextChanged += new System.EventHandler(this.tbAdditionalArg_TextChanged);
            this.tbFillAmount.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbAdditionalArg_KeyDown);
            this.tbFillAmount.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbAdditionalArg_KeyPress);
            this.tbFillAmount.Leave += new System.EventHandler(this.tbAdditionalArg_Leave);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // ttMDispenseInstructions
            // 
            this.ttMDispenseInstructions.AutoPopDelay = 5000;
            this.ttMDispenseInstructions.InitialDelay = 500;
            this.ttMDispenseInstructions.ReshowDelay = 250;
            // 
            // MultipleDispenseInstructionsView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.Controls.Add(this.gbMDispenseInstructions);
            this.Name = "MultipleDispenseInstructionsView";
            this.Size = new System.Drawing.Size(190, 864);
            this.gbMDispenseInstructions.ResumeLayout(false);
            this.gbMDispenseInstructions.PerformLayout();
            this.gbParameters.ResumeLayout(false);
            this.gbParameters.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion


    #region components

        /// <summary>
        /// Controls created by InitializeComponent. The parameter labels and text boxes get their Y
        /// positions from DrawAdditionalArgumentWithTextBox at run time, so only their designer X
        /// positions hold.
        /// </summary>
        private IContainer components;
        private GroupBox gbMDispenseInstructions;
        private TextBox tbRoutines;
        private Label lblRoutines;
        private ErrorProvider errorProvider;
        private GroupBox gbParameters;
        private ToolTip ttMDispenseInstructions;
        private Button btnEditBead;
        private ComboBox cbBead;
        private Label lbBead;
        private TextBox tbFillLevel;
        private TextBox tbFillAmount;
        private Label lblFillLevel;
        private Label lblFillAmount;
        private Label lblPrePressure;
        private TextBox tbFilterNo;
        private Label lblNeedleNo;
        private Label lblFilterNo;
        private TextBox tbNeedleNo;
        private TextBox tbPrePressure;

        #endregion

    }
}
