namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
  using System;
  using System.Drawing;
  using System.Linq;
  using System.Text;
  using System.Windows.Forms;
  using Microsoft.Xna.Framework;
  using DRAVEVIO.Robotics.Paint.Rapid;
  using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;
  using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

  /// <summary>
  /// Represents an UserControl with UI elements for showing and editing a MoveInstruction.
  /// </summary>
  public partial class MoveInstructionView : UserControl
  {
    /// <summary>
    /// MoveInstruction which is shown in this view.
    /// </summary>
    private MoveInstruction _moveInstruction;

    /// <summary>
    /// RobTarget to which the MoveInstruction belongs.
    /// The RobTarget is reference only and not editable itself in this view.
    /// </summary>
    private RobTarget _robTarget;

    /// <summary>
    /// Controller of our Editors framework.
    /// </summary>
    private DrawableController _controller;

    /// <summary>
    /// Form that hosts this view.
    /// </summary>
    private ShopFloorEditorForm _shopFloorEditorForm;

    /// <summary>
    /// Current RapidProgram which contains the robtarget of this moveinstruction.
    /// </summary>
    private RapidProgram _rapidProgram;

    /// <summary>
    /// Flag whether name of the robtarget has been changed.
    /// </summary>
    private bool _robtargetNameEdited;

    /// <summary>
    /// Saves pending input edits of position TextBoxes to the model if necessary.
    /// </summary>
    private TextBox _textBoxPositionEdited;

    /// <summary>
    /// Saves pending input edits of orientation TextBoxes to the model if necessary.
    /// </summary>
    private TextBox _textBoxOrientationEdited;

    /// <summary>
    /// Saves pending input edits of additional argument TextBoxes to the model if necessary.
    /// </summary>
    private TextBox _textBoxAdditionalArgEdited;

    /// <summary>
    /// Initializes a new instance of the <see cref="MoveInstructionView"/> class.
    /// Contructor.
    /// </summary>
    public MoveInstructionView()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Sets the Controller responsible for the underlying model of this view.
    /// </summary>
    /// <param name="controller">The controller for the model of this view.</param>
    /// <param name="shopFloorEditorForm">Form that hosts this view.</param>
    internal void SetController(DrawableController controller, ShopFloorEditorForm shopFloorEditorForm)
    {
      _controller = controller;
      _shopFloorEditorForm = shopFloorEditorForm;
      // The view subscribes once per call, so calling this twice would run RapidProgram_Update
      // twice for each event.
      _controller.ModelUpdated += _controller_ModelUpdated;

      _rapidProgram = _controller.RapidProgram;
    }

    /// <summary>
    /// Updates the tooltip texts.
    /// </summary>
    internal void OnTranslation()
    {
      // The same translated text is used for the translation and rotation plus and minus buttons.
      ttMoveInstruction.SetToolTip(this.btnTranslationApplyPlus, Translation.GetString("ttApplyPositiveOffset", "Apply positive offset"));
      ttMoveInstruction.SetToolTip(this.btnTranslationApplyMinus, Translation.GetString("ttApplyNegativeOffset", "Apply negative offset"));
      ttMoveInstruction.SetToolTip(this.btnRotationApplyPlus, Translation.GetString("ttApplyPositiveOffset", "Apply positive offset"));
      ttMoveInstruction.SetToolTip(this.btnRotationApplyMinus, Translation.GetString("ttApplyNegativeOffset", "Apply negative offset"));
      ttMoveInstruction.SetToolTip(this.btnEditBead, Translation.GetString("ttOpenBeaddataEditor", "Open beaddata editor..."));
      ttMoveInstruction.SetToolTip(this.btnEditToolData, Translation.GetString("ttOpenTooldataEditor", "Open tooldata editor..."));
    }

    /// <summary>
    /// Updates usage access controls according to UAS settings.
    /// Method is called from DrawableController.
    /// </summary>
    internal void UpdateUAS()
    {
      // motion path
      this.lbSpeed.Enabled = this.cbSpeed.Enabled = ShopFloorEditorForm.UAS_EditMotionPath;
      this.lbZone.Enabled = this.cbZone.Enabled = ShopFloorEditorForm.UAS_EditMotionPath;
      this.lbTool.Enabled = this.cbTool.Enabled = ShopFloorEditorForm.UAS_EditMotionPath;
      this.lbWobj.Enabled = this.cbWobj.Enabled = ShopFloorEditorForm.UAS_EditMotionPath;

      // process data
      this.lbBead.Enabled = this.cbBead.Enabled = ShopFloorEditorForm.UAS_EditProcessData;
      this.lblGunPressure.Enabled = this.tbGunPressure.Enabled = ShopFloorEditorForm.UAS_EditProcessData;
      this.lblFlow.Enabled = this.tbFlow.Enabled = ShopFloorEditorForm.UAS_EditProcessData;
      this.lblPrePressure.Enabled = this.tbPrePressure.Enabled = ShopFloorEditorForm.UAS_EditProcessData;
      this.lblNeedleNo.Enabled = this.tbNeedleNo.Enabled = ShopFloorEditorForm.UAS_EditProcessData;
      this.lblFilterNo.Enabled = this.tbFilterNo.Enabled = ShopFloorEditorForm.UAS_EditProcessData;
      this.lblFillAmount.Enabled = this.tbFillAmount.Enabled = ShopFloorEditorForm.UAS_EditProcessData;
      this.lblFillLevel.Enabled = this.tbFillLevel.Enabled = ShopFloorEditorForm.UAS_EditProcessData;
    }

    /// <summary>
    /// Handles the ModelUpdated event of the controller to update the user control.
    /// </summary>
    /// <param name="sender">Sender of the event.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void _controller_ModelUpdated(object sender, DrawableControllerEventArgs e)
    {
      // Only selection-related reasons rebuild the view. Other model updates leave the shown
      // values alone.
      if (e.Reason == DrawableControllerReason.ProgramOpen ||
          e.Reason == DrawableControllerReason.ProgramSelected ||
          e.Reason == DrawableControllerReason.SelectionChanged)
      {
        this.RapidProgram_Update();
      }
    }

    /// <summary>
    /// Called when the RapidProgram in DrawableController has changed.
    /// </summary>
    private void RapidProgram_Update()
    {
      // Pending text edits are committed before _rapidProgram and _robTarget are replaced. This
      // way they are applied to the target that was being edited, not to the newly selected one.
      this.UpdatePendingChanges();

      _rapidProgram = _controller.RapidProgram;

      // only show parameters of a single selected MoveInstruction in Editor
      if (_rapidProgram.SelectedStatus.SelectedMoveInstructions.Count != 1)
      {
        this.Clear();
        return;
      }

      // The handler is detached from the previous target before the field is overwritten. Without
      // this, old targets would keep pushing their positions into this view.
      if (_robTarget != null)
      {
        _robTarget.ChangedPosition -= this._robTarget_ChangedPosition;
      }

      _moveInstruction = _rapidProgram.SelectedStatus.SelectedMoveInstructions.FirstOrDefault();
      _robTarget = _rapidProgram.SelectedStatus.SelectedRobTargets.FirstOrDefault();

      // An instruction without a selected robtarget is not shown, since every field depends on the
      // target.
      if (_robTarget != null)
      {
        _robTarget.ChangedPosition += this._robTarget_ChangedPosition;
       
        // only show properties of single selected MoveInstruction
        if (_rapidProgram.SelectedStatus.SelectedMoveInstructions.Count == 1)
        {
          UpdateView();
        }
      }
      else
      {
        this.Clear();
      }
    }

    /// <summary>
    /// Updates pending changes.
    /// </summary>
    internal void UpdatePendingChanges()
    {
      // Only one kind of edit is committed per call. Each TextChanged handler records only its own
      // pending box.
      if (_robtargetNameEdited)
      {
        UpdateRobtargetName();
      }
      else if (_textBoxPositionEdited != null)
      {
        UpdateRobtargetPosition(_textBoxPositionEdited);
      }
      else if (_textBoxOrientationEdited != null)
      {
        UpdateRobtargetOrientation(_textBoxOrientationEdited);
      }
      else if (_textBoxAdditionalArgEdited != null)
      {
        UpdateAdditionalArg(_textBoxAdditionalArgEdited);
      }
    }

    /// <summary>
    /// Handles the position change event of the selected robtarget.
    /// </summary>
    /// <param name="sender">Sender of the event.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void _robTarget_ChangedPosition(object sender, EventArgs e)
    {
      // The update is queued on the control's thread. The position boxes are filled with the
      // unrounded values here, unlike the two-decimal values in UpdateView.
      this.BeginInvokeCheckDisposed(() =>
      {
        this.SetTextBoxPosition(this.tbX, _robTarget.Position.X.ToString());
        this.SetTextBoxPosition(this.tbY, _robTarget.Position.Y.ToString());
        this.SetTextBoxPosition(this.tbZ, _robTarget.Position.Z.ToString());
      });
    }

    /// <summary>
    /// Handles the orientation change event of the selected robtarget.
    /// </summary>
    /// <param name="sender">Sender of the event.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void _robTarget_ChangedOrientation(object sender, EventArgs e)
    {
      this.BeginInvokeCheckDisposed(() =>
      {
        this.SetTextBoxOrientation(this.tbOrientationX, _robTarget.RotationEulerZYX.X.ToString());
        this.SetTextBoxOrientation(this.tbOrientationY, _robTarget.RotationEulerZYX.Y.ToString());
        this.SetTextBoxOrientation(this.tbOrientationZ, _robTarget.RotationEulerZYX.Z.ToString());
      });
    }

    /// <summary>
    /// Updates the view.
    /// </summary>
    private void UpdateView()
    {
      // All UI changes are queued as one block, so the lists, selections and layout are rebuilt
      // together.
      this.BeginInvokeCheckDisposed(() =>
      {
        // update tooltip texts
        this.OnTranslation();

        // This is made visible again after Clear has hidden it.
        this.Visible = true;

        // module location
        this.cbModuleLocation.Items.Clear(); // contains a dropdown list to indicate multiple module locations
        // Module locations are listed only when the instruction has one. Otherwise the cleared
        // list stays empty.
        if (_moveInstruction.ModuleLocation != null)
        {
          // get all module locations where MoveInstructions with the same robtarget are defined 
          foreach (MoveInstruction mi in _robTarget.MoveInstructions)
          {
            this.cbModuleLocation.Items.Add(mi.ModuleLocation.ToString());
          }

          // IndexOf returns -1 if the location text is not among the entries, which leaves no item
          // selected.
          this.cbModuleLocation.SelectedIndex = this.cbModuleLocation.Items.IndexOf(_moveInstruction.ModuleLocation.ToString());

          // allow user to select other module locations for this MoveInstruction
          this.cbModuleLocation.Enabled = this.cbModuleLocation.Items.Count > 1;
        }

        // robtarget name and position
        this.gbRobTarget.Enabled = !_robTarget.ReadOnly && ShopFloorEditorForm.UAS_EditMotionPath;
        
        // robtarget name
        this.cbName.Items.Clear(); // includes a dropdown list to select MoveInstructions and RobTargets associated with this MoveInstruction

        if (_moveInstruction.CirPoint != null)
        {
          // allow to enter a new name only if not all elements of this MoveL/MoveC are selected / or if one element is ToPoint / CirPoint
          if (_rapidProgram.SelectedStatus.SelectedRobTargets.Count() > 1 || cbName.Text.Equals("CirPoint") || cbName.Text.Equals("ToPoint"))
          {
            this.cbName.DropDownStyle = ComboBoxStyle.DropDownList;
          }
          else
          {
            this.cbName.DropDownStyle = ComboBoxStyle.DropDown;
          }

          // create dropdown list entry for this MoveInstruction and each associated RobTarget
          var nameEntryRobTargets = new StringBuilder();

          foreach (RobTarget robTarget in _moveInstruction.GetRobtargets())
          {
            // Names are joined with ", ". Example: targets p10 and p20 give the entry "p10, p20",
            // which stands for selecting the whole instruction.
            nameEntryRobTargets.Append(nameEntryRobTargets.Length != 0 ? ", " : "").Append(robTarget.Name);
            this.cbName.Items.Add(robTarget.Name);
          }

          this.cbName.Items.Add(nameEntryRobTargets.ToString());

          var nameEntrySelection = new StringBuilder();

          foreach (RobTarget robTarget in _rapidProgram.SelectedStatus.SelectedRobTargets)
          {
            nameEntrySelection.Append(nameEntrySelection.Length != 0 ? ", " : "").Append(robTarget.Name);
          }
       
          this.cbName.TextChanged -= this.cbName_TextChanged; // filled from code, not a rename; SetComboBoxName attaches it again
          this.cbName.SelectedIndex = this.cbName.Items.IndexOf(nameEntrySelection);

          // The box text shows the current selection even when it matches no list entry.
          this.SetComboBoxName(nameEntrySelection.ToString());
        }
        else
        {
          this.cbName.Items.Add(_robTarget.Name);
          this.cbName.TextChanged -= this.cbName_TextChanged; // filled from code, not a rename; SetComboBoxName attaches it again
          this.cbName.SelectedIndex = 0;

          this.SetComboBoxName(_robTarget.Name);

          // allow to enter a new name only if not ToPoint /  CirPoint
          if (cbName.Text.Equals("ToPoint"))
          {
            this.cbName.DropDownStyle = ComboBoxStyle.DropDownList;
          }
          else
          {
            this.cbName.DropDownStyle = ComboBoxStyle.Simple;
          }
        }

        // Position and orientation can be edited only for exactly one selected target. With
        // several targets the boxes are emptied and disabled.
        if (_rapidProgram.SelectedStatus.SelectedRobTargets.Count() == 1)
        {
          // robtarget position
          this.SetTextBoxPosition(this.tbX, Math.Round(_robTarget.Position.X, 2).ToString());
          this.SetTextBoxPosition(this.tbY, Math.Round(_robTarget.Position.Y, 2).ToString());
          this.SetTextBoxPosition(this.tbZ, Math.Round(_robTarget.Position.Z, 2).ToString());
          this.tbX.Enabled = this.tbY.Enabled = this.tbZ.Enabled = true;

          // robtarget orientation
          this.SetTextBoxOrientation(this.tbOrientationX, Math.Round(_robTarget.RotationEulerZYX.X, 2).ToString());
          this.SetTextBoxOrientation(this.tbOrientationY, Math.Round(_robTarget.RotationEulerZYX.Y, 2).ToString());
          this.SetTextBoxOrientation(this.tbOrientationZ, Math.Round(_robTarget.RotationEulerZYX.Z, 2).ToString());
          this.tbOrientationX.Enabled = this.tbOrientationY.Enabled = this.tbOrientationZ.Enabled = true;
        }
        else
        {
          this.SetTextBoxPosition(this.tbX, string.Empty);
          this.SetTextBoxPosition(this.tbY, string.Empty);
          this.SetTextBoxPosition(this.tbZ, string.Empty);
          this.tbX.Enabled = this.tbY.Enabled = this.tbZ.Enabled = false;

          this.SetTextBoxOrientation(this.tbOrientationX, string.Empty);
          this.SetTextBoxOrientation(this.tbOrientationY, string.Empty);
          this.SetTextBoxOrientation(this.tbOrientationZ, string.Empty);
          this.tbOrientationX.Enabled = this.tbOrientationY.Enabled = this.tbOrientationZ.Enabled = false;
        }

        // The parameters group is shown again after Clear has hidden it.
        this.gbParameters.Visible = true; // page (tab control) content box

        // tcp speed
        this.cbSpeed.Items.Clear();

        if (_moveInstruction.TcpSpeed != null)
        {
          this.cbSpeed.Enabled = ShopFloorEditorForm.UAS_EditMotionPath;
          
          // add all speeds from speeddata
          this.cbSpeed.Items.AddRange(_rapidProgram.SpeedData.ToArray());
          // FindIndex ignores case, so "V100" in the program matches "v100" in the list. A result
          // of -1 leaves nothing selected and triggers the slot item below.
          this.cbSpeed.SelectedIndex = _rapidProgram.SpeedData.FindIndex(s => s.Equals(_moveInstruction.TcpSpeed, StringComparison.InvariantCultureIgnoreCase));

          // add slot item if speed is not in lookup list
          if (this.cbSpeed.SelectedIndex == -1)
          {
            // An unlisted speed is still shown and kept as a selectable entry, so the view does
            // not lose the current value.
            this.cbSpeed.Items.Add(_moveInstruction.TcpSpeed);
            this.cbSpeed.SelectedItem = _moveInstruction.TcpSpeed;
          }
        }
        else
        {
          this.cbSpeed.Enabled = false;
        }

        // zone data
        this.cbZone.Items.Clear();

        if (_moveInstruction.ZoneData != null)
        {
          this.cbZone.Enabled = ShopFloorEditorForm.UAS_EditMotionPath;

          // add all zones from zonedata
          this.cbZone.Items.AddRange(_rapidProgram.ZoneData.ToArray());
          // Zone lookup works like speed: it ignores case and falls back to a slot item.
          this.cbZone.SelectedIndex = _rapidProgram.ZoneData.FindIndex(s => s.Equals(_moveInstruction.ZoneData, StringComparison.InvariantCultureIgnoreCase));

          // add slot item if zone is not in lookup list
          if (this.cbZone.SelectedIndex == -1)
          {
            this.cbZone.Items.Add(_moveInstruction.ZoneData);
            this.cbZone.SelectedItem = _moveInstruction.ZoneData;
          }
        }
        else
        {
          this.cbZone.Enabled = false;
        }

        // tooldata
        this.cbTool.Items.Clear();

        if (_moveInstruction.ToolData != null)
        {
          this.cbTool.Enabled = ShopFloorEditorForm.UAS_EditMotionPath;

          // add all tools from tooldata
          this.cbTool.Items.AddRange(_rapidProgram.ToolData.ToArray());
          // Tools are matched by name. The instruction holds tool data rather than plain text.
          this.cbTool.SelectedIndex = _rapidProgram.ToolData.FindIndex(s => s.Equals(_moveInstruction.ToolData.Name, StringComparison.InvariantCultureIgnoreCase));

          // add slot item if tool is not in lookup list
          if (this.cbTool.SelectedIndex == -1)
          {
            this.cbTool.Items.Add(_moveInstruction.ToolData.Name);
            this.cbTool.SelectedItem = _moveInstruction.ToolData.Name;
          }

          // Editing is allowed for local tool data, or for read-only tool data that exists as a
          // global variable in the robot system file. Motion-path rights are also required.
          this.btnEditToolData.Enabled = (!_moveInstruction.ToolData.ReadOnly || _shopFloorEditorForm.RobotMotionData.GetVariable(_moveInstruction.ToolData.Name) != null) && ShopFloorEditorForm.UAS_EditMotionPath;
        }
        else
        {
          this.cbTool.Enabled = false;
          this.btnEditToolData.Enabled = false;
        }

        // wobj (workobject)
        int numberOfAdditionalArgs = 0;
        this.cbWobj.Items.Clear();

        if (_moveInstruction.WobjData != null)
        {
          string selectedWobj = _moveInstruction.WobjData;

          // add "None" only first element in list
          this.cbWobj.Items.Add("None");

          // add all wobjs from wobjdata
          this.cbWobj.Items.AddRange(_rapidProgram.WobjData.ToArray());

          int index = _rapidProgram.WobjData.FindIndex(s => s.Equals(selectedWobj, StringComparison.InvariantCultureIgnoreCase));

          // put selection to none if the value is empty
          if (selectedWobj.Equals(string.Empty))
          {
            selectedWobj = "None";
          }
          else if (index == -1)
          {
            // A work object not found in the list is added so it can still be shown as selected.
            this.cbWobj.Items.Add(selectedWobj);
          }

          this.cbWobj.SelectedItem = selectedWobj;
          this.lbWobj.Visible = this.cbWobj.Visible = true;

          numberOfAdditionalArgs++;
        }
        else
        {
          this.lbWobj.Visible = this.cbWobj.Visible = false;
        }

        // beaddata
        this.cbBead.Items.Clear();

        if (_moveInstruction.BeadData != null)
        {
          string selectedBead = _moveInstruction.BeadData.Name;
          string instruction = _moveInstruction.Instruction.InstructionType.Name;

          // add "None" only in instructions providing dynamic prepare argument: MoveX -BeadData
          if (instruction.StartsWith("MoveLPrepareBeadD") || instruction.StartsWith("MoveJPrepareBeadD"))
          {
            this.cbBead.Items.Add("None");
          }

          // add all beaddata from controller installation
          this.cbBead.Items.AddRange(_rapidProgram.BeadData.ToArray());

          int index = _rapidProgram.BeadData.FindIndex(s => s.Equals(selectedBead, StringComparison.InvariantCultureIgnoreCase));

          // put selection to none if the value is empty
          if (selectedBead.Equals(string.Empty))
          {
            selectedBead = "None";
          }
          else if (index == -1 && !_moveInstruction.BeadData.Inline) // do not add slot item for inline beaddata
          {
            this.cbBead.Items.Add(selectedBead);
          }

          this.cbBead.SelectedItem = selectedBead;
          this.lbBead.Visible = this.cbBead.Visible = this.btnEditBead.Visible = true;
          // This follows the same rule as the tool button, checked against process-data rights.
          this.btnEditBead.Enabled = (!_moveInstruction.BeadData.ReadOnly || _shopFloorEditorForm.RobotMotionData.GetVariable(selectedBead) != null) && ShopFloorEditorForm.UAS_EditProcessData;

          numberOfAdditionalArgs++;
        }
        else
        {
          this.lbBead.Visible = this.cbBead.Visible = this.btnEditBead.Visible = false;
        }

        // gunpressure
        if (_moveInstruction.GunPressure != null)
        {
          // Each shown argument adds one row. The counter is passed by ref so the later rows stack
          // below it.
          DrawAdditionalArgumentWithTextBox(this.lblGunPressure, this.tbGunPressure, _moveInstruction.GunPressure, ref numberOfAdditionalArgs);
        }
        else
        {
          this.lblGunPressure.Visible = this.tbGunPressure.Visible = false;
        }

        // flow
        if (_moveInstruction.Flow != null)
        {
          DrawAdditionalArgumentWithTextBox(this.lblFlow, this.tbFlow, _moveInstruction.Flow, ref numberOfAdditionalArgs);
        }
        else
        {
          this.lblFlow.Visible = this.tbFlow.Visible = false;
        }

        // prepressure
        if (_moveInstruction.PrePressure != null)
        {
          DrawAdditionalArgumentWithTextBox(this.lblPrePressure, this.tbPrePressure, _moveInstruction.PrePressure, ref numberOfAdditionalArgs);
        }
        else
        {
          this.lblPrePressure.Visible = this.tbPrePressure.Visible = false;
        }

        // needleno
        if (_moveInstruction.NeedleNo != null)
        {
          DrawAdditionalArgumentWithTextBox(this.lblNeedleNo, this.tbNeedleNo, _moveInstruction.NeedleNo, ref numberOfAdditionalArgs);
        }
        else
        {
          this.lblNeedleNo.Visible = this.tbNeedleNo.Visible = false;
        }

        // filterno
        if (_moveInstruction.FilterNo != null)
        {
          DrawAdditionalArgumentWithTextBox(this.lblFilterNo, this.tbFilterNo, _moveInstruction.FilterNo, ref numberOfAdditionalArgs);
        }
        else
        {
          this.lblFilterNo.Visible = this.tbFilterNo.Visible = false;
        }

        // fillamount and fillevel
        if (_moveInstruction.FillAmount != null && _moveInstruction.FillLevel != null)
        {
          DrawAdditionalArgumentWithTextBox(this.lblFillAmount, this.tbFillAmount, _moveInstruction.FillAmount, ref numberOfAdditionalArgs);
          DrawAdditionalArgumentWithTextBox(this.lblFillLevel, this.tbFillLevel, _moveInstruction.FillLevel, ref numberOfAdditionalArgs);
        
          // "or" option
          this.tbFillAmount.Enabled = _moveInstruction.FillLevel.Equals(string.Empty);
          this.tbFillLevel.Enabled = _moveInstruction.FillAmount.Equals(string.Empty);
        }
        else
        {
          this.lblFillAmount.Visible = this.tbFillAmount.Visible = false;
          this.lblFillLevel.Visible = this.tbFillLevel.Visible = false;
        }

        // adapt parameters size set group box size and scroll area
        gbParameters.Size = new Size(gbParameters.Size.Width, (int)((111 + 30 * numberOfAdditionalArgs) * _shopFloorEditorForm.DpiFactor));
        // The minimum scroll height uses the same 30-pixel step on top of a 700-pixel base, so the
        // last visible argument row can be scrolled into view.
        _shopFloorEditorForm.SetMoveInstructionEditorAutoScrollMinSize(new Size(0, (int)((700 + 30 * numberOfAdditionalArgs) * _shopFloorEditorForm.DpiFactor)));

        // Errors from the previously shown instruction are removed.
        this.errorProvider.Clear();
      });
    }

    /// <summary>
    /// Draws a parameter with a label and texbox to the GUI.
    /// </summary>
    /// <param name="label">The Label control to edit.</param>
    /// <param name="textbox">The TextBox control to edit.</param>
    /// <param name="value">Additional argument value.</param>
    /// <param name="numberOfAdditionalArgs">Number of additional arguments before / including this one</param>
    /// <returns>The number of additional arguments which were processed so far.</returns>
    private int DrawAdditionalArgumentWithTextBox(Label label, TextBox textbox, string value, ref int numberOfAdditionalArgs)
    {
      // The counter is incremented before the position is computed, so the first text argument
      // goes one row below the combo boxes already counted by the caller.
      numberOfAdditionalArgs++;

      // Each shown text argument moves one 30-pixel row down, scaled by the DPI factor. The label
      // sits 4 pixels lower than the text box so both line up. Example: WObj, Bead and GunPressure
      // give n = 3, so the label y is (85 + 90) * 1.25 = 218 at a factor of 1.25. The cast to int
      // truncates the 218.75 result.
      label.Location = new System.Drawing.Point(label.Location.X, (int)((85 + 30 * numberOfAdditionalArgs) * _shopFloorEditorForm.DpiFactor));
      textbox.Location = new System.Drawing.Point(textbox.Location.X, (int)((81 + 30 * numberOfAdditionalArgs) * _shopFloorEditorForm.DpiFactor));

      label.Visible = textbox.Visible = true;
      this.SetTextBoxAdditionalArg(textbox, value);

      return numberOfAdditionalArgs;
    }

    /// <summary>
    /// Clears and hides the view.
    /// </summary>
    internal void Clear()
    {
      this.BeginInvokeCheckDisposed(() =>
      {
        // The name is cleared without setting the pending-rename flag.
        this.SetComboBoxName(string.Empty);
        this.cbName.DropDownStyle = ComboBoxStyle.Simple;

        this.SetTextBoxPosition(this.tbX, string.Empty);
        this.SetTextBoxPosition(this.tbY, string.Empty);
        this.SetTextBoxPosition(this.tbZ, string.Empty);
        // The boxes are re-enabled so that the next UpdateView starts from a known state.
        this.tbX.Enabled = this.tbY.Enabled = this.tbZ.Enabled = true;

        this.SetTextBoxOrientation(this.tbOrientationX, string.Empty);
        this.SetTextBoxOrientation(this.tbOrientationY, string.Empty);
        this.SetTextBoxOrientation(this.tbOrientationZ, string.Empty);
        this.tbOrientationX.Enabled = this.tbOrientationY.Enabled = this.tbOrientationZ.Enabled = true;

        this.Visible = false;
        this.gbParameters.Visible = false;

        // A zero minimum size removes the extra scroll area added for the parameter rows.
        _shopFloorEditorForm.SetMoveInstructionEditorAutoScrollMinSize(new Size(0, 0));
      });
    }

    /// <summary>
    /// Handles the module location selection changed event to select the MoveInstruction in the UI.
    /// This supports multiple module locations for one RobTarget.
    /// </summary>
    /// <param name="sender">Sender of the event, here the ComboBox.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void cbModuleLocation_SelectionChangeCommitted(object sender, EventArgs e)
    {
      if (_robTarget != null)
      {
        // The combo items were added in the order of _robTarget.MoveInstructions, so the selected
        // index maps back to the same instruction.
        MoveInstruction selectedMoveInstruction = _robTarget.MoveInstructions[this.cbModuleLocation.SelectedIndex];
        _controller.SelectionComponent.MoveInstructionSelectCommand(selectedMoveInstruction, SelectionComponent.SelectCommand.Select);
      }
    }

    /// <summary>
    /// Handle the module name selection changed event.
    /// </summary>
    /// <param name="sender">Sender of the event, here the ComboBox.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void cbName_SelectionChangeCommitted(object sender, EventArgs e)
    {
      if (_moveInstruction != null)
      {
        if (_moveInstruction.CirPoint != null)
        {
          // The indices follow the item order built in UpdateView. Cases 0 and 1 assume
          // GetRobtargets returns the CirPoint first and the ToPoint second, and case 2 is the
          // joined entry for the whole instruction.
          switch (this.cbName.SelectedIndex)
          {
            case 0:
              _controller.SelectionComponent.RobTargetSelectCommand(_moveInstruction.CirPoint, SelectionComponent.SelectCommand.Select);
              break;
            case 1:
              _controller.SelectionComponent.RobTargetSelectCommand(_moveInstruction.ToPoint, SelectionComponent.SelectCommand.Select);
              break;
            case 2:
              _controller.SelectionComponent.MoveInstructionSelectCommand(_moveInstruction, SelectionComponent.SelectCommand.Select);
              break;
            default:
              break;
          }
        }
        else
        {
          // A linear move has only one entry, so selecting it always selects the ToPoint.
          _controller.SelectionComponent.RobTargetSelectCommand(_moveInstruction.ToPoint, SelectionComponent.SelectCommand.Select);
        }
      }
    }

    /// <summary>
    /// Handle the SelectionChangeCommitted event of the cbSpeed control.
    /// </summary>
    /// <param name="sender">Sender of the event, here the ComboBox.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void cbSpeeds_SelectionChangeCommitted(object sender, EventArgs e)
    {
      if (_moveInstruction != null)
      {
        // SelectedItem is the speed text itself, including a slot item added for a speed not found
        // in the list.
        _controller.Execute(new EditSpeedCommand(_moveInstruction, _rapidProgram, this.cbSpeed.SelectedItem.ToString()));
      }
    }

    /// <summary>
    /// Handle the zone data changed event.
    /// </summary>
    /// <param name="sender">Sender of the event, here the ComboBox.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void cbZone_SelectionChangeCommitted(object sender, EventArgs e)
    {
      if (_moveInstruction != null)
      {
        _controller.Execute(new EditZoneCommand(_moveInstruction, _rapidProgram, this.cbZone.SelectedItem.ToString()));
      }
    }

    /// <summary>
    /// Handle the tool change event.
    /// </summary>
    /// <param name="sender">Sender of the event, here the ComboBox.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void cbTool_SelectionChangeCommitted(object sender, EventArgs e)
    {
      if (_moveInstruction != null)
      {
        _controller.Execute(new EditToolCommand(_moveInstruction, _rapidProgram, this.cbTool.SelectedItem.ToString()));
      }
    }

    /// <summary>
    /// Handle the wobj (workobject) SelectionChangeCommitted event of the control.
    /// </summary>
    /// <param name="sender">Sender of the event, here the ComboBox.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void cbWobj_SelectionChangeCommitted(object sender, EventArgs e)
    {
      // "None" is the display text for an empty work object argument and is sent as string.Empty.
      string wobj = cbWobj.SelectedItem.ToString();

      // convert "None" to string.empty
      if (wobj.Equals("None"))
      {
        wobj = string.Empty;
      }

      // "None" has already been turned into an empty string, so selecting the current value
      // produces no command.
      if (_moveInstruction != null && wobj != _moveInstruction.GetArgumentText("WObj"))
      {
        _controller.Execute(new SetMoveInstrOptionalArgCommand(_moveInstruction, _rapidProgram, "WObj", wobj));
      }
    }

    /// <summary>
    /// Handles the click event to edit the tooldata variable of the selected tooldata.
    /// Opens the tooldata editor to view and edit all its values.
    /// </summary>
    /// <param name="sender">Sender of the event, here the Button.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void BtnEditToolData_Click(object sender, EventArgs e)
    {
      RobotMotionData robotMotionData = null;
      ToolData toolData = _moveInstruction.ToolData;
      
      string varName = toolData.Name;
      Variable varGlobal = null;
      
      string header = Translation.GetString("LocalToolDataHeader", "Local tooldata: {0}");

      // if tooldata is read-only, get the global tooldata variable from the robot system file
      if (toolData.ReadOnly)
      {
        robotMotionData = _shopFloorEditorForm.RobotMotionData;

        // reload latest data from the system file in case of titles without inline tooldata, which are configured in SFE_Settings.xml
        // this is necessary if a user has modified the variable with 3rd party tools and wants to profit from the changes without closing the shop floor editor
        robotMotionData.Reload();

        varGlobal = robotMotionData.GetVariable(varName);
        if (varGlobal != null)
        {
          // show global tooldata but from variable parser, to support robot version and keep order of record items
          header = Translation.GetString("GlobalToolDataHeader", "Global tooldata: {0}");
          // An editable inlined copy of the global variable is built for the dialog. The global
          // file itself changes only through robotMotionData below.
          toolData = new ToolData(varName, varGlobal.Value, RapidProgram.NumberFormatInfo, isReadOnly: false, isInlined: true);
        }
        else
        {
          string text = Translation.GetString("ToolDataNotFound", "Tooldata variable '{0}' not found in robot system file '{1}'");
          Logger.Operator.LogErrorMessage(true, Translation.GetString("ShopFloorEditor"), string.Format(text, varName, robotMotionData.Filename));
          // Without the global variable there is nothing to edit, so the dialog is not opened.
          return;
        }
      }
      
      // create viewmodel
      ToolDataEditorViewModel toolDataForm = new ToolDataEditorViewModel(string.Format(header, varName), toolData);

      // create dialog
      ToolDataEditorDialog dialog = new ToolDataEditorDialog();
      dialog.Translate();
      dialog.DataContext = toolDataForm;

      // disable pick at graphical view to make up/down scroll commands working at tool textbox
      _controller.GraphicalViewClickAllowed = false;

      if (dialog.ShowDialog() == true)
      {
        // get tooldata from viewmodel
        string tooldataString = toolDataForm.ToString();

        // Local tool data goes through an undoable command. Global tool data is written to the
        // system file instead.
        if (varGlobal == null)
        {
          _controller.Execute(new EditToolDataCommand(varName, _rapidProgram, tooldataString));
        }
        else if (robotMotionData.EditToolDataVariable(varName, tooldataString))
        {
          string text = Translation.GetString("ToolDataSaveWarning", "Modification of tool data will influence on global tooldata variable");

          // The system file is saved only after the user confirms, because this change cannot be
          // undone.
          if (ShowSaveOnSysFileWarning(text, varName, robotMotionData.Filename, tooldataString) == DialogResult.Yes)
          {
            robotMotionData.Save();

            text = Translation.GetString("InfoToolDataChanged", "Tooldata variable '{0}' in robot system file '{1}' is modified. New values are '{2}'");
            Logger.Operator.LogInformationMessage(Translation.GetString("ShopFloorEditor"), string.Format(text, varName, robotMotionData.Filename, tooldataString));
          }
        }
        else
        {
          string text = Translation.GetString("ToolDataNotChanged", "Edit of tooldata variable '{0}' in robot system file '{1}' failed");
          Logger.Operator.LogErrorMessage(true, Translation.GetString("ShopFloorEditor"), string.Format(text, varName, robotMotionData.Filename));
        }
      }

      // enable pick at graphical view again
      _controller.GraphicalViewClickAllowed = true;
    }

    /// <summary>
    /// Handle the bead data change event.
    /// </summary>
    /// <param name="sender">Sender of the event, here the ComboBox.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void cbBead_SelectionChangeCommitted(object sender, EventArgs e)
    {
      string bead = cbBead.SelectedItem.ToString();

      // convert "None" to string.empty
      if (bead.Equals("None"))
      {
        bead = string.Empty;
      }

      // The argument text is compared first so that reselecting the current bead adds no undo
      // entry.
      if (_moveInstruction != null && bead != _moveInstruction.GetArgumentText("Bead"))
      {
        _controller.Execute(new SetMoveInstrOptionalArgCommand(_moveInstruction, _rapidProgram, "Bead", bead));
      }
    }

    /// <summary>
    /// Handles the click event to edit the beaddata variable of the selected beaddata.
    /// Opens the beaddata editor to view and edit all its values.
    /// </summary>
    /// <param name="sender">Sender of the event, here the Button.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void btnEditBead_Click(object sender, EventArgs e)
    {
      RobotMotionData robotMotionData = null;
      BeadData beadData = _moveInstruction.BeadData;

      string varName = beadData.Name;
      Variable varGlobal = null;
      
      string header = Translation.GetString("LocalBeadDataHeader", "Local beaddata: {0}");

      // if beaddata is read-only, get the global beaddata variable from the robot system file
      if (beadData.ReadOnly)
      {
        robotMotionData = _shopFloorEditorForm.RobotMotionData;

        // reload latest data from the system file in case of titles without inline beaddata, which are configured in SFE_Settings.xml
        // this is necessary if a user has modified the variable with 3rd party tools and wants to profit from the changes without closing the shop floor editor
        robotMotionData.Reload();

        varGlobal = robotMotionData.GetVariable(varName);
        if (varGlobal != null)
        {
          // show global beaddata
          header = Translation.GetString("GlobalBeadDataHeader", "Global beaddata: {0}");
          beadData = new BeadData(varName, varGlobal.Value.ToString(), isReadOnly: false, isInlined: true);
        }
        else
        {
          string text = Translation.GetString("BeadDataNotFound", "Beaddata variable '{0}' not found in robot system file '{1}'");
          Logger.Operator.LogErrorMessage(true, Translation.GetString("ShopFloorEditor"), string.Format(text, varName, robotMotionData.Filename));
          return;
        }
      }

      // validation if the beaddata RecordItem number is aligned with SFE_Settings.xml
      if (_shopFloorEditorForm.BeadDataDef.RecordItems.Count != beadData.RecordItems.Count)
      {
        string warning = Translation.GetString("BeadDataNumberMismatchText", "Number of record items in beaddata definition (SFE_Settings.xml) does not match the parser configuration");
        Logger.Operator.LogErrorMessage(true, Translation.GetString("ShopFloorEditor"), warning);
        return;
      }

      // validation if the beaddata RecordItem types are aligned with SFE_Settings.xml
      var viewModelList = new System.Collections.Generic.List<BeadDataRecordItemViewModel>();

      foreach (RecordItem recordItem in _shopFloorEditorForm.BeadDataDef.RecordItems)
      {
        int index = _shopFloorEditorForm.BeadDataDef.RecordItems.IndexOf(recordItem);

        // Items are matched by position, so the definition and the parsed bead data must list
        // their items in the same order.
        if (!recordItem.Type.Equals(beadData.RecordItems[index].Type))
        {
          string warning = Translation.GetString("BeadDataTypeMismatchText", "Record item type in beaddata definition (SFE_Settings.xml) does not match the parser configuration");
          Logger.Operator.LogErrorMessage(true, Translation.GetString("ShopFloorEditor"), warning);
          return;
        }

        // The view model keeps the definition's display name and editable flag but the variable's
        // current value.
        viewModelList.Add(new BeadDataRecordItemViewModel(recordItem.DisplayName, beadData.RecordItems[index].Value, recordItem.Type, recordItem.Editable));
      }
      
      // show bead data editor
      BeadDataEditorDialog dialog = new BeadDataEditorDialog(string.Format(header, varName));
      dialog.Translate();
      
      dialog.DataContext = viewModelList;

      // disable pick at graphical view to make up/down scroll commands working at beaddata textbox
      _controller.GraphicalViewClickAllowed = false;

      if (dialog.ShowDialog() == true)
      {
        // get bead data items from viewmodel
        foreach (BeadDataRecordItemViewModel model in viewModelList)
        {
          // viewModelList was built in the same order as RecordItems, so the index maps each
          // edited value back to its item.
          int index = viewModelList.IndexOf(model);
          beadData.RecordItems[index].Value = model.Value;
        }

        // Local bead data is changed through an undoable command, and global bead data is written
        // to the system file.
        if (varGlobal == null)
        {
          _controller.Execute(new EditBeadDataRecordItemCommand(_rapidProgram, beadData));
        }
        else if (robotMotionData.EditBeadDataRecordItem(beadData))
        {
          string text = Translation.GetString("BeadDataSaveWarning", "Modification of bead data will influence on global beaddata variable");
          string values = string.Format("'{0}'", beadData.ToString());

          if (ShowSaveOnSysFileWarning(text, varName, robotMotionData.Filename, values) == DialogResult.Yes)
          {
            robotMotionData.Save();

            text = Translation.GetString("InfoBeadDataChanged", "Beaddata variable '{0}' in robot system file '{1}' is modified. New values are '{2}'");
            Logger.Operator.LogInformationMessage(Translation.GetString("ShopFloorEditor"), string.Format(text, varName, robotMotionData.Filename, values));
          }
        }
        else
        {
          string text = Translation.GetString("BeadDataNotChanged", "Edit of beaddata variable '{0}' in robot system file '{1}' failed");
          Logger.Operator.LogErrorMessage(true, Translation.GetString("ShopFloorEditor"), string.Format(text, varName, robotMotionData.Filename));
        }
      }

      // enable pick at graphical view again
      _controller.GraphicalViewClickAllowed = true;
    }

    /// <summary>
    /// Shows the save on system file warning dialog.
    /// </summary>
    /// <param name="text">User defined warning text.</param>
    /// <param name="variableName">Name of edited system file variable.</param>
    /// <param name="filename">Filename which contains the variable.</param>
    /// <param name="variableData">New data of the variable.</param>
    /// <returns>Simple dialog result.</returns>
    private DialogResult ShowSaveOnSysFileWarning(string text, string variableName, string filename, string variableData)
    {
      // The warning states that no undo is possible, which is why saving is left to the user's
      // answer.
      string warning = Translation.GetString("SaveOnSysFileWarningText", "{0} '{1}' located in robot system file '{2}'.\nNew variable data is {3}.\nUndo function is not supported.\nAre you sure you want to save?");
      string caption = Translation.GetString("SaveOnSysFileWarningCaption", "Save data in robot system file");

      return MessageBox.Show(this, string.Format(warning, text, variableName, filename, variableData), caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
    }
    
    /// <summary>
    /// Handles the key down event of the robtarget name ComboBox to set the edit flag.
    /// </summary>
    /// <param name="sender">Sender of the event, here the ComboBox control.</param>
    /// <param name="e">KeyEventArgs of the event.</param>
    private void cbName_KeyDown(object sender, KeyEventArgs e)
    {
      if (sender is ComboBox comboBox)
      {
        switch (e.KeyCode)
        {
          case Keys.Enter:
            // update value, consider accessorily input of ENTER key, e.g. after click at graphical view
            this.UpdateRobtargetName();

            // avoid "ding" noise raised by key press processing
            e.SuppressKeyPress = true;
            break;

          case Keys.Escape:
            // revert changes
            _robtargetNameEdited = false;
            this.errorProvider.Clear();
            // Escape clears the pending flag first, so assigning the old name does not leave a
            // rename pending.
            comboBox.Text = _robTarget.Name;
            break;

          default:
            break;
        }
      }
    }

    /// <summary>
    /// Handles the leave event of the robtarget name ComboBox
    /// to store pending edited values.
    /// </summary>
    /// <param name="sender">Sender of the event, here the ComboBox control.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void cbName_Leave(object sender, EventArgs e)
    {
      if (_robtargetNameEdited)
      {
        // Leaving the box commits only a recorded edit.
        this.UpdateRobtargetName();
      }
    }

    /// <summary>
    /// Stores the robtarget name to the model if edited. Performs value validation.
    /// </summary>
    private void UpdateRobtargetName()
    {
      // The flag is cleared first so the rename runs at most once, even if executing the command
      // leads back into UpdatePendingChanges.
      _robtargetNameEdited = false;

      if (_robTarget != null &&
          this.cbName.Text != _robTarget.Name &&
          this.IsValidRobtargetName(this.cbName, _robTarget))
      {
        this.errorProvider.Clear();

        // execute command instead of touching dedicated drawable properties only, for undo support
        _controller.Execute(new RenameRobTargetCommand(_robTarget, _rapidProgram, this.cbName.Text));
      }
    }

    /// <summary>
    /// Handles the text changed event of the robtarget name ComboBox to set the edit flag.
    /// </summary>
    /// <param name="sender">Sender of the event, here the ComboBox control.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void cbName_TextChanged(object sender, EventArgs e)
    {
      _robtargetNameEdited = true;
    }

    /// <summary>
    /// Sets the text of the robtarget name ComboBox without forwarding the change event.
    /// </summary>
    /// <param name="name">New robtarget name, string.Empty for clear behavior.</param>
    private void SetComboBoxName(string name)
    {
      // The handler is detached so that filling the box from code is not recorded as a user edit.
      // A recorded edit would later be committed by UpdatePendingChanges.
      this.cbName.TextChanged -= this.cbName_TextChanged;
      this.cbName.Text = name;
      this.cbName.TextChanged += this.cbName_TextChanged;
    }

    /// <summary>
    /// Validates the value of the specified ComboBox for changing the robtarget name.
    /// </summary>
    /// <param name="comboBox">ComboBox control to validate.</param>
    /// <param name="robtarget">The current RobTarget.</param>
    /// <returns>True if input is valid; otherwise, false.</returns>
    private bool IsValidRobtargetName(ComboBox comboBox, RobTarget robtarget)
    {
      // perform a manual consistency validation, because there are no stared preconditions available
      if (string.IsNullOrWhiteSpace(comboBox.Text))
      {
        this.errorProvider.SetError(comboBox, Translation.GetString("NoName", "No name is given!"));
        return false;
      }

      // A RAPID identifier must begin with a letter. The empty case has already been rejected
      // above, so Text[0] exists.
      if (!char.IsLetter(comboBox.Text[0]))
      {
        this.errorProvider.SetError(comboBox, Translation.GetString("LetterFirst", "First character is not a letter!"));
        return false;
      }

      string name = comboBox.Text;

      for (int i = 0; i < name.Length; i++)
      {
        char c = name[i];

        // Letters, digits and underscore are valid. Control characters are let through to match
        // the key filter.
        if (!char.IsLetterOrDigit(c) &&
            !char.IsControl(c) &&
            c != '_')
        {
          this.errorProvider.SetError(comboBox, Translation.GetString("InvalidName", "Invalid name!"));
          return false;
        }
      }

      // This runs last, so format errors are reported before a duplicate name is.
      if (!this.CheckUniqueRobTargetName(comboBox.Text))
      {
        this.errorProvider.SetError(comboBox, Translation.GetString("NameAlready", "Name is already in use!"));
        return false;
      }

      return true;
    }

    /// <summary>
    /// Handles the key press event to evaluate valid key input for the name of MoveInstructions and RobTargets.
    /// Rapid identifiers do not accept special characters, key input events are enabled for letter, digits and control events (e.g. BACKSPACE)
    /// </summary>
    /// <param name="sender">Sender of the event, here the owner control.</param>
    /// <param name="e">KeyPressEventArgs of the event.</param>
    private void cbName_KeyPress(object sender, KeyPressEventArgs e)
    {
      // The filter blocks typed characters other than letters, digits, underscore and control
      // keys. Pasted text is still checked in IsValidRobtargetName.
      if (!char.IsLetterOrDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
      {
        if (e.KeyChar != '_')
        {
          e.Handled = true;
        }
      }
    }

    /// <summary>
    /// Checks if an other RobTarget with the given name already exists.
    /// </summary>
    /// <param name="name">The name of the RobTarget to validate.</param>
    /// <returns>Boolean value, true if the name is valid, false if it is already existing.</returns>
    private bool CheckUniqueRobTargetName(string name)
    {
      bool isUnique = true;

      // The comparison is exact and case-sensitive, and the list includes the current target. An
      // unchanged name never gets here, because the caller first compares the text with the
      // current name.
      foreach (RobTarget robTarget in _rapidProgram.GetRobTargets().ToList())
      {
        if (robTarget.Name == name)
        {
          isUnique = false;
        }
      }

      return isUnique;
    }

    /// <summary>
    /// Handles the key down event of the robtarget position textbox to set edited values.
    /// </summary>
    /// <param name="sender">Sender of the event, here the TextBox control.</param>
    /// <param name="e">KeyEventArgs of the event.</param>
    private void tbPosition_KeyDown(object sender, KeyEventArgs e)
    {
      if (sender is TextBox textBox)
      {
        // The same Tag parsing as in UpdateRobtargetPosition. A text box without a valid axis tag
        // cannot use these handlers.
        Axis? axis = (Axis)Enum.Parse(typeof(Axis), (string)textBox.Tag);

        if (axis.HasValue)
        {
          Vector3 axisVector = new AxisInfo(axis.Value).Vector;

          switch (e.KeyCode)
          {
            case Keys.Enter:
              // The flag is cleared before the command runs. The command's model update can call
              // UpdatePendingChanges, which would otherwise commit the same edit a second time.
              _textBoxPositionEdited = null; // unset flag here for immediate update
              if (this.IsNumber(textBox, out float value))
              {
                this.errorProvider.Clear();

                this.EditRobtargetPosition(value, axisVector, _robTarget);
              }

              // avoid ding noise
              e.SuppressKeyPress = true;
              break;

            case Keys.Escape:
              _textBoxPositionEdited = null; // unset flag here for immediate update
              this.errorProvider.Clear();
              // Escape restores the model value and drops the pending flag, so the later Leave
              // event commits nothing.
              textBox.Text = Vector3.Dot(_robTarget.Position, axisVector).ToString();
              break;
          }
        }
      }
    }

    /// <summary>
    /// Handles the leave event of the robtarget position textbox to store pending edited values.
    /// </summary>
    /// <param name="sender">Sender of the event, here the TextBox control.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void tbPosition_Leave(object sender, EventArgs e)
    {
      if (sender is TextBox textBox)
      {
        this.UpdateRobtargetPosition(textBox);
      }
    }

    /// <summary>
    /// Stores the robtarget position to the model if edited. Performs value validation.
    /// </summary>
    /// <param name="textBox">Edited TextBox control which contains the new position coordinate.</param>
    private void UpdateRobtargetPosition(TextBox textBox)
    {
      // required to avoid double event processing
      _textBoxPositionEdited = null;

      // The Tag set in the designer ("X", "Y" or "Z") is parsed into an Axis. Enum.Parse throws on
      // any other tag value.
      Axis? axis = (Axis)Enum.Parse(typeof(Axis), (string)textBox.Tag);

      if (axis.HasValue)
      {
        Vector3 axisVector = new AxisInfo(axis.Value).Vector;

        // only update model if the text has changed
        if (_robTarget != null && textBox.Text != Math.Round(Vector3.Dot(_robTarget.Position, axisVector), 2).ToString())
        {
          if (this.IsNumber(textBox, out float value))
          {
            this.errorProvider.Clear();
            this.EditRobtargetPosition(value, axisVector, _robTarget);
          }
        }
      }
    }

    /// <summary>
    /// Handles the text changed event of the robtarget position textbox to forward user's input changes.
    /// </summary>
    /// <param name="sender">Sender of the event, here the TextBox control.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void tbPosition_TextChanged(object sender, EventArgs e)
    {
      _textBoxPositionEdited = sender as TextBox;
    }

    /// <summary>
    /// Executes a model command to change the position of the robtarget.
    /// This is used both for key event (e.g. ENTER) and for component losing focus events.
    /// </summary>
    /// <param name="value">New value of the position element along degree of freedom.</param>
    /// <param name="axisVector">Vector3 which defines the axis.</param>
    /// <param name="robtarget">RobTarget which position shall be changed.</param>
    private void EditRobtargetPosition(float value, Vector3 axisVector, RobTarget robtarget)
    {
      // Replaces only the edited coordinate and keeps the other two. Vector3.One - axisVector
      // masks out the edited axis, and value * axisVector puts the new value in its place.
      // Example: position (10, 20, 30), axis Y = (0, 1, 0), value 5 gives (1, 0, 1) * (10, 20, 30)
      // + (0, 5, 0) = (10, 5, 30).
      Vector3 position = (Vector3.One - axisVector) * robtarget.Position + (value * axisVector);

      // execute command instead of touching dedicated drawable properties only, for undo support
      _controller.Execute(new EditTargetPositionCommand(robtarget, _rapidProgram, position));
    }

    /// <summary>
    /// Sets the text of the position textbox without forwarding the change event.
    /// </summary>
    /// <param name="textbox">TextBox control to set the text of.</param>
    /// <param name="position">The new robtarget position to set.</param>
    private void SetTextBoxPosition(TextBox textbox, string position)
    {
      // Detaching the handler keeps _textBoxPositionEdited unset while the view writes model
      // values into the box.
      textbox.TextChanged -= this.tbPosition_TextChanged;
      textbox.Text = position;
      textbox.TextChanged += this.tbPosition_TextChanged;
    }

    /// <summary>
    /// Checks the content of the TextBox to be a valid float number.
    /// </summary>
    /// <param name="textbox">TextBox to check.</param>
    /// <param name="result">Variable where the float number is stored.</param>
    /// <returns>True if the text content a valid float number.</returns>
    private bool IsNumber(TextBox textbox, out float result)
    {
      // TryParse uses the current culture, so the accepted decimal separator depends on the system
      // settings.
      if (!float.TryParse(textbox.Text, out result))
      {
        this.errorProvider.SetError(textbox, Translation.GetString("ValueNotANnumber", "Value is not a number!"));
        return false;
      }

      return true;
    }
    
    /// <summary>
    /// Handles the key press event of the robtarget position textbox to evaluate valid key input.
    /// Digits, dot and minus sign are enabled.
    /// </summary>
    /// <param name="sender">Sender of the event, here the owner control.</param>
    /// <param name="e">KeyPressEventArgs of the event.</param>
    private void tbPosition_KeyPress(object sender, KeyPressEventArgs e)
    {
      // Only digits, '.', '-' and control keys get through. The position of the minus sign is not
      // checked here, so IsNumber still has to reject text such as "1-2".
      if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
      {
        if (e.KeyChar != '.' && e.KeyChar != '-')
        {
          e.Handled = true;
        }
      }
    }

    /// <summary>
    /// Handles the key up event of the nudTranslationUpdate control
    /// to check numeric user input.
    /// </summary>
    /// <param name="sender">Sender of the event, here the owner control.</param>
    /// <param name="e">KeyEventArgs of the event.</param>
    private void nudTranslationUpdate_KeyUp(object sender, KeyEventArgs e)
    {
      // get number from box with period as decimal fraction
      if (Decimal.TryParse(this.nudTranslationUpdate.Text, out decimal numericValue) && numericValue != 0)
      {
        this.btnTranslationApplyPlus.Enabled = this.btnTranslationApplyMinus.Enabled = true;
      }
      else
      {
        this.btnTranslationApplyPlus.Enabled = this.btnTranslationApplyMinus.Enabled = false;
      }
    }

    /// <summary>
    /// Handles the changed value event of the nudTranslationUpdate control.
    /// </summary>
    /// <param name="sender">Sender of the event, here the owner control.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void nudTranslationUpdate_ValueChanged(object sender, EventArgs e)
    {
      // A zero offset would create a command with no effect, so the apply buttons are disabled.
      if (this.nudTranslationUpdate.Value != 0)
      {
        this.btnTranslationApplyPlus.Enabled = this.btnTranslationApplyMinus.Enabled = true;
      }
      else
      {
        this.btnTranslationApplyPlus.Enabled = this.btnTranslationApplyMinus.Enabled = false;
      }
    }

    /// <summary>
    /// Handles the click event of the btnTranslationApplyPlus to update the position like the local axis applied.
    /// </summary>
    /// <param name="sender">Sender of the event, here the owner control.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void btnTranslationApplyPlus_Click(object sender, EventArgs e)
    {
      this.OffsetTranslation((float)this.nudTranslationUpdate.Value);
    }

    /// <summary>
    /// Handles the click event of the btnTranslationApplyMinus to update the position like the local axis applied.
    /// </summary>
    /// <param name="sender">Sender of the event, here the owner control.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void btnTranslationApplyMinus_Click(object sender, EventArgs e)
    {
      this.OffsetTranslation(-(float)this.nudTranslationUpdate.Value);
    }

    /// <summary>
    /// Method to execute the translation of the robtarget.
    /// </summary>
    /// <param name="offsetValue">The value which shall be added/ let subtracted.</param>
    private void OffsetTranslation(float offsetValue)
    {  
      // new position for RobTarget
      Vector3 position = new Vector3();

      if (this.rbToolCoordinate.Checked)
      {
        Vector3 axisVectorTcp = new Vector3();

        if (this.rbTx.Checked)
        {
          axisVectorTcp = Vector3.UnitX;
        }
        else if (this.rbTy.Checked)
        {
          axisVectorTcp = Vector3.UnitY;
        }
        else if (this.rbTz.Checked)
        {
          axisVectorTcp = Vector3.UnitZ;
        }

        // In tool coordinates the chosen unit axis is rotated by the target orientation before the
        // offset is applied. Example: with the target turned 90 degrees about Z, Tx maps to world
        // Y, so +5 moves the target 5 along world Y.
        Matrix matrix = Matrix.CreateFromQuaternion(_robTarget.Rotation);
        Vector3 axisVector = Vector3.Transform(axisVectorTcp, matrix);
        position = _robTarget.Position + offsetValue * axisVector;
      }
      else
      {
        // x axis translation
        if (this.rbTx.Checked)
        {
          // In object coordinates the offset is added directly to one world component. Example: X
          // = 100 with offset -2.5 gives 97.5.
          position = new Vector3(_robTarget.Position.X + offsetValue, _robTarget.Position.Y, _robTarget.Position.Z);
        }

        // y axis translation
        else if (this.rbTy.Checked)
        {
          position = new Vector3(_robTarget.Position.X, _robTarget.Position.Y + offsetValue, _robTarget.Position.Z);
        }

        // z axis translation
        else if (this.rbTz.Checked)
        {
          position = new Vector3(_robTarget.Position.X, _robTarget.Position.Y, _robTarget.Position.Z + offsetValue);
        }
      }

      // If no axis radio button is checked, position keeps its default of (0, 0, 0) in the object
      // branch and this command moves the target to the origin. In the tool branch the offset is
      // zero, so the target stays where it is.
      _controller.Execute(new EditTargetPositionCommand(_robTarget, _rapidProgram, position));
    }

    /// <summary>
    /// Handles the key down event of the robtarget orientation textbox to set edited values.
    /// </summary>
    /// <param name="sender">Sender of the event, here the TextBox control.</param>
    /// <param name="e">KeyEventArgs of the event.</param>
    private void tbOrientation_KeyDown(object sender, KeyEventArgs e)
    {
      if (sender is TextBox textBox)
      {
        Axis? axis = (Axis)Enum.Parse(typeof(Axis), (string)textBox.Tag);

        if (axis.HasValue)
        {
          Vector3 axisVector = new AxisInfo(axis.Value).Vector;

          switch (e.KeyCode)
          {
            case Keys.Enter:
              _textBoxOrientationEdited = null; // unset flag here for immediate update
              // IsInRange runs only after IsNumber succeeds, because the && short-circuits. Its
              // float.Parse depends on that order.
              if (this.IsNumber(textBox, out float value) && this.IsInRange(textBox))
              {
                this.errorProvider.Clear();

                this.EditRobtargetOrientation(value, axisVector, _robTarget);
              }

              // avoid ding noise
              e.SuppressKeyPress = true;
              break;

            case Keys.Escape:
              _textBoxOrientationEdited = null; // unset flag here for immediate update
              this.errorProvider.Clear();
              // Escape restores the current Euler angle from the model and discards the typed
              // text.
              textBox.Text = Vector3.Dot(_robTarget.RotationEulerZYX, axisVector).ToString();
              break;
          }
        }
      }
    }

    /// <summary>
    /// Check the text inside the textbox to be in the expected range.
    /// X and Z [-180,180]
    /// Y [-90,90]
    /// </summary>
    /// <param name="textbox">The TextBox to check.</param>
    /// <returns>True if the range is fitting.</returns>
    private bool IsInRange(TextBox textbox)
    {
      // used as a flag
      bool isValid = true;

      // Parse TextBox Text into number for range check
      float i = float.Parse(textbox.Text);

      // The allowed ranges follow the Tag: X and Z accept -180 to 180, and Y accepts -90 to 90.
      // Both ends of each range are allowed.
      switch (textbox.Tag.ToString())
      {
        case "X":
          if (i < -180 || i > 180)
          {
            this.errorProvider.SetError(textbox, Translation.GetString("ValueAutoOfRange", "Value is out of range!") + " [-180,180]");
            isValid = false;
          }

          break;

        case "Y":
          if (i < -90 || i > 90)
          {
            this.errorProvider.SetError(textbox, Translation.GetString("ValueAutoOfRange", "Value is out of range!") + " [-90,90]");
            isValid = false;
          }

          break;

        case "Z":
          if (i < -180 || i > 180)
          {
            this.errorProvider.SetError(textbox, Translation.GetString("ValueAutoOfRange", "Value is out of range!") + " [-180,180]");
            isValid = false;
          }

          break;
      }

      return isValid;
    }

    /// <summary>
    /// Handles the leave event of the robtarget orientation textbox to store pending edited values.
    /// </summary>
    /// <param name="sender">Sender of the event, here the TextBox control.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void tbOrientation_Leave(object sender, EventArgs e)
    {
      if (sender is TextBox textBox)
      {
        this.UpdateRobtargetOrientation(textBox);
      }
    }

    /// <summary>
    /// Stores the robtarget orientation to the model if edited. Performs value validation.
    /// </summary>
    /// <param name="textBox">Edited TextBox control which contains the new orientation angle.</param>
    private void UpdateRobtargetOrientation(TextBox textBox)
    {
      // required to avoid double event processing
      _textBoxOrientationEdited = null;

      Axis? axis = (Axis)Enum.Parse(typeof(Axis), (string)textBox.Tag);

      if (axis.HasValue)
      {
        Vector3 axisVector = new AxisInfo(axis.Value).Vector;

        // only update model if the text has changed
        if (_robTarget != null && textBox.Text != Math.Round(Vector3.Dot(_robTarget.RotationEulerZYX, axisVector), 2).ToString())
        {
          if (this.IsNumber(textBox, out float value) && this.IsInRange(textBox))
          {
            this.errorProvider.Clear();
            this.EditRobtargetOrientation(value, axisVector, _robTarget);
          }
        }
      }
    }

    /// <summary>
    /// Handles the text changed event of the robtarget orientation textbox to forward user's input changes.
    /// </summary>
    /// <param name="sender">Sender of the event, here the TextBox control.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void tbOrientation_TextChanged(object sender, EventArgs e)
    {
      _textBoxOrientationEdited = sender as TextBox;
    }

    /// <summary>
    /// Executes a model command to change the orientation of the robtarget.
    /// This is used both for key event (e.g. ENTER) and for component losing focus events.
    /// </summary>
    /// <param name="value">New value of the orientation element along degree of freedom.</param>
    /// <param name="axisVector">Vector3 which defines the axis.</param>
    /// <param name="robtarget">RobTarget which orientation shall be changed.</param>
    private void EditRobtargetOrientation(float value, Vector3 axisVector, RobTarget robtarget)
    {
      // The same masking as for position, applied to the Euler ZYX angles before converting to a
      // quaternion. Example: angles (10, 20, 30), axis Z, value 45 gives (10, 20, 45). This
      // conversion is why an edited angle can come back slightly different when the quaternion is
      // read out as Euler angles again.
      Quaternion rotation = Calculations.EulerZYXToQuaternion((Vector3.One - axisVector) * robtarget.RotationEulerZYX + (value * axisVector));

      // execute command instead of touching dedicated drawable properties only, for undo support
      _controller.Execute(new EditTargetOrientationCommand(robtarget, _rapidProgram, rotation));
    }

    /// <summary>
    /// Sets the text of the orientation textbox without forwarding the change event.
    /// </summary>
    /// <param name="textbox">TextBox control to set the text of.</param>
    /// <param name="orientation">The new robtarget orientation to set.</param>
    private void SetTextBoxOrientation(TextBox textbox, string orientation)
    {
      // Detaching the handler keeps _textBoxOrientationEdited unset while the view writes model
      // values into the box.
      textbox.TextChanged -= this.tbOrientation_TextChanged;
      textbox.Text = orientation;
      textbox.TextChanged += this.tbOrientation_TextChanged;
    }

    /// <summary>
    /// Handles the key press event of the robtarget orientation textbox to evaluate valid key input.
    /// </summary>
    /// <param name="sender">Sender of the event, here the owner control.</param>
    /// <param name="e">KeyPressEventArgs of the event.</param>
    private void tbOrientation_KeyPress(object sender, KeyPressEventArgs e)
    {
      // The same key filter as for the position boxes. Range is checked later in IsInRange.
      if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
      {
        if (e.KeyChar != '.' && e.KeyChar != '-')
        {
          e.Handled = true;
        }
      }
    }

    /// <summary>
    /// Handles the key up event of the nudRotationUpdate control
    /// to check if a numeric key was used for input.
    /// </summary>
    /// <param name="sender">Sender of the event, here the owner control.</param>
    /// <param name="e">KeyEventArgs of the event.</param>
    private void nudRotationUpdate_KeyUp(object sender, KeyEventArgs e)
    {
      // get number from box with period as decimal fraction
      if (Decimal.TryParse(this.nudRotationUpdate.Text, out decimal numericValue) && numericValue != 0)
      {
        this.btnRotationApplyPlus.Enabled = this.btnRotationApplyMinus.Enabled = true;
      }
      else
      {
        this.btnRotationApplyPlus.Enabled = this.btnRotationApplyMinus.Enabled = false;
      }
    }

    /// <summary>
    /// Handles the value changed event of the nudRotationUpdate control.
    /// </summary>
    /// <param name="sender">Sender of the event, here the owner control.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void nudRotationUpdate_ValueChanged(object sender, EventArgs e)
    {
      // A zero angle is blocked for the same reason as a zero translation.
      if (this.nudRotationUpdate.Value != 0)
      {
        this.btnRotationApplyPlus.Enabled = this.btnRotationApplyMinus.Enabled = true;
      }
      else
      {
        this.btnRotationApplyPlus.Enabled = this.btnRotationApplyMinus.Enabled = false;
      }
    }

    /// <summary>
    /// Handles the click event of the btnRotationApplyPlus to update the position like the local axis applied.
    /// </summary>
    /// <param name="sender">Sender of the event, here the owner control.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void btnRotationApplyPlus_Click(object sender, EventArgs e)
    {
      this.OffsetRotation((float)this.nudRotationUpdate.Value);
    }

    /// <summary>
    /// Handles the click event of the btnRotationApplyMinus to update the position like the local axis applied.
    /// </summary>
    /// <param name="sender">Sender of the event, here the owner control.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void btnRotationApplyMinus_Click(object sender, EventArgs e)
    {
      this.OffsetRotation(-(float)this.nudRotationUpdate.Value);
    }

    /// <summary>
    /// Method to execute the rotation of the robtarget.
    /// </summary>
    /// <param name="offsetValue">The value which shall be added/ let subtracted.</param>
    private void OffsetRotation(float offsetValue)
    {
      // axis around the robtarget will rotate
      Vector3 axisVector = new Vector3();
     
      if (this.rbRx.Checked)
      {
        axisVector = Vector3.UnitX;
      }
      else if (this.rbRy.Checked)
      {
        axisVector = Vector3.UnitY;
      }
      else if (this.rbRz.Checked)
      {
        axisVector = Vector3.UnitZ;
      }

      // The axis stays zero only when no rotation radio button is checked. In that case no command
      // is executed.
      if (axisVector != Vector3.Zero)
      {
        // create matrix of current quaternion and multiply it with offset rotation
        Matrix matrix = Matrix.CreateFromQuaternion(_robTarget.Rotation);
        Vector3 axis = Vector3.Transform(axisVector, matrix);
        // The axis is first rotated into the tool frame, so the offset turns around the target's
        // own X, Y or Z axis and not the world axis. The offset is given in degrees and converted
        // to radians here. Example: 90 degrees with rbRz checked turns the target a quarter turn
        // around its own Z axis.
        matrix *= Matrix.CreateFromAxisAngle(axis, MathHelper.ToRadians(offsetValue));

        // get quaternion back
        Quaternion rotation = Quaternion.CreateFromRotationMatrix(matrix);
        // Normalizing removes the scale drift that comes from building the quaternion from a
        // matrix, so repeated offsets keep a unit rotation.
        rotation.Normalize();

        _controller.Execute(new EditTargetOrientationCommand(_robTarget, _rapidProgram, rotation));
      }
    }
    
    /// <summary>
    /// Handles the key down event of an additional argument textbox to set edited values.
    /// </summary>
    /// <param name="sender">Sender of the event, here the TextBox control.</param>
    /// <param name="e">KeyEventArgs of the event.</param>
    private void tbAdditionalArg_KeyDown(object sender, KeyEventArgs e)
    {
      if (sender is TextBox textBox)
      {
        switch (e.KeyCode)
        {
          case Keys.Enter:
            // Enter commits immediately. UpdateAdditionalArg clears the pending flag, so the
            // following Leave does nothing.
            this.UpdateAdditionalArg(textBox);

            // avoid ding noise
            e.SuppressKeyPress = true;
            break;

          case Keys.Escape:
            _textBoxAdditionalArgEdited = null; // unset flag here for immediate update
            this.errorProvider.Clear();
            // Escape reloads the stored argument text, discarding the typed value without a
            // command.
            this.SetTextBoxAdditionalArg(textBox, _moveInstruction.GetArgumentText(this.GetAdditionalArgType(textBox)));
            break;

          default:
            break;
        }
      }
    }

    /// <summary>
    /// Handles the leave event of an additional argument textbox to store pending edited values.
    /// </summary>
    /// <param name="sender">Sender of the event, here the TextBox control.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void tbAdditionalArg_Leave(object sender, EventArgs e)
    {
      // Leaving a box commits only when an edit is pending, so tabbing through the fields adds no
      // commands.
      if (sender is TextBox textBox && _textBoxAdditionalArgEdited != null)
      {
        this.UpdateAdditionalArg(textBox);
      }
    }

    /// <summary>
    /// Stores the additional argument to the model if edited. Performs value validation.
    /// </summary>
    /// <param name="textBox">Edited TextBox control which contains the new argument.</param>
    private void UpdateAdditionalArg(TextBox textBox)
    {
      // required to avoid double event processing
      _textBoxAdditionalArgEdited = null;

      // only update model if the text has changed
      if (_moveInstruction != null && textBox.Text != _moveInstruction.GetArgumentText(this.GetAdditionalArgType(textBox)))
      {
        // validate number for GunPressure, Flow, PrePressure, FillArgument, FillLevel
        if (textBox == this.tbGunPressure || textBox == this.tbFlow || textBox == this.tbPrePressure || textBox == this.tbFillAmount || textBox == this.tbFillLevel)
        {
          // An empty text passes validation and is sent to the command as an empty argument value.
          if (!float.TryParse(textBox.Text, out float _) && !textBox.Text.Equals(string.Empty))
          {
            this.errorProvider.SetError(textBox, Translation.GetString("ValueNotANnumber", "Value is not a number!"));
            return;
          }
        }

        // validate integer for NeedleNo and FilterNo
        else
        {
          // An empty text passes validation here too. Otherwise the text must be a whole number.
          if (!int.TryParse(textBox.Text, out int _) && !textBox.Text.Equals(string.Empty))
          {
            this.errorProvider.SetError(textBox, Translation.GetString("WrongFormat", "Value has wrong format!"));
            return;
          }
        }

        errorProvider.Clear();
        // The argument name comes from the text box name, so it must match an entry in
        // GetAdditionalArgType.
        _controller.Execute(new SetMoveInstrOptionalArgCommand(_moveInstruction, _rapidProgram, this.GetAdditionalArgType(textBox), textBox.Text));
      }
    }

    /// <summary>
    /// Returns the datapath for SetMoveInstrOptionalArgCommand.
    /// </summary>
    /// <param name="textBox">Edited TextBox control which shall be renamed for SetMoveInstrOptionalArgCommand.</param>
    private string GetAdditionalArgType(TextBox textBox)
    {
      // The cases must match the designer control names exactly. An unknown box yields an empty
      // argument name.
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
    /// Handles the text changed event of the additional arugment textbox to forward user's input changes.
    /// </summary>
    /// <param name="sender">Sender of the event, here the TextBox control.</param>
    /// <param name="e">EventArgs of the event.</param>
    private void tbAdditionalArg_TextChanged(object sender, EventArgs e)
    {
      _textBoxAdditionalArgEdited = sender as TextBox;
    }
    
    /// <summary>
    /// Sets the text of the additional argument textbox without forwarding the change event.
    /// </summary>
    /// <param name="textbox">TextBox control to set the text of.</param>
    /// <param name="value">New value of the additional argument.</param>
    private void SetTextBoxAdditionalArg(TextBox textbox, string value)
    {
      // Detaching the handler keeps _textBoxAdditionalArgEdited unset while the view writes model
      // values into the box.
      textbox.TextChanged -= this.tbAdditionalArg_TextChanged;
      textbox.Text = value;
      textbox.TextChanged += this.tbAdditionalArg_TextChanged;
    }
    
    /// <summary>
    /// Handles the key press event of the additional argument textboxes to evaluate valid key input.
    /// Digits are enabled for all, dot only for GunPressure, Flow, PrePressure, FillAmount and FillLevel.
    /// </summary>
    /// <param name="sender">Sender of the event, here the owner control.</param>
    /// <param name="e">KeyPressEventArgs of the event.</param>
    private void tbAdditionalArg_KeyPress(object sender, KeyPressEventArgs e)
    {
      if (sender is TextBox textBox)
      {
        if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
        {
          // allow decimal numbers for GunPressure, Flow, PrePressure, FillAmount and FillLevel
          if (textBox == this.tbGunPressure || textBox == this.tbFlow || textBox == this.tbPrePressure || textBox == this.tbFillAmount || textBox == this.tbFillLevel)
          {
            // Only the decimal-valued boxes accept a '.'.
            if (e.KeyChar != '.')
            {
              e.Handled = true;
            }
          }

          // allow integer numbers only for NeedleNo and FilterNo
          else
          {
            // NeedleNo and FilterNo accept digits and control keys only, to match their
            // int.TryParse validation.
            e.Handled = true;
          }
        }
      }
    }
  }
}
