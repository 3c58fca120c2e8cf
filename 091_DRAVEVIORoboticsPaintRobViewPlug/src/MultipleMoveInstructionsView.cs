/*
 * Lets the user edit several selected move instructions of a RAPID program at once. The
 * controller's ModelUpdated event (undo, execute, selection change) triggers RapidProgram_Update,
 * which first flushes any pending text box edit and then either hides the panel (one or no
 * instruction selected) or rebuilds it from the selection through UpdateView. Each user edit
 * builds one command per selected instruction or robtarget, wraps them in a CompoundCommand and
 * passes it to the controller's Execute; the resulting ModelUpdated redraws the panel. Read-only
 * tool and bead data are edited in the robot system file instead, after a Yes/No warning and
 * outside the command history. SetController must run before any event fires, because nearly every
 * path reads _controller and _shopFloorEditorForm.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands;
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
	public partial class MultipleMoveInstructionsView : UserControl
	{
		/// <summary>
		/// First instruction of the current multi-selection. When all selected instructions agree,
		/// the text boxes take its values, and its ToolData and BeadData are what the two edit
		/// buttons open.
		/// </summary>
		MoveInstruction _firstSelectedMoveInstruction;
		/// <summary>
		/// Text box whose text the user changed but which has not yet been written back; null when
		/// nothing is pending. TextChanged sets it, and UpdateAdditionalArg and the Escape key
		/// clear it.
		/// </summary>
		TextBox _textBoxAdditionalArgEdited;
		DrawableController _controller;
		ShopFloorEditorForm _shopFloorEditorForm;
		/// <summary>
		/// Copied from the controller in SetController and again on every refresh, so the handlers
		/// work on the program as it stood at the last update.
		/// </summary>
		RapidProgram _rapidProgram = null;
		/// <summary>
		/// Instructions shown at the last refresh. UpdateAdditionalArg writes to this list rather
		/// than to the live selection, so an edit flushed at the start of a refresh still reaches
		/// the instructions it was typed for.
		/// </summary>
		List<MoveInstruction> _shownMoveInstructions = new List<MoveInstruction>();

		/// <summary>
		/// Only builds the designer controls; the view needs SetController before it can react to
		/// anything.
		/// </summary>
		public MultipleMoveInstructionsView()
		{
			InitializeComponent();
		}

		#region Public methodes
				
		/// <summary>
		/// Stores the controller and host form and subscribes to ModelUpdated, which from then on
		/// drives every refresh of this panel.
		/// </summary>
		internal void SetController(DrawableController controller, ShopFloorEditorForm shopFloorEditorForm)
		{
			_controller = controller;
			_shopFloorEditorForm = shopFloorEditorForm;
			_controller.ModelUpdated += _controller_ModelUpdated;

            _rapidProgram = _controller.RapidProgram;
		}

        #region Translation and UAS
        
        /// <summary>
        /// Reapplies the localized tooltips and note text. UpdateView calls it at the start of each
        /// refresh, so a language change shows on the next redraw.
        /// </summary>
        internal void OnTranslation()
        {
            ttMMoveInstructions.SetToolTip(this.btnTranslationApplyPlus, Translation.GetString("ttApplyPositiveOffset", "Apply positive offset"));
            ttMMoveInstructions.SetToolTip(this.btnTranslationApplyMinus, Translation.GetString("ttApplyNegativeOffset", "Apply negative offset"));
            ttMMoveInstructions.SetToolTip(this.btnRotationApplyPlus, Translation.GetString("ttApplyPositiveOffset", "Apply positive offset"));
            ttMMoveInstructions.SetToolTip(this.btnRotationApplyMinus, Translation.GetString("ttApplyNegativeOffset", "Apply negative offset"));
            ttMMoveInstructions.SetToolTip(this.btnEditBead, Translation.GetString("ttOpenBeaddataEditor", "Open beaddata editor..."));
            ttMMoveInstructions.SetToolTip(this.btnEditToolData, Translation.GetString("ttOpenTooldataEditor", "Open tooldata editor..."));
            tbNote.Text = Translation.GetString("pnlNote.tbNote", "Tool is not displayed when more than 100 robtargets are selected!");
        }

        /// <summary>
        /// Sets Enabled from the form's access flags: motion-path rights gate speed, zone, tool and
        /// work object, and process-data rights gate bead and the numeric process arguments.
        /// UpdateView also writes Enabled on several of these controls from the selected data, so
        /// whichever of the two runs last decides their state.
        /// </summary>
        internal void UpdateUAS()
        {
            this.lbSpeed.Enabled = this.cbSpeed.Enabled = ShopFloorEditorForm.UAS_EditMotionPath;
            this.lbZone.Enabled = this.cbZone.Enabled = ShopFloorEditorForm.UAS_EditMotionPath;
            this.lbTool.Enabled = this.cbTool.Enabled = ShopFloorEditorForm.UAS_EditMotionPath;
            this.lbWobj.Enabled = this.cbWobj.Enabled = ShopFloorEditorForm.UAS_EditMotionPath;

            this.lbBead.Enabled = this.cbBead.Enabled = ShopFloorEditorForm.UAS_EditProcessData;
            this.lblGunPressure.Enabled = this.tbGunPressure.Enabled = ShopFloorEditorForm.UAS_EditProcessData;
            this.lblFlow.Enabled = this.tbFlow.Enabled = ShopFloorEditorForm.UAS_EditProcessData;
            this.lblPrePressure.Enabled = this.tbPrePressure.Enabled = ShopFloorEditorForm.UAS_EditProcessData;
            this.lblNeedleNo.Enabled = this.tbNeedleNo.Enabled = ShopFloorEditorForm.UAS_EditProcessData;
            this.lblFilterNo.Enabled = this.tbFilterNo.Enabled = ShopFloorEditorForm.UAS_EditProcessData;
            this.lblFillAmount.Enabled = this.tbFillAmount.Enabled = ShopFloorEditorForm.UAS_EditProcessData;
            this.lblFillLevel.Enabled = this.tbFillLevel.Enabled = ShopFloorEditorForm.UAS_EditProcessData;
        }

        #endregion

        #endregion
        #region Event handlers

        /// <summary>
        /// Reacts to the controller's model updates; any reason other than the three below leaves
        /// the panel as it is.
        /// </summary>
        void _controller_ModelUpdated(object sender, DrawableControllerEventArgs e)
		{
			// Undo, redo and executed commands (redo reports Execute) change instruction data; a
			// selection change picks other instructions.
			if (e.Reason == DrawableControllerReason.Undo		||
				e.Reason == DrawableControllerReason.Execute	||
				e.Reason == DrawableControllerReason.SelectionChanged)
			{
                RapidProgram_Update();
            }
        }

        /// <summary>
        /// Rebuilds the panel from the controller's current selection. The order matters: the
        /// pending text box edit is flushed while _shownMoveInstructions still holds the old
        /// instructions, and only then is the list replaced.
        /// </summary>
        private void RapidProgram_Update()
        {
            // Without this flush, a value typed but not confirmed would be lost when the panel is
            // refilled from the model.
            UpdatePendingChanges();

            _rapidProgram = _controller.RapidProgram;
            // Remembered so that later text box commits go to exactly the instructions this
            // refresh displays.
            _shownMoveInstructions = _rapidProgram.SelectedStatus.SelectedMoveInstructions;
            // With zero or one selected instruction the panel is cleared and hidden; for example a
            // single clicked instruction never shows here.
            if (_rapidProgram.SelectedStatus.SelectedMoveInstructions.Count <= 1)
            {
                Clear();
                return;
            }

            _firstSelectedMoveInstruction = _rapidProgram.SelectedStatus.SelectedMoveInstructions.FirstOrDefault();
            // The count is above one at this point, so null can only come from a null first entry
            // in the list.
            if (_firstSelectedMoveInstruction == null)
            {
                Clear();
                return;
            }

            if (_rapidProgram.SelectedStatus.SelectedMoveInstructions.Count > 1)
            {
                UpdateView();
            }
        }
        
		/// <summary>
		/// Commits the buffered text box edit, if there is one. It is internal, so callers outside
		/// this class can also flush before they act.
		/// </summary>
		internal void UpdatePendingChanges()
		{
			if (_textBoxAdditionalArgEdited != null)
			{
				UpdateAdditionalArg(_textBoxAdditionalArgEdited);
			}
		}

		/// <summary>
		/// Refills every control from the selection inside BeginInvokeCheckDisposed, so the work
		/// runs later as a queued call and reads _rapidProgram as it is at that time.
		/// numberOfAdditionalArgs counts the parameter rows shown below the Tool row. Each row is
		/// 30 units tall, and the group height and scroll size are derived from that count.
		/// </summary>
		void UpdateView()
		{
			this.BeginInvokeCheckDisposed(() =>
			{
                OnTranslation();

                this.Visible = true;

				this.tbRoutines.Text = _controller.GetRoutineNames();
				ttMMoveInstructions.SetToolTip(this.lblRoutines, tbRoutines.Text);				

				List<RobTarget> selectedRobTargets = _rapidProgram.SelectedStatus.SelectedRobTargets;
				List<MoveInstruction> selectedMoveInstructions = _rapidProgram.SelectedStatus.SelectedMoveInstructions;
				
				// The offset group is disabled if any selected robtarget is read-only or the user
				// lacks motion-path rights.
				this.gbRobTargets.Enabled = !(selectedRobTargets.Where(x => x.ReadOnly).Any()) && ShopFloorEditorForm.UAS_EditMotionPath;
				// Above 20 targets only the count is shown, with the Number label in place of
				// Names; for example 25 targets show "25".
				if(selectedRobTargets.Count>20)
				{
					tbNames.Text = selectedRobTargets.Count.ToString();
					lblNames.Visible = false;
					lblNumber.Visible = true;
				}
				else
				{
					StringBuilder names = new StringBuilder();
					foreach (var robTarget in selectedRobTargets)
					{
						// A separator goes before every name except the first, giving "A, B, C".
						names.Append(names.Length == 0 ? "" : ", ").Append(robTarget.Name);
					}
					tbNames.Text = names.ToString();
					lblNumber.Visible = false;
					lblNames.Visible = true;					
				}
				ttMMoveInstructions.SetToolTip(this.lblNames, tbNames.Text);

				this.gbParameters.Visible = true;

				#region Add argument comboboxes and textboxes
                
				this.cbSpeed.Items.Clear();
                // Distinct is case-insensitive, so "v100" and "V100" count as one value.
                var speeds = selectedMoveInstructions.Select(x => x.TcpSpeed).Distinct(StringComparer.OrdinalIgnoreCase);
                // If any instruction has no speed, the combo stays empty (it was cleared above)
                // and disabled.
                if (!speeds.Where(x => x == null).Any())
                {
                    cbSpeed.Enabled = true;                    
                    // The combo offers all speeds declared in the program; an item is selected
                    // only when all selected instructions share one speed.
                    this.cbSpeed.Items.AddRange(_rapidProgram.SpeedData.ToArray());
                    if (speeds.Count() == 1)
                    {
                        string selectedSpeed = speeds.First();
                        // The index into SpeedData equals the combo index because the items were
                        // just added from that list in the same order; for example with SpeedData
                        // [v100, v200] and the value "V200" the index is 1.
                        cbSpeed.SelectedIndex = _rapidProgram.SpeedData.FindIndex(s => s.Equals(selectedSpeed, StringComparison.OrdinalIgnoreCase));

                        // A value not declared in the program is appended and selected, so the
                        // current setting is still visible.
                        if (cbSpeed.SelectedIndex == -1)
                        {
                            this.cbSpeed.Items.Add(selectedSpeed);
                            this.cbSpeed.SelectedItem = selectedSpeed;
                        }
                    }
                }
                else
                {
                    cbSpeed.Enabled = false;
                }

                this.cbZone.Items.Clear();
                // Zones follow the same rule as speeds: all instructions must have one, and an
                // item is selected only when they agree.
                var zones = selectedMoveInstructions.Select(x => x.ZoneData).Distinct(StringComparer.OrdinalIgnoreCase);
                if (!zones.Where(x => x == null).Any())
                {
                    cbZone.Enabled = true;                    
                    this.cbZone.Items.AddRange(_rapidProgram.ZoneData.ToArray());
                    if (zones.Count() == 1)
                    {
                        string selectedZone = zones.First();
                        cbZone.SelectedIndex = _rapidProgram.ZoneData.FindIndex(s => s.Equals(selectedZone, StringComparison.OrdinalIgnoreCase));

                        if (cbZone.SelectedIndex == -1)
                        {
                            this.cbZone.Items.Add(selectedZone);
                            this.cbZone.SelectedItem = selectedZone;
                        }
                    }
                }
                else
                {
                    cbZone.Enabled = false;
                }

                this.cbTool.Items.Clear();
                // Tool names are taken only from instructions that have ToolData; the combo is
                // enabled only when none lacks it.
                var tools = selectedMoveInstructions.Where(x => x.ToolData != null).Select(x => x.ToolData.Name).Distinct(StringComparer.OrdinalIgnoreCase);
                if (!selectedMoveInstructions.Where(x => x.ToolData == null).Any())
                {
                    cbTool.Enabled = true;
                    this.cbTool.Items.AddRange(_rapidProgram.ToolData.ToArray());
                    if (tools.Count() == 1)
                    {
                        string selectedTool = tools.First();
                        cbTool.SelectedIndex = _rapidProgram.ToolData.FindIndex(s => s.Equals(selectedTool, StringComparison.OrdinalIgnoreCase));
                        if (cbTool.SelectedIndex == -1)
                        {
                            this.cbTool.Items.Add(selectedTool);
                            this.cbTool.SelectedItem = selectedTool;
                        }
                        // Editing is allowed when the first instruction's tool is writable, or is
                        // read-only but exists as a variable in the robot system file, and the
                        // user has motion-path rights. Mixed tools disable the button.
                        this.btnEditToolData.Enabled = (!_firstSelectedMoveInstruction.ToolData.ReadOnly || _shopFloorEditorForm.RobotMotionData.GetVariable(selectedTool) != null) && ShopFloorEditorForm.UAS_EditMotionPath;
                    }
                    else
                    {
                        this.btnEditToolData.Enabled = false;
                    }
                    
                }
                else
                {
                    cbTool.Enabled = false;
                    this.btnEditToolData.Enabled = false;
                }
																
				// Number of rows shown below Tool; the WObj and Bead rows count, as does each text
				// row placed by DrawAdditionalArgumentWithTextBox.
				int numberOfAdditionalArgs = 0;
				
                #region WObj
                this.cbWobj.Items.Clear();
                var wObjs = selectedMoveInstructions.Select(x => x.WobjData).Distinct(StringComparer.OrdinalIgnoreCase);
                if (!wObjs.Where(x => x == null).Any())
                {
                    cbWobj.Enabled = true;
                    // "None" sits at index 0 and shifts the program's entries by one, so the
                    // selection is set by item rather than by index.
                    this.cbWobj.Items.Add("None");
                    this.cbWobj.Items.AddRange(_rapidProgram.WobjData.ToArray());
                    if (wObjs.Count() == 1)
                    {
                        string selectedWobj = wObjs.First();
                        int index = _rapidProgram.WobjData.FindIndex(s => s.Equals(selectedWobj, StringComparison.OrdinalIgnoreCase));
                        // An empty WObj text maps to "None"; an undeclared name such as "wobjA" is
                        // appended to the list before it is selected.
                        if (selectedWobj.Equals(string.Empty))
                        {
                            selectedWobj = "None";
                        }
                        else if (index == -1)
                        {
                            this.cbWobj.Items.Add(selectedWobj);
                        }
                        this.cbWobj.SelectedItem = selectedWobj;
                    }
                    this.lbWobj.Visible = this.cbWobj.Visible = true;
                    // The WObj row keeps its designer position; only the text rows are moved, and
                    // they start below the rows already counted.
                    numberOfAdditionalArgs++;
                }
                else
                {
                    this.lbWobj.Visible = this.cbWobj.Visible = false;
                }

                #endregion
				
				#region Bead
				
				this.cbBead.Items.Clear();
				// The instruction type of the first selected instruction decides whether "None" is
				// offered for the bead.
				string instructionType = _firstSelectedMoveInstruction.Instruction.InstructionType.Name;
				if (instructionType.StartsWith("MoveLPrepareBeadD") || instructionType.StartsWith("MoveJPrepareBeadD"))
				{
					this.cbBead.Items.Add("None");
				}
				this.cbBead.Items.AddRange(_rapidProgram.BeadData.ToArray());
				
				var beadsNames = selectedMoveInstructions.Where(x => x.BeadData != null).Select(x => x.BeadData.Name);
				// The bead row appears only when every selected instruction has BeadData, and
				// there is at least one.
				if (beadsNames.Count() > 0 && selectedMoveInstructions.Count() == beadsNames.Count())
				{
					IEnumerable<string> beads = beadsNames.Distinct(StringComparer.OrdinalIgnoreCase);
					if (beads.Count() == 1)
					{
						string selectedBead = beads.First();
						int index = _rapidProgram.BeadData.FindIndex(s => s.Equals(selectedBead, StringComparison.InvariantCultureIgnoreCase));
						if (selectedBead.Equals(string.Empty))
						{
							selectedBead = "None";
						}
						else if (index == -1 && !_firstSelectedMoveInstruction.BeadData.Inline)
						{
							this.cbBead.Items.Add(selectedBead);
						}
						this.cbBead.SelectedItem = selectedBead;

						// Uses the same rule as the tool button, but gated by process-data rights;
						// mixed beads disable it.
						this.btnEditBead.Enabled = (!_firstSelectedMoveInstruction.BeadData.ReadOnly || _shopFloorEditorForm.RobotMotionData.GetVariable(selectedBead) != null) && ShopFloorEditorForm.UAS_EditProcessData;
					}
					else
					{
						this.btnEditBead.Enabled = false;
					}
					
					this.lbBead.Visible = this.cbBead.Visible = this.btnEditBead.Visible = true;
					numberOfAdditionalArgs++;
				}
				else
				{
					this.btnEditBead.Enabled = false;
					this.lbBead.Visible = this.cbBead.Visible = this.btnEditBead.Visible = false;
				}
								
				#endregion
				
				#region GunPressure
				
				// A text row appears only when every selected instruction carries the argument. It
				// is filled only when all values agree, otherwise it is left empty. For example
				// gun pressures "2", "2", "3" give an empty box, and typing "4" then writes 4 to
				// all three.
				var gunPressures = selectedMoveInstructions.Where(x => x.GunPressure != null).Select(x => x.GunPressure);
				if (selectedMoveInstructions.Count() == gunPressures.Count())
				{
					var gunPressure = gunPressures.Distinct(StringComparer.OrdinalIgnoreCase);
					string gunPressureValue = string.Empty;
					if (gunPressure.Count() == 1)
						gunPressureValue = _firstSelectedMoveInstruction.GunPressure;
					// Raises the row counter through ref and places the pair on the new row.
					DrawAdditionalArgumentWithTextBox(lblGunPressure, tbGunPressure, gunPressureValue, ref numberOfAdditionalArgs);
				}
				else
				{
					lblGunPressure.Visible = this.tbGunPressure.Visible = false;
				}
				
				#endregion
				
				#region Flow
				
				// Flow, PrePressure, NeedleNo and FilterNo follow the same all-or-hidden rule as
				// GunPressure.
				var flows = selectedMoveInstructions.Where(x => x.Flow != null).Select(x => x.Flow);
				if (selectedMoveInstructions.Count() == flows.Count())
				{
					var flow = flows.Distinct(StringComparer.OrdinalIgnoreCase);
					string flowValue = string.Empty;
					if (flow.Count() == 1)
						flowValue = _firstSelectedMoveInstruction.Flow;
					DrawAdditionalArgumentWithTextBox(lblFlow, tbFlow, flowValue, ref numberOfAdditionalArgs);
				}
				else
				{
					lblFlow.Visible = this.tbFlow.Visible = false;
				}
				
				#endregion
				
				#region PrePressure
				
				var prePressures = selectedMoveInstructions.Where(x => x.PrePressure != null).Select(x => x.PrePressure);
				if (selectedMoveInstructions.Count() == prePressures.Count())
				{
					var prePressure = prePressures.Distinct(StringComparer.OrdinalIgnoreCase);
					string prePressureValue = string.Empty;
					if (prePressure.Count() == 1)
						prePressureValue = _firstSelectedMoveInstruction.PrePressure;
					DrawAdditionalArgumentWithTextBox(lblPrePressure, tbPrePressure, prePressureValue, ref numberOfAdditionalArgs);
				}
				else
				{
					lblPrePressure.Visible = this.tbPrePressure.Visible = false;
				}
				
				#endregion
				
				#region NeedleNo
				
				// NeedleNo and FilterNo are integer arguments: KeyPress lets through no '.', and
				// UpdateAdditionalArg checks them with Int32.TryParse.
				var needleNos = selectedMoveInstructions.Where(x => x.NeedleNo != null).Select(x => x.NeedleNo);
				if (selectedMoveInstructions.Count() == needleNos.Count())
				{
					var needleNo = needleNos.Distinct(StringComparer.OrdinalIgnoreCase);
					string needleNoValue = string.Empty;
					if (needleNo.Count() == 1)
						needleNoValue = _firstSelectedMoveInstruction.NeedleNo;
					DrawAdditionalArgumentWithTextBox(lblNeedleNo, tbNeedleNo, needleNoValue, ref numberOfAdditionalArgs);
				}
				else
				{
					lblNeedleNo.Visible = this.tbNeedleNo.Visible = false;
				}
				
				#endregion
				
				#region FilterNo
				
				var filterNos = selectedMoveInstructions.Where(x => x.FilterNo != null).Select(x => x.FilterNo);
				if (selectedMoveInstructions.Count() == filterNos.Count())
				{
					var filterNo = filterNos.Distinct(StringComparer.OrdinalIgnoreCase);
					string filterNoValue = string.Empty;
					if (filterNo.Count() == 1)
						filterNoValue = _firstSelectedMoveInstruction.FilterNo;
					DrawAdditionalArgumentWithTextBox(lblFilterNo, tbFilterNo, filterNoValue, ref numberOfAdditionalArgs);
				}
				else
				{
					lblFilterNo.Visible = this.tbFilterNo.Visible = false;
				}
				
				#endregion

				#region FillAmount, FillLevel
				
				var fillAmounts = selectedMoveInstructions.Where(x => x.FillAmount != null).Select(x => x.FillAmount);
				var fillLevels = selectedMoveInstructions.Where(x => x.FillLevel != null).Select(x => x.FillLevel);
				// Both fill rows are shown only when every instruction carries both arguments.
				if (selectedMoveInstructions.Count() == fillAmounts.Count() && selectedMoveInstructions.Count() == fillLevels.Count())
				{
					var fillAmount = fillAmounts.Distinct(StringComparer.OrdinalIgnoreCase);
					var fillLevel = fillLevels.Distinct(StringComparer.OrdinalIgnoreCase);
                    // Both boxes start disabled. Each is enabled only when the other has a single
                    // shared value that is empty. For example, FillAmount all "" and FillLevel all
                    // "5" enable FillLevel and leave FillAmount disabled. Mixed values in one
                    // argument keep the other box disabled.
                    this.tbFillAmount.Enabled = this.tbFillLevel.Enabled = false;

                    string fillAmountValue = string.Empty;
					if (fillAmount.Count() == 1)
                    {
						fillAmountValue = _firstSelectedMoveInstruction.FillAmount;
                        this.tbFillLevel.Enabled = fillAmountValue.Equals(String.Empty);
                    }
					DrawAdditionalArgumentWithTextBox(lblFillAmount, tbFillAmount, fillAmountValue, ref numberOfAdditionalArgs);

                    // The variable is reused to hold the FillLevel value.
                    fillAmountValue = string.Empty;
                    if (fillLevel.Count() == 1)
                    {
						fillAmountValue = _firstSelectedMoveInstruction.FillLevel;
                        this.tbFillAmount.Enabled = fillAmountValue.Equals(String.Empty);
                    }
					DrawAdditionalArgumentWithTextBox(lblFillLevel, tbFillLevel, fillAmountValue, ref numberOfAdditionalArgs);
				}
				else
				{
					lblFillAmount.Visible = this.tbFillAmount.Visible = false;
					lblFillLevel.Visible = this.tbFillLevel.Visible = false;
				}
					
				#endregion
				
				#endregion
				
				// Height is 111 plus 30 per row, scaled by DpiFactor; for example 3 rows at factor
				// 1.25 give (111+90)*1.25 = 251.25, truncated to 251. The host's scroll minimum is
				// 700+30n scaled the same way: 790*1.25 = 987.5, giving 987.
				this.gbParameters.Size = new Size(this.gbParameters.Size.Width, (int)((111+30*numberOfAdditionalArgs) * _shopFloorEditorForm.DpiFactor));
				_shopFloorEditorForm.SetMultipleMoveInstructionsEditorAutoScrollMinSize(new Size(0, (int)((700+30*numberOfAdditionalArgs) * _shopFloorEditorForm.DpiFactor)));


                // Add note for performance -> do not show tool for robot when 100 robtargets are selected
                if (selectedRobTargets.Count() > 100 && _shopFloorEditorForm.Tool.Visible)
                {
                    // The note shows only with more than 100 targets while the tool is visible.
                    this.pnlNote.Visible = true;
                }
                else
                {
                    this.pnlNote.Visible = false;
                }
            });
        }

		/// <summary>
		/// Raises the counter and places the label and box on that row, with the label 4 units
		/// lower than the box. For example, with WObj and Bead already counted the counter goes
		/// from 2 to 3, which puts the label at y=175 and the box at y=171 at factor 1, the
		/// designer positions. The value is set without firing TextChanged. Returns the new count.
		/// </summary>
		int DrawAdditionalArgumentWithTextBox(Label label, TextBox textbox, string value, ref int numberOfAdditionalArgs)
		{
			numberOfAdditionalArgs++;
			label.Location = new Point(label.Location.X, (int)((85 + 30 * numberOfAdditionalArgs) * _shopFloorEditorForm.DpiFactor));
			textbox.Location = new Point(textbox.Location.X, (int)((81 + 30 * numberOfAdditionalArgs) * _shopFloorEditorForm.DpiFactor));
			label.Visible = textbox.Visible = true;
			SetTextBoxAdditionalArg(textbox, value);

			return numberOfAdditionalArgs;
		}
		
		/// <summary>
		/// Empties the name boxes, hides the panel and drops the host's scroll minimum to zero,
		/// queued like UpdateView. It does not reset _shownMoveInstructions or the pending text
		/// box.
		/// </summary>
		internal void Clear()
		{
			this.BeginInvokeCheckDisposed(() =>
			{
                this.tbRoutines.Text = string.Empty;
				
				this.tbNames.Text = string.Empty;
				
				this.Visible = false;
                this.gbParameters.Visible = false;
				
				_shopFloorEditorForm.SetMultipleMoveInstructionsEditorAutoScrollMinSize(new Size(0, 0));
			});
		}

		/// <summary>
		/// Builds one EditSpeedCommand for each instruction of the live selection and executes them
		/// together as one CompoundCommand. The Execute that follows raises ModelUpdated, which
		/// redraws the panel.
		/// </summary>
		private void cbSpeeds_SelectionChangeCommitted(object sender, EventArgs e)
		{
			var commands = new List<Command>();
			foreach(var moveInstruction in _rapidProgram.SelectedStatus.SelectedMoveInstructions)
			{
				commands.Add(new EditSpeedCommand(moveInstruction, _rapidProgram, cbSpeed.SelectedItem.ToString()));
			}
			
			_controller.Execute(new CompoundCommand(commands));
		}

		/// <summary>
		/// Applies the chosen zone to every selected instruction as one compound command.
		/// </summary>
		private void cbZone_SelectionChangeCommitted(object sender, EventArgs e)
		{
			var commands = new List<Command>();
			foreach(var moveInstruction in _rapidProgram.SelectedStatus.SelectedMoveInstructions)
			{
				commands.Add(new EditZoneCommand(moveInstruction, _rapidProgram, cbZone.SelectedItem.ToString()));
			}
			
			_controller.Execute(new CompoundCommand(commands));
		}

		/// <summary>
		/// Applies the chosen tool name to every selected instruction as one compound command.
		/// </summary>
		private void cbTool_SelectionChangeCommitted(object sender, EventArgs e)
		{
			var commands = new List<Command>();
			foreach(var moveInstruction in _rapidProgram.SelectedStatus.SelectedMoveInstructions)
			{
				commands.Add(new EditToolCommand(moveInstruction, _rapidProgram, cbTool.SelectedItem.ToString()));
			}
			
			_controller.Execute(new CompoundCommand(commands));
		}
		
		/// <summary>
		/// "None" becomes an empty argument text. Instructions that already hold the value get no
		/// command, so the compound command may be empty.
		/// </summary>
		private void cbWobj_SelectionChangeCommitted(object sender, EventArgs e)
        {
            var commands = new List<Command>();
            string value = cbWobj.SelectedItem.ToString();
            if (value.Equals("None"))
            {
                value = string.Empty;
            }
            foreach (var moveInstruction in _rapidProgram.SelectedStatus.SelectedMoveInstructions)
            {
                if (value != moveInstruction.GetArgumentText("WObj"))
                {
                    commands.Add(new SetMoveInstrOptionalArgCommand(moveInstruction, _rapidProgram, "WObj", value));
                }
            }

            _controller.Execute(new CompoundCommand(commands));
        }
        
		/// <summary>
		/// Edits the tool of the first selected instruction. A writable tool goes through the
		/// dialog and comes back as an EditToolDataCommand via the controller. A read-only tool is
		/// looked up in the freshly reloaded robot system file: if it is missing, an error is
		/// logged and nothing opens; if found, a writable copy is edited and the result is written
		/// to that file.
		/// </summary>
		private void BtnEditToolData_Click(object sender, EventArgs e)
		{
			RobotMotionData robotMotionData = null;
            ToolData currentTool = _firstSelectedMoveInstruction.ToolData;
            string toolName = currentTool.Name;
            Variable globalTooldata = null;
			string headerString = Translation.GetString("LocalToolDataHeader", "Local tooldata: {0}");			
			
			if (currentTool.ReadOnly)
			{
				robotMotionData = _shopFloorEditorForm.RobotMotionData;
				robotMotionData.Reload();
				
				globalTooldata = robotMotionData.GetVariable(toolName);
				if (globalTooldata != null)
				{
					headerString = Translation.GetString("GlobalToolDataHeader", "Global tooldata: {0}");
                    // A writable copy is built from the file's value, so the dialog can edit it;
                    // the branch below tells by globalTooldata that it came from the system file.
                    currentTool = new ToolData(toolName, globalTooldata.Value, RapidProgram.NumberFormatInfo, false, true);
				}
				else
				{
					string message = Translation.GetString("ToolDataNotFound", "Tooldata variable '{0}' not found in robot system file '{1}'");
					Logger.Operator.LogErrorMessage(true, Translation.GetString("ShopFloorEditor"), string.Format(message, toolName, robotMotionData.Filename));
					return;
				}
			}
			
			ToolDataEditorViewModel vm = new ToolDataEditorViewModel(string.Format(headerString, toolName), currentTool);
			ToolDataEditorDialog dialog = new ToolDataEditorDialog();
			dialog.Translate();
			dialog.DataContext = vm;

			// Clicks on the graphical view are blocked while the modal dialog is open and are
			// allowed again after it closes, whatever the result.
			_controller.GraphicalViewClickAllowed = false;
            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                // The view model's text is the new tooldata definition passed on to the command or
                // the file.
                string newToolDef = vm.ToString();
				if (globalTooldata == null)
				{
					_controller.Execute(new EditToolDataCommand(toolName, _rapidProgram, newToolDef));						
				}
				else
				{
					// A failed edit logs an error. On success the file is saved only after Yes;
					// with No, Save is not called and the file on disk is unchanged.
					if (robotMotionData.EditToolDataVariable(toolName, newToolDef))
					{
						string message = Translation.GetString("ToolDataSaveWarning", "Modification of tool data will influence on global tooldata variable");
						if (ShowSaveOnSysFileWarning(message, toolName, robotMotionData.Filename, newToolDef) == System.Windows.Forms.DialogResult.Yes)
                        {
							robotMotionData.Save();
							message = Translation.GetString("InfoToolDataChanged", "Tooldata variable '{0}' in robot system file '{1}' is modified. New values are '{2}'");
							Logger.Operator.LogInformationMessage(Translation.GetString("ShopFloorEditor"), string.Format(message, toolName, robotMotionData.Filename, newToolDef));
						}
					}
					else
					{
						string message = Translation.GetString("ToolDataNotChanged", "Edit of tooldata variable '{0}' in robot system file '{1}' failed");
						Logger.Operator.LogErrorMessage(true, Translation.GetString("ShopFloorEditor"), string.Format(message, toolName, robotMotionData.Filename));
					}
				}
			}
            _controller.GraphicalViewClickAllowed = true;
		}

		/// <summary>
		/// Unlike WObj, every selected instruction gets a bead command, even one that already holds
		/// the value.
		/// </summary>
		private void cbBead_SelectionChangeCommitted(object sender, EventArgs e)
        {
            var commands = new List<Command>();
            string value = cbBead.SelectedItem.ToString();
            if (value.Equals("None"))
            {
                value = string.Empty;
            }
            foreach (var moveInstruction in _rapidProgram.SelectedStatus.SelectedMoveInstructions)
            {
                commands.Add(new SetMoveInstrOptionalArgCommand(moveInstruction, _rapidProgram, "Bead", value));
            }

            _controller.Execute(new CompoundCommand(commands));
        }

		/// <summary>
		/// Works like the tool edit. In addition, the bead's record items must match the definition
		/// from the settings in number and, position by position, in type. Any mismatch logs an
		/// error and returns before the dialog opens.
		/// </summary>
		private void btnEditBead_Click(object sender, EventArgs e)
		{
			RobotMotionData robotMotionData = null;
            BeadData currentBead = _firstSelectedMoveInstruction.BeadData;
            string beadName = currentBead.Name;
            Variable globalBeaddata = null;
			string headerString = Translation.GetString("LocalBeadDataHeader", "Local beaddata: {0}");
			
			if (currentBead.ReadOnly)
			{
				robotMotionData = _shopFloorEditorForm.RobotMotionData;
				robotMotionData.Reload();
				
				globalBeaddata = robotMotionData.GetVariable(beadName);
				if (globalBeaddata != null)
				{
					headerString = Translation.GetString("GlobalBeadDataHeader", "Global beaddata: {0}");
                    currentBead = new BeadData(beadName, globalBeaddata.Value.ToString(), false, true);
				}
				else
				{
					string message = Translation.GetString("BeadDataNotFound", "Beaddata variable '{0}' not found in robot system file '{1}'");
					Logger.Operator.LogErrorMessage(true, Translation.GetString("ShopFloorEditor"), string.Format(message, beadName, robotMotionData.Filename));
					return;
				}
			}
								
			if (_shopFloorEditorForm.BeadDataDef.RecordItems.Count != currentBead.RecordItems.Count)
			{
				string message = Translation.GetString("BeadDataNumberMismatchText", "Number of record items in beaddata definition (SFE_Settings.xml) does not match the parser configuration");
				Logger.Operator.LogErrorMessage(true, Translation.GetString("ShopFloorEditor"), message);
				
				return;
			}
			
			List<BeadDataRecordItemViewModel> recordItemVmList = new List<BeadDataRecordItemViewModel>();
			
			foreach (var recordItemDef in _shopFloorEditorForm.BeadDataDef.RecordItems)
			{
                // i pairs each definition entry with the bead's record item at the same position.
                int i = _shopFloorEditorForm.BeadDataDef.RecordItems.IndexOf(recordItemDef);
								
				if (!recordItemDef.Type.Equals(currentBead.RecordItems[i].Type))
				{
					string message = Translation.GetString("BeadDataTypeMismatchText", "Record item type in beaddata definition (SFE_Settings.xml) does not match the parser configuration");
					Logger.Operator.LogErrorMessage(true, Translation.GetString("ShopFloorEditor"), message);
					
					return;
				}

                recordItemVmList.Add(new BeadDataRecordItemViewModel(
                    recordItemDef.DisplayName,
                    currentBead.RecordItems[i].Value,
                    recordItemDef.Type,
                    recordItemDef.Editable));
			}
			
			BeadDataEditorDialog dialog = new BeadDataEditorDialog(string.Format(headerString, beadName));
			dialog.Translate();
			dialog.DataContext = recordItemVmList;

			_controller.GraphicalViewClickAllowed = false;
			// On OK the values are copied back by position into currentBead. For a writable bead
			// this is the first instruction's own BeadData, changed before the command runs.
			if (dialog.ShowDialog() == true)
			{
				foreach (var recordItemVm in recordItemVmList)
				{
					int i = recordItemVmList.IndexOf(recordItemVm);
                    currentBead.RecordItems[i].Value = recordItemVm.Value;
				}
				
				if (globalBeaddata == null)
				{
					_controller.Execute(new EditBeadDataRecordItemCommand(_rapidProgram, currentBead));						
				}
				else
				{
					if (robotMotionData.EditBeadDataRecordItem(currentBead))
					{
						string message = Translation.GetString("BeadDataSaveWarning", "Modification of bead data will influence on global beaddata variable");
						// The new bead text is quoted for the warning and the log message.
						string varData = string.Format("'{0}'", currentBead.ToString());
						if (ShowSaveOnSysFileWarning(message, beadName, robotMotionData.Filename, varData) == System.Windows.Forms.DialogResult.Yes)
						{
							robotMotionData.Save();
							message = Translation.GetString("InfoBeadDataChanged", "Beaddata variable '{0}' in robot system file '{1}' is modified. New values are '{2}'");
							Logger.Operator.LogInformationMessage(Translation.GetString("ShopFloorEditor"), string.Format(message, beadName, robotMotionData.Filename, varData));
						}
					}
					else
					{
						string message = Translation.GetString("BeadDataNotChanged", "Edit of beaddata variable '{0}' in robot system file '{1}' failed");
						Logger.Operator.LogErrorMessage(true, Translation.GetString("ShopFloorEditor"), string.Format(message, beadName, robotMotionData.Filename));
					}
				}
			}
            _controller.GraphicalViewClickAllowed = true;
		}
		
		/// <summary>
		/// Shows a modal Yes/No warning owned by this control. It names the variable, the file and
		/// the new data, and states that undo is not supported; the caller saves only on Yes.
		/// </summary>
		private DialogResult ShowSaveOnSysFileWarning(string text, string variableName, string filename, string variableData)
		{
			string messageText = Translation.GetString("SaveOnSysFileWarningText", "{0} '{1}' located in robot system file '{2}'.\nNew variable data is {3}.\nUndo function is not supported.\nAre you sure you want to save?");
			string captionText = Translation.GetString("SaveOnSysFileWarningCaption", "Save data in robot system file");
			return System.Windows.Forms.MessageBox.Show(this, string.Format(messageText, text, variableName, filename, variableData), captionText, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);
		}
		
		private bool IsNumber(TextBox textbox, out double result)
		{
			if (!Double.TryParse(textbox.Text, out result))
			{
				errorProvider.SetError(textbox, Translation.GetString("ValueNotANnumber", "Value is not a number!"));
				return false;
			}
			return true;
		}

        /// <summary>
        /// The typed text is parsed because Value may not yet reflect the keystrokes. Zero or text
        /// that does not parse disables both buttons; for example typing "0" disables them.
        /// </summary>
        private void nudTranslationUpdate_KeyUp(object sender, KeyEventArgs e)
        {
            decimal toolUpdateXyz;
            if (decimal.TryParse(nudTranslationUpdate.Text, out toolUpdateXyz) && toolUpdateXyz != 0)
            {
                btnTranslationApplyPlus.Enabled = btnTranslationApplyMinus.Enabled = true;
            }
            else
            {
                btnTranslationApplyPlus.Enabled = btnTranslationApplyMinus.Enabled = false;
            }
        }

        /// <summary>
        /// Changes made with the arrows or a committed value apply the same zero rule.
        /// </summary>
        private void nudTranslationUpdate_ValueChanged(object sender, EventArgs e)
        {
            if (nudTranslationUpdate.Value != 0)
            {
                btnTranslationApplyPlus.Enabled = btnTranslationApplyMinus.Enabled = true;
            }
            else
            {
                btnTranslationApplyPlus.Enabled = btnTranslationApplyMinus.Enabled = false;
            }
        }

		private void btnTranslationApplyPlus_Click(object sender, EventArgs e)
		{
			// The decimal step is cast to float; the minus button passes it negated.
			OffsetTranslation((float)nudTranslationUpdate.Value);
		}
		
		private void btnTranslationApplyMinus_Click(object sender, EventArgs e)
		{
			OffsetTranslation(- (float) nudTranslationUpdate.Value);
		}
		
		/// <summary>
		/// Moves every selected target by offsetValue. In the Tool frame the unit axis is rotated
		/// by the target's orientation quaternion and then scaled. For example, for a target turned
		/// 90° about Z, X becomes about (0,1,0), so +5 moves it 5 along world Y. In the Object
		/// frame the value is added to the chosen coordinate.
		/// </summary>
		private void OffsetTranslation(float offsetValue)
		{
			var commands = new List<Command>();
			foreach(var target in _rapidProgram.SelectedStatus.SelectedRobTargets)
			{
				Vector3 newPosition = new Vector3();
				if(rbToolCoordinate.Checked)
				{
					Vector3 axis = new Vector3();
					if (rbTx.Checked)
					{
						axis = Vector3.UnitX;
					}
					else if (rbTy.Checked)
					{
						axis = Vector3.UnitY;
					}
					else if (rbTz.Checked)
					{
						axis = Vector3.UnitZ;
					}

					
					// Target orientation rotation matrix
					var rotationMatrix = Matrix.CreateFromQuaternion(target.Rotation);
					
					// Transform move axis to target orientation axis
					var translateAxis = Vector3.Transform(axis, rotationMatrix);
					
					newPosition = target.Position + offsetValue * translateAxis;
				} 
				else if(rbTx.Checked)
				{
					newPosition = new Vector3(target.Position.X + offsetValue, target.Position.Y, target.Position.Z);
				}
				else if(rbTy.Checked)
				{
					newPosition = new Vector3(target.Position.X, target.Position.Y + offsetValue, target.Position.Z);
				}
				else if(rbTz.Checked)
				{
					newPosition = new Vector3(target.Position.X, target.Position.Y, target.Position.Z + offsetValue);
				}

				// Only the position changes; one command per target, executed together.
				commands.Add(new EditTargetPositionCommand(target, _rapidProgram, newPosition));
			}
			
			_controller.Execute(new CompoundCommand(commands));
		}

        private void nudRotationUpdate_KeyUp(object sender, KeyEventArgs e)
        {
            decimal angle;
            if (decimal.TryParse(nudRotationUpdate.Text, out angle) && angle != 0)
            {
                btnRotationApplyPlus.Enabled = btnRotationApplyMinus.Enabled = true;
            }
            else
            {
                btnRotationApplyPlus.Enabled = btnRotationApplyMinus.Enabled = false;
            }
        }

        private void nudRotationUpdate_ValueChanged(object sender, EventArgs e)
        {
            if (nudRotationUpdate.Value != 0)
            {
                btnRotationApplyPlus.Enabled = btnRotationApplyMinus.Enabled = true;
            }
            else
            {
                btnRotationApplyPlus.Enabled = btnRotationApplyMinus.Enabled = false;
            }
        }

		private void btnRotationApplyPlus_Click(object sender, EventArgs e)
		{
			OffsetRotation((float) nudRotationUpdate.Value);
		}
		
		private void btnRotationApplyMinus_Click(object sender, EventArgs e)
		{
			OffsetRotation(-(float) nudRotationUpdate.Value);
		}
		
		/// <summary>
		/// Turns each selected target about its own axis. The axis is mapped to world space by the
		/// orientation, and the matrix is then multiplied by a rotation about that mapped axis.
		/// This equals a turn about the local axis, converted from degrees to radians. Normalize
		/// removes floating-point drift from the matrix round trip. The designer limits the angle
		/// to ±180.
		/// </summary>
		private void OffsetRotation(float offsetValue)
		{
			Vector3 axis = new Vector3();
			if (rbRx.Checked)
			{
				axis = Vector3.UnitX;
			}
			else if (rbRy.Checked)
			{
				axis = Vector3.UnitY;
			}
			else if (rbRz.Checked)
			{
				axis = Vector3.UnitZ;
			}
			
            // When no axis is checked, nothing is executed.
            if (axis != Vector3.Zero)
			{
				
				var commands = new List<Command>();
				foreach(var target in _rapidProgram.SelectedStatus.SelectedRobTargets)
				{
					var rotationMatrix = Matrix.CreateFromQuaternion(target.Rotation);
					
					Vector3 rotationAxis = Vector3.Transform(axis, rotationMatrix);
					
					rotationMatrix *= Matrix.CreateFromAxisAngle(rotationAxis, MathHelper.ToRadians(offsetValue));
					
					Quaternion newRotation = Quaternion.CreateFromRotationMatrix(rotationMatrix);
					newRotation.Normalize();
					
					commands.Add(new EditTargetOrientationCommand(target, _rapidProgram, newRotation));
				}
				_controller.Execute(new CompoundCommand(commands));
			}
		}

		/// <summary>
		/// Return commits the box and suppresses the key, so the text box does not receive it.
		/// Escape drops the pending edit and clears errors, then restores the first selected
		/// instruction's argument text without firing TextChanged.
		/// </summary>
		private void tbAdditionalArg_KeyDown(object sender, KeyEventArgs e)
		{
			TextBox textBox = sender as TextBox;
			if (textBox != null)
			{
				switch (e.KeyCode)
				{
					case Keys.Return:
						UpdateAdditionalArg(textBox);
						e.SuppressKeyPress = true;
						break;
					case Keys.Escape:
                        _textBoxAdditionalArgEdited = null;
                        errorProvider.Clear();
						SetTextBoxAdditionalArg(textBox, _rapidProgram.SelectedStatus.SelectedMoveInstructions.FirstOrDefault().GetArgumentText(GetAdditionalArgType(textBox)));
						break;
				}
			}
		}
		
		/// <summary>
		/// Leaving a box commits only when some edit is pending, so tabbing through unchanged boxes
		/// writes nothing.
		/// </summary>
		private void tbAdditionalArg_Leave(object sender, EventArgs e)
		{
			TextBox textBox = sender as TextBox;
			if (textBox != null)
			{
				if (_textBoxAdditionalArgEdited != null)
				{
					UpdateAdditionalArg(textBox);
				}
			}
		}
		
		/// <summary>
		/// The pending marker is cleared first, so a value that fails validation is also not
		/// retried by a later flush. It only shows an error. GunPressure, Flow, PrePressure,
		/// FillAmount and FillLevel must parse as float; the others as Int32. Empty text passes and
		/// is written as is. For example "2.5" is accepted for Flow but rejected for NeedleNo.
		/// </summary>
		private void UpdateAdditionalArg(TextBox textBox)
		{
			_textBoxAdditionalArgEdited = null;
			var commands = new List<Command>();
			#region Validate input
			if (textBox == tbGunPressure || textBox == tbFlow || textBox == tbPrePressure || textBox == tbFillAmount || textBox == tbFillLevel)
			{
				float value;
				if(!float.TryParse(textBox.Text, out value) && !textBox.Text.Equals(string.Empty))
				{
					errorProvider.SetError(textBox, Translation.GetString("ValueNotANnumber", "Value is not a number!"));
					return;
				}
			}
			else
			{
				int value;
				if(!Int32.TryParse(textBox.Text, out value) && !textBox.Text.Equals(string.Empty))
				{
					errorProvider.SetError(textBox, Translation.GetString("WrongFormat", "Value has wrong format!"));
					return;
				}
			}
			#endregion
            // Only instructions whose current text differs get a command; when none differ,
            // nothing is executed.
            foreach (var moveInstruction in _shownMoveInstructions)
            {
			    if(textBox.Text != moveInstruction.GetArgumentText(GetAdditionalArgType(textBox)))
			    {
				    commands.Add(new SetMoveInstrOptionalArgCommand(moveInstruction, _rapidProgram, GetAdditionalArgType(textBox), textBox.Text));
			    }
            }			
			
			errorProvider.Clear();
			if (commands.Any())
			{
				_controller.Execute(new CompoundCommand(commands));
			}
		}
		
		/// <summary>
		/// Maps a text box's designer Name to the argument name used in commands and lookups; an
		/// unknown box gives the empty string.
		/// </summary>
		string GetAdditionalArgType(TextBox textBox)
		{
			switch (textBox.Name)
			{
				case "tbGunPressure":
					return "GunPressure";
				case "tbFlow":
					return "Flow";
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
		/// Any user change marks the box as pending; programmatic fills bypass this through
		/// SetTextBoxAdditionalArg.
		/// </summary>
		private void tbAdditionalArg_TextChanged(object sender, EventArgs e)
		{
			_textBoxAdditionalArgEdited = sender as TextBox;
		}
		
		/// <summary>
		/// The handler is removed around the assignment, so filling the box from the model does not
		/// count as a user edit.
		/// </summary>
		private void SetTextBoxAdditionalArg(TextBox textbox, string value)
		{
			textbox.TextChanged -= tbAdditionalArg_TextChanged;
			textbox.Text = value;
			textbox.TextChanged += tbAdditionalArg_TextChanged;
		}
		#endregion

        #region Validation and Handle Key Input for TextBoxes

		// allow only digits, delete key, and navigation keys (arrows...)
		private void tbAdditionalArg_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Digits and control characters pass, and '.' passes too for the five decimal boxes;
			// '-' is refused everywhere. A paste sends a control character and so gets through,
			// which is why UpdateAdditionalArg validates again.
			TextBox tb = sender as TextBox;
			if (tb != null)
			{
				if (!Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar))
				{
					if (tb == tbGunPressure || tb == tbFlow || tb == tbPrePressure || tb == tbFillAmount || tb == tbFillLevel)
					{
						if (e.KeyChar != '.')
						{
							e.Handled = true;
						}
					}
					else
					{
						e.Handled = true;
					}
				}
			}
		}
		#endregion
    }
}
