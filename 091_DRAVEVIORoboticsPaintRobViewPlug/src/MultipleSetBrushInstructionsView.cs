/*
 * Lets the user edit several selected brush events at once: number, trigger axis, position, App
 * and Cond, plus a graph of the brush values. SetController must run first; after that, each
 * ModelUpdated from the controller reloads the selection through RapidProgram_Update. SetControls
 * then fills each field only with a value that all selected events share. Edits are tracked by
 * dirty flags that the TextChanged handlers set. They are committed on Return, on Leave, or before
 * the selection is reloaded, as one CompoundCommand of per-event commands passed to
 * _controller.Execute. The device and table boxes pick an IBrushDevice and an IBrushTable, which
 * UpdateBrushGraph draws for the first selected event's brush number.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;
using Dravevio.Robotics.Parsers.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using System;
using System.ComponentModel;
using System.Collections;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor.Properties;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    public partial class MultipleSetBrushInstructionsView : UserControl
    {
        /// <summary>
        /// Colours for the graph channels, picked by channel index in UpdateBrushGraph.
        /// </summary>
        private Color[] _channelColors = new Color[] { Color.FromArgb(0, 128, 0), Color.FromArgb(0, 0, 128), Color.FromArgb(128, 0, 0), Color.FromArgb(0, 128, 128), Color.FromArgb(128, 128, 0), Color.FromArgb(128, 128, 128) };
        /// <summary>
        /// Characters tbCond_KeyPress lets through: ASCII letters and digits, space, arithmetic and
        /// comparison operators, quote, dot, comma, brackets, backslash and the listed extended
        /// letters. Any other non-control key is discarded.
        /// </summary>
        private const string ExpressionCharacters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ 0123456789+-*/=<>\".,(){}[]\\\u00c0\u00c1\u00c2\u00c3\u00c4\u00c5\u00c6\u00c7\u00c8\u00c9\u00ca\u00cb\u00cc\u00cd\u00ce\u00cf\u00d0\u00d1\u00d2\u00d3\u00d4\u00d5\u00d6\u00d8\u00d9\u00da\u00db\u00dc\u00dd\u00de\u00df\u00e0\u00e1\u00e2\u00e3\u00e4\u00e5\u00e6\u00e7\u00e8\u00e9\u00ea\u00eb\u00ec\u00ed\u00ee\u00ef\u00f0\u00f1\u00f2\u00f3\u00f4\u00f5\u00f6\u00f8\u00f9\u00fa\u00fb\u00fc\u00fd\u00fe\u00ff";
        /// <summary>
        /// Only used by Clear, which removes all of its tips.
        /// </summary>
        private ToolTip _toolTip = new ToolTip();
        /// <summary>
        /// Representative of a multi-selection. Its Changed and ChangedPosition events drive
        /// refreshes, its values are restored on Escape, its limits are checked in
        /// tbPosition_Validating, and its brush number feeds the graph.
        /// </summary>
        private BrushEventComponent _firstSelectedBrushEvent;
        private DrawableController _controller;
        private ShopFloorEditorForm _shopFloorEditorForm;
        private RapidProgram _rapidProgram;
        /// <summary>
        /// Events that UpdateNumber, UpdatePosition, UpdateApp and UpdateCond write to.
        /// RapidProgram_Update replaces it only after committing pending edits, so those edits
        /// reach the events they were typed for.
        /// </summary>
        private List<BrushEventComponent> _shownBrushEvents = new List<BrushEventComponent>();
        
        /// <summary>
        /// Dirty flags, one per editable text box. A TextChanged handler sets each flag, and the
        /// matching Update method clears it. The SetTextBox* helpers detach the handler, so text
        /// written by code never sets a flag.
        /// </summary>
        private bool _numberEdited;
        private bool _positionEdited;
        private bool _appEdited;
        private bool _condEdited;
        
        /// <summary>
        /// Table and device currently shown. They are read when a queued graph update runs, not
        /// when it is queued.
        /// </summary>
        private IBrushTable _brushTable;
        private IBrushDevice _brushDevice;

        public MultipleSetBrushInstructionsView()
        {
            this.InitializeComponent();

            // The order here is the order of the axis drop-down list. SelectedItem is set and read
            // as an Axis value.
            this.cbAxis.Items.Add(Axis.X);
            this.cbAxis.Items.Add(Axis.Y);
            this.cbAxis.Items.Add(Axis.Z);
            this.cbAxis.Items.Add(Axis.None);

            // Overrides the ReadOnly = false set in InitializeComponent, so the graph is
            // display-only in this view.
            this.ctlGraph.ReadOnly = true;
        }

        /// <summary>
        /// Must be called before any handler that touches _controller or _rapidProgram. Subscribes
        /// to ModelUpdated and takes the controller's current program as the starting point.
        /// </summary>
        internal void SetController(DrawableController controller, ShopFloorEditorForm shopFloorEditorForm)
        {
            _controller = controller;
            _shopFloorEditorForm = shopFloorEditorForm;
            _controller.ModelUpdated += new EventHandler<DrawableControllerEventArgs>(_controller_ModelUpdated);
            _rapidProgram = _controller.RapidProgram;
        }

        /// <summary>
        /// Called again at the start of every SetControls, so language changes show up on the next
        /// refresh.
        /// </summary>
        internal void OnTranslation()
        {
            ttMSetBrushInstructions.SetToolTip(this.btnPositionApplyPlus, Translation.GetString("ttApplyPositiveOffset", "Apply positive offset"));
            ttMSetBrushInstructions.SetToolTip(this.btnPositionApplyMinus, Translation.GetString("ttApplyNegativeOffset", "Apply negative offset"));
            this.tbNote.Text = PluginAPI.Localization.Translation.GetString("pnlNoteSetBrush.tbNote", "Brush event is defined outside path! In graphical view it is displayed on nearest point on path. Check position, axis and instruction order.");
        }

        /// <summary>
        /// The whole group box, and so every input in it, follows the static edit permission flag.
        /// </summary>
        internal void UpdateUAS()
        {
            gbMInstructionsInformation.Enabled = ShopFloorEditorForm.UAS_EditProcessData;
        }

        private void _controller_ModelUpdated(object sender, DrawableControllerEventArgs e)
        {
            // After undo or redo the selected events may hold other values, and another program
            // may be made active, so the fields are reloaded.
            if (e.Reason == DrawableControllerReason.Undo || e.Reason == DrawableControllerReason.Execute || e.Reason == DrawableControllerReason.ProgramSelected)
            {
                RapidProgram_Update();
            }
            else if (e.Reason == DrawableControllerReason.SelectionChanged)
            {
                RapidProgram_Update();
                // Hides the outside-path note and shows the offset group again. SetControls can
                // show the note once more if an event of the new selection is on its limit.
                ClearNote();
            }
        }

        /// <summary>
        /// Handles only multi-selection. With one event selected, the fields are cleared only when
        /// no first event is tracked (one of another program than the active one is dropped),
        /// otherwise they are left as they are.
        /// </summary>
        private void RapidProgram_Update()
        {
            // Must run before _shownBrushEvents is reassigned below, so pending text is written to
            // the previously shown events.
            this.UpdatePendingChanges();//Update pending changes in Set Brush Instructions
            if (_firstSelectedBrushEvent != null && _rapidProgram != _controller.RapidProgram)
            {
                // The first event belongs to the old program, so its handlers are detached and it
                // is dropped.
                _firstSelectedBrushEvent.Changed -= this._brushEvent_Changed;
                _firstSelectedBrushEvent.ChangedPosition -= this._brushEvent_ChangedPosition;
                _firstSelectedBrushEvent = null;
            }
            _rapidProgram = _controller.RapidProgram;
            _shownBrushEvents = _rapidProgram.SelectedStatus.SelectedBrushEvents;

            if (_rapidProgram.SelectedStatus.SelectedBrushEvents.Count > 1)
            {
                if (_firstSelectedBrushEvent != null)
                {
                    // Detach before attaching again, so an event that stays first doesn't get a
                    // second pair of handlers.
                    _firstSelectedBrushEvent.Changed -= this._brushEvent_Changed;
                    _firstSelectedBrushEvent.ChangedPosition -= this._brushEvent_ChangedPosition;
                }

                _firstSelectedBrushEvent = _rapidProgram.SelectedStatus.SelectedBrushEvents.FirstOrDefault();
                if (_firstSelectedBrushEvent != null)
                {
                    if (_rapidProgram.SelectedStatus.SelectedBrushEvents.Count > 1)
                    {
                        _firstSelectedBrushEvent.Changed += this._brushEvent_Changed;
                        _firstSelectedBrushEvent.ChangedPosition += this._brushEvent_ChangedPosition;
                        // Fills the fields and graph straight away, without waiting for the event
                        // to change.
                        this._brushEvent_Changed(this, null);
                    }
                }
                else
                {
                    this.Clear();
                }
            }
            else
            {
                if (_firstSelectedBrushEvent == null)
                {
                    this.Clear();
                }
            }
        }

        /// <summary>
        /// Commits at most one field per call, checked in the order number, position, App, Cond.
        /// </summary>
        internal void UpdatePendingChanges()
        {
            // Store updated fields (if any)
            if (_numberEdited)
                UpdateNumber();
            else if (_positionEdited)
                UpdatePosition();
            else if (_appEdited)
                UpdateApp();
            else if (_condEdited)
                UpdateCond();
        }

        /// <summary>
        /// Forgets the device and table, which hides the details group and clears the graph.
        /// cbBrushDevice keeps its items.
        /// </summary>
        internal void ClearBrushData()
        {
            _brushDevice = null;
            _brushTable = null;
            LoadBrushTables();
            UpdateBrushGraph();
        }

        /// <summary>
        /// Fills the device box on the UI thread through BeginInvokeCheckDisposed. A null list
        /// keeps the current items.
        /// </summary>
        internal void LoadBrushDevices(IList<IBrushDevice> brushdevices)
        {
            try
            {
                this.BeginInvokeCheckDisposed(() =>
                {
                    if (brushdevices != null)
                    {
                        this.cbBrushDevice.Items.Clear();
                        foreach (IBrushDevice brushDevice in brushdevices)
                        {
                            this.cbBrushDevice.Items.Add(brushDevice);
                        }
                    }
                    // Setting the index raises cbBrushDevice_SelectedIndexChanged, which rebinds
                    // device events and loads that device's tables. An empty box ends with no
                    // device selected.
                    if (this.cbBrushDevice.Items.Count > 0)
                        this.cbBrushDevice.SelectedIndex = 0;
                    else
                        this.cbBrushDevice.SelectedIndex = -1;
                });
            }
            catch (Exception ex)
            {
                PluginAPI.Logger.Internal.LogException(ex);
            }
        }

        private void LoadBrushTables()
        {
            try
            {
                // OnBrushFilesLoaded can call this from another thread, so the method queues
                // itself onto the UI thread and returns.
                if (InvokeRequired)
                {
                    this.BeginInvokeCheckDisposed(() => { LoadBrushTables(); });
                }
                else
                {
                    IBrushDevice brushDevice = _brushDevice as IBrushDevice;
                    if (brushDevice != null)
                    {
                        this.gbBrushDetails.Visible = true;
                        // Devices in these modes get a free-text table box with a go button
                        // instead of a list; GoToBrushTableNumber resolves the entry. The combo
                        // keeps its old items in that mode.
                        if (_brushDevice.IgnoreBrushInReplica || _brushDevice.FolderMode)
                        {
                            this.cbBrushTable.Visible = false;
                            this.tbBrushTable.Visible = true;
                            this.btnGoToBrushTable.Visible = true;
                        }
                        else
                        {
                            this.cbBrushTable.Items.Clear();
                            foreach (IBrushTable table in brushDevice.BrushTables)
                            {
                                this.cbBrushTable.Items.Add(table);
                            }
                            this.cbBrushTable.Visible = true;
                            this.tbBrushTable.Visible = false;
                            this.btnGoToBrushTable.Visible = false;
                        }
                    }
                    else
                    {
                        this.gbBrushDetails.Visible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                PluginAPI.Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Both the fields and the graph are refreshed, because the graph depends on the first
        /// event's brush number.
        /// </summary>
        private void _brushEvent_Changed(object sender, EventArgs e)
        {
            SetControls();
            UpdateBrushGraph();
        }

        /// <summary>
        /// Only the position text is refreshed, from the first event's value recomputed along its
        /// axis. It is queued to the UI thread.
        /// </summary>
        private void _brushEvent_ChangedPosition(object sender, EventArgs e)
        {
            this.BeginInvokeCheckDisposed(() =>
            {
                SetTextBoxPosition(_firstSelectedBrushEvent.GetTrigValueFromPosition().ToString());
                if (tbPosition.Text.Length > 0)
                {
                    this.tbPosition.ReadOnly = false;
                }
                ClearNote();
            });
        }

        /// <summary>
        /// Everything runs on the UI thread through BeginInvokeCheckDisposed. The visible note is
        /// hidden, and any error mark is cleared before the fields are refilled.
        /// </summary>
        private void SetControls()
        {
            this.BeginInvokeCheckDisposed(() =>
            {
                OnTranslation();

                Visible = true;
                ClearNote();
                errorProvider1.Clear();

                tbRoutines.Text = _controller.GetRoutineNames();

                List<BrushEventComponent> _list = _rapidProgram.SelectedStatus.SelectedBrushEvents;

                #region Brush (BrushEventComponent - Number)

                // Number.ToString is never null, so the Where keeps every event, and the Distinct
                // counts the different numbers. For example, numbers 3, 3, 3 show "3", while 3 and
                // 4 leave the box empty.
                IEnumerable<string> brushNumberStringIEnumerable = _list.Where(x => x.Number.ToString() != null).Select(x => x.Number.ToString()).Distinct(StringComparer.OrdinalIgnoreCase);
                string brushNumberIfAllAreSame = string.Empty;

                if (brushNumberStringIEnumerable.Count() == 1)
                {
                    brushNumberIfAllAreSame = _firstSelectedBrushEvent.Number.ToString();
                }
                SetTextBoxBrushNumber(brushNumberIfAllAreSame);

                #endregion

                #region Axis and Position (SetTrigPlaneCommand(BrushEventComponent eventComponent, RapidProgram prog, Axis newTrigAxis, float newTrigValue))

                // A single shared axis is required before a position or an offset can be edited.
                // Mixed axes take the else branch below.
                IEnumerable<Axis> axisIEnumerable = _list.Select(x => x.TrigAxis).Distinct();

                if (axisIEnumerable.Count() == 1)
                {
                    cbAxis.SelectedItem = _firstSelectedBrushEvent.TrigAxis;

                    IEnumerable<float> positionIEnumerable = _list.Select(x => x.TrigValue).Distinct();

                    // A position is only shown when the axis is real and every event has the same
                    // TrigValue.
                    if (_firstSelectedBrushEvent.TrigAxis == Axis.None || positionIEnumerable.Count() > 1)
                    {
                        SetTextBoxPosition(string.Empty);
                    }
                    else
                    {
                        // Stops at the first event that is outside its limits and on a limit. That
                        // event's raw value, error mark and the note are shown instead of a
                        // rounded position.
                        foreach (BrushEventComponent brushEvent in _list)
                        {
                            if (!brushEvent.TrigValueWithinLimits(brushEvent.TrigValue))
                            {
                                if (brushEvent.PositionOnLimit())
                                {
                                    EvaluateAndSetPosition(brushEvent);
                                    break;
                                }
                            }
                        }

                        // The note was hidden at the start of SetControls, so it is visible here
                        // only if EvaluateAndSetPosition ran above.
                        if (!pnlNoteSetBrush.Visible)
                        {
                            // Rounded to two decimals for display, so 12.3456 shows as 12.35.
                            SetTextBoxPosition(Math.Round(_firstSelectedBrushEvent.GetTrigValueFromPosition(), 2).ToString());
                        }
                    }
                    this.tbPosition.ReadOnly = false;
                    gbOffsetPosition.Enabled = true;
                }
                else
                {
                    // No axis is selected when the events use different axes. Position is
                    // read-only and offsetting is disabled, because no single value applies.
                    this.cbAxis.SelectedIndex = -1;
                    SetTextBoxPosition(string.Empty);
                    this.tbPosition.ReadOnly = true;
                    gbOffsetPosition.Enabled = false;
                }

                #endregion

                #region App (BrushAppIntSegment(string brushAppText))

                IEnumerable<string> appIEnumerable = _list.Where(x => x.GetAppText() != null).Select(x => x.GetAppText());
                // Only when every event has App text is the box written. Otherwise it keeps
                // whatever it showed before. Text is compared case-insensitively.
                if (_list.Count() == appIEnumerable.Count())
                {
                    IEnumerable<string> ifAllAreSameAppIEnumerable = appIEnumerable.Distinct(StringComparer.OrdinalIgnoreCase);
                    string appIfAllAreSame = string.Empty;

                    if (ifAllAreSameAppIEnumerable.Count() == 1)
                    {
                        appIfAllAreSame = _firstSelectedBrushEvent.GetAppText();
                    }
                    SetTextBoxApp(appIfAllAreSame);
                }

                #endregion

                #region Cond (BrushCondIntSegment(string brushCondText))

                IEnumerable<string> condIEnumerable = _list.Where(x => x.GetCondText() != null).Select(x => x.GetCondText());
                // Same rule as App: every event must have Cond text, otherwise the box is left as
                // it was.
                if (_list.Count() == condIEnumerable.Count())
                {
                    IEnumerable<string> ifAllAreSameCondIEnumerable = condIEnumerable.Distinct(StringComparer.OrdinalIgnoreCase);
                    string condIfAllAreSame = string.Empty;

                    if (ifAllAreSameCondIEnumerable.Count() == 1)
                    {
                        condIfAllAreSame = _firstSelectedBrushEvent.GetCondText();
                    }
                    SetTextBoxCond(condIfAllAreSame);
                }

                #endregion
            });
        }

        /// <summary>
        /// Shows the event's raw TrigValue. The error is placed on the position box when the axis
        /// is valid (value out of range, with its limits), and on the axis box when the axis has no
        /// movement.
        /// </summary>
        private void EvaluateAndSetPosition(BrushEventComponent brushEvent)
        {
            SetTextBoxPosition(brushEvent.TrigValue.ToString());
            if (brushEvent.IsValidTrigAxis(brushEvent.TrigAxis))
                this.errorProvider1.SetError(this.tbPosition, Translation.GetString("IllegalValue", "Illegal value!\n") + this.CreateToolTipText(brushEvent.MinLimit, brushEvent.MaxLimit));
            else
                this.errorProvider1.SetError(this.cbAxis, Translation.GetString("IllegalTrigAxis", "Illegal trig axis!\nNo movement on axis ") + brushEvent.TrigAxis.ToString());
            SetNote();
        }

        /// <summary>
        /// The note panel and the offset group sit at the same spot in the layout, so showing one
        /// hides the other. The note is scrolled back to its start.
        /// </summary>
        private void SetNote()
        {
            this.gbOffsetPosition.Visible = false;
            this.pnlNoteSetBrush.Visible = true;
            tbNote.SelectionStart = 0;
            tbNote.ScrollToCaret();
        }

        private void ClearNote()
        {
            this.pnlNoteSetBrush.Visible = false;
            this.gbOffsetPosition.Visible = true;
        }

        /// <summary>
        /// Queued to the UI thread. The channels are rebuilt from the current device, and values
        /// are filled in only when a table is set and the first event's brush number is not zero.
        /// </summary>
        private void UpdateBrushGraph()
        {
            this.BeginInvokeCheckDisposed(() =>
            {
                this.ctlGraph.Channels.Clear();

                IBrushTable brushTbl = _brushTable;
                IBrushDevice brushDev = _brushDevice;
                if (brushDev != null)
                {
                    for (int i = 0; i < brushDev.Channels.Count; i++)
                    {
                        ChannelData newChannel = new ChannelData(i, brushDev.Channels[i].Name, this._channelColors[i % (this._channelColors.Length - 1)], brushDev.Channels[i].Unit, brushDev.Channels[i].Min, brushDev.Channels[i].Max);
                        this.ctlGraph.Channels.Add(newChannel);
                    }
                    int brushNumber = 0;
                    if (_firstSelectedBrushEvent != null)
                        brushNumber = _firstSelectedBrushEvent.Number;
                    if (brushTbl != null && brushNumber != 0)
                    {
                        // Brush number n is read from index n-1. For example, number 3 needs at
                        // least 3 brushes in the table; a larger number leaves the channels drawn
                        // without values.
                        if (brushNumber - 1 < brushTbl.Brushes.Count)
                        {
                            IBrush brush = brushTbl.Brushes[brushNumber - 1];//BrushTable.Cal assumes that brush (1..n) is located at brush table index (0..n-1)
                            for (int i = 0; i < this.ctlGraph.Channels.Count; i++)
                            {
                                // Only channels that the brush has values for are set. Extra
                                // channels keep their default.
                                if (brush.Values.Length > i && this.ctlGraph.Channels.Count > i)
                                {
                                    this.ctlGraph.SetBrushValue(brush.Values[i], this.ctlGraph.Channels[i]);
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no table or brush number 0 the graph is left empty, not just
                        // without values.
                        ctlGraph.Channels.Clear();
                    }
                }
                else
                {
                    ctlGraph.Channels.Clear();
                }

                this.ctlGraph.Invalidate();
            });
        }

        /// <summary>
        /// Empties the fields through the SetTextBox* helpers so no dirty flag is raised, then
        /// hides the whole view and its graph. The dirty flags keep their values.
        /// </summary>
        internal void Clear()
        {
            this.BeginInvokeCheckDisposed(() =>
            {
                _toolTip.RemoveAll();

                tbRoutines.Text = String.Empty;
                SetTextBoxBrushNumber(string.Empty);
                SetTextBoxPosition(string.Empty);
                SetTextBoxApp(string.Empty);
                SetTextBoxCond(string.Empty);

                this.tbRoutines.ReadOnly = true;
                this.tbPosition.ReadOnly = true;

                Visible = false;

                this.ctlGraph.Channels.Clear();
                this.ctlGraph.Invalidate();
            });
        }

        #region Brush number

        private void tbBrushNumber_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                // Return commits the field. SuppressKeyPress keeps the key from reaching KeyPress
                // and the text box.
                case Keys.Return:
                    UpdateNumber();
                    e.SuppressKeyPress = true;
                    break;
                // Escape drops the edit and shows the first event's number again.
                case Keys.Escape:
                    _numberEdited = false;
                    SetTextBoxBrushNumber(_firstSelectedBrushEvent.Number.ToString());
                    break;
            }
        }

        /// <summary>
        /// Leaving commits only when the text was typed, not when code wrote it.
        /// </summary>
        private void tbBrushNumber_Leave(object sender, EventArgs e)
        {
            if (_numberEdited)
                UpdateNumber();

        }

        /// <summary>
        /// Builds one command per shown event whose number differs from the text, and only if the
        /// text parses as an int. For example, with text "5" and events numbered 5 and 7, only the
        /// second is changed. Empty or overflowing text gives an empty compound command.
        /// </summary>
        private void UpdateNumber()
        {
            _numberEdited = false;
            List<Command> _commandList = new List<Command>();

            foreach (BrushEventComponent _brushEvent in _shownBrushEvents)
            {
                int newValue;
                if (tbBrushNumber.Text != _brushEvent.Number.ToString() && int.TryParse(tbBrushNumber.Text, out newValue))
                {
                    _commandList.Add(new SetBrushNumberCommand(_brushEvent, _rapidProgram, newValue));
                }
            }
            _controller.Execute(new CompoundCommand(_commandList));
        }

        private void tbBrushNumber_TextChanged(object sender, EventArgs e)
        {
            _numberEdited = true;
            ClearNote();
        }

        /// <summary>
        /// The handler is detached around the write so programmatic text doesn't mark the field as
        /// edited.
        /// </summary>
        private void SetTextBoxBrushNumber(string brushNumber)
        {
            tbBrushNumber.TextChanged -= new EventHandler(tbBrushNumber_TextChanged);
            tbBrushNumber.Text = brushNumber;
            tbBrushNumber.TextChanged += new EventHandler(tbBrushNumber_TextChanged);
        }

        private void tbBrushNumber_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only digits and control keys, such as backspace, reach the box.
            if (!(Char.IsDigit(e.KeyChar) || Char.IsControl(e.KeyChar)))
            {
                e.Handled = true; // Discard character.
            }
        }

        #endregion

        #region Trig axis

        /// <summary>
        /// All or nothing. Each event gets the position it has along the newly chosen axis, None is
        /// always allowed, and one event without movement on that axis aborts the whole change with
        /// an error, before anything runs.
        /// </summary>
        private void cbAxis_SelectionChangeCommitted(object sender, EventArgs e)
        {
            errorProvider1.Clear();
            List<Command> _commandList = new List<Command>();
            foreach (BrushEventComponent _brushEvent in _rapidProgram.SelectedStatus.SelectedBrushEvents)
            {
                Axis selectedAxis = (Axis)cbAxis.SelectedItem;
                float pos = _brushEvent.GetTrigValueFromPosition(selectedAxis);
                if (selectedAxis == Axis.None || _brushEvent.IsValidTrigAxis(selectedAxis))
                {
                    _commandList.Add(new SetTrigPlaneCommand(_brushEvent, _rapidProgram, selectedAxis, pos));
                }
                else
                {
                    this.errorProvider1.SetError(this.cbAxis, Translation.GetString("IllegalTrigAxis", "Illegal trig axis!\nNo movement on axis ") + selectedAxis.ToString());
                    return;
                }
            }
            _controller.Execute(new CompoundCommand(_commandList));
        }

        private void cbAxis_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key other than Return or the arrows resets the box to the first event's axis, so
            // typing cannot change the choice.
            if (_firstSelectedBrushEvent != null && e.KeyCode != Keys.Return && e.KeyCode != Keys.Up && e.KeyCode != Keys.Down && e.KeyCode != Keys.Left && e.KeyCode != Keys.Right)
            {
                errorProvider1.Clear();
                cbAxis.SelectedItem = _firstSelectedBrushEvent.TrigAxis;
            }
        }

        /// <summary>
        /// On leaving, the box shows the first event's stored axis again. A rejected choice is
        /// discarded this way.
        /// </summary>
        private void cbAxis_Leave(object sender, EventArgs e)
        {
            if (_firstSelectedBrushEvent != null)
            {
                errorProvider1.Clear();
                cbAxis.SelectedItem = _firstSelectedBrushEvent.TrigAxis;
            }
        }

        #endregion

        #region Position

        /// <summary>
        /// Checks only against the first event's limits. With AutoValidate set to
        /// EnableAllowFocusChange, a cancel marks the error but focus can still move on.
        /// </summary>
        private void tbPosition_Validating(object sender, CancelEventArgs e)
        {
            float number;
            if (float.TryParse(tbPosition.Text, out number) && IsBrushEventWithinLimits(_firstSelectedBrushEvent, number))
            {
                errorProvider1.Clear();
                e.Cancel = false;
            }
            else
            {
                this.errorProvider1.SetError(this.tbPosition, Translation.GetString("IllegalValue", "Illegal value!\n") + this.CreateToolTipText(_firstSelectedBrushEvent.MinLimit, _firstSelectedBrushEvent.MaxLimit));
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Both limits are inclusive, and a null event is never within limits. With limits -100 and
        /// 100, 100 passes and 100.01 fails.
        /// </summary>
        private bool IsBrushEventWithinLimits(BrushEventComponent brushEvent, float position)
        {
            if (brushEvent != null && position >= brushEvent.MinLimit && position <= brushEvent.MaxLimit)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds two lines, a translated "Min: " and "Max: " each followed by its value and a line
        /// break, and appends them to the error text.
        /// </summary>
        private string CreateToolTipText(float min, float max)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(Translation.GetString("Min", "Min: "));
            builder.AppendLine(min.ToString());
            builder.Append(Translation.GetString("Max", "Max: "));
            builder.AppendLine(max.ToString());
            return builder.ToString();
        }

        private void tbPosition_Validated(object sender, EventArgs e)
        {
            errorProvider1.Clear();
        }

        private void tbPosition_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                    UpdatePosition();
                    e.SuppressKeyPress = true;
                    break;
                // Escape shows the first event's raw TrigValue and clears any error mark.
                case Keys.Escape:
                    _positionEdited = false;
                    errorProvider1.Clear();
                    SetTextBoxPosition(_firstSelectedBrushEvent.TrigValue.ToString());
                    break;
            }
        }

        private void tbPosition_Leave(object sender, EventArgs e)
        {
            if (_positionEdited)
                UpdatePosition();
        }

        /// <summary>
        /// All or nothing. Events already at the typed value are skipped. Any event for which the
        /// text doesn't parse or lies outside its own limits stops the commit with that event's
        /// limits shown. For example, "50" against limits 0 and 40 is refused. Each event keeps its
        /// own axis.
        /// </summary>
        private void UpdatePosition()
        {
            _positionEdited = false;
            errorProvider1.Clear();
            List<Command> _commandList = new List<Command>();

            foreach (BrushEventComponent _brushEvent in _shownBrushEvents)
            {
                if (tbPosition.Text != _brushEvent.GetTrigValueFromPosition().ToString())
                {
                    float number;
                    if (float.TryParse(tbPosition.Text, out number) && IsBrushEventWithinLimits(_brushEvent, number))
                    {
                        _commandList.Add(new SetTrigPlaneCommand(_brushEvent, _rapidProgram, _brushEvent.TrigAxis, number));
                    }
                    else
                    {
                        this.errorProvider1.SetError(this.tbPosition, Translation.GetString("IllegalValue", "Illegal value!\n") + this.CreateToolTipText(_brushEvent.MinLimit, _brushEvent.MaxLimit));
                        return;
                    }
                }
            }
            _controller.Execute(new CompoundCommand(_commandList));
        }

        private void tbPosition_TextChanged(object sender, EventArgs e)
        {
            _positionEdited = true;
            ClearNote();
        }

        private void SetTextBoxPosition(string position)
        {
            tbPosition.TextChanged -= new EventHandler(tbPosition_TextChanged);
            tbPosition.Text = position;
            tbPosition.TextChanged += new EventHandler(tbPosition_TextChanged);
        }

        private void tbPosition_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Digits, '.', '-' and control keys are allowed; every other key is discarded.
            if (!(Char.IsDigit(e.KeyChar) || Char.IsControl(e.KeyChar))
            && e.KeyChar != '.' && e.KeyChar != '-')
            {
                e.Handled = true; // Discard character.
            }
        }

        /// <summary>
        /// While typing, the control's Value is not yet updated, so the typed text is parsed to
        /// enable the + and - buttons only for a non-zero step.
        /// </summary>
        private void nudPositionUpdate_KeyUp(object sender, KeyEventArgs e)
        {
            decimal dValue = 0;
            if (decimal.TryParse(nudPositionUpdate.Text, out dValue) && dValue != 0)
                this.btnPositionApplyPlus.Enabled = this.btnPositionApplyMinus.Enabled = true;
            else
                this.btnPositionApplyPlus.Enabled = this.btnPositionApplyMinus.Enabled = false;
        }

        private void nudPositionUpdate_ValueChanged(object sender, EventArgs e)
        {
            // Same rule as on KeyUp, for changes made through the arrows or once Value is
            // committed. A zero step disables both buttons.
            if (nudPositionUpdate.Value != 0)
                this.btnPositionApplyPlus.Enabled = this.btnPositionApplyMinus.Enabled = true;
            else
                this.btnPositionApplyPlus.Enabled = this.btnPositionApplyMinus.Enabled = false;
        }

        private void btnPositionApplyPlus_Click(object sender, EventArgs e)
        {
            OffsetPosition((float)nudPositionUpdate.Value);
        }

        private void btnPositionApplyMinus_Click(object sender, EventArgs e)
        {
            // The same step is applied with its sign flipped. The step range is ±180 with two
            // decimals, set in the designer.
            OffsetPosition(-(float)nudPositionUpdate.Value);
        }

        /// <summary>
        /// Adds the offset to each selected event's current position along its axis. All or
        /// nothing: with an offset of 1, a position of 39.5 and a maximum of 40, the result 40.5 is
        /// refused, an error is marked on the step box, and no event is changed.
        /// </summary>
        private void OffsetPosition(float offsetValue)
        {
            List<Command> _commandList = new List<Command>();
            foreach (BrushEventComponent _brushEvent in _rapidProgram.SelectedStatus.SelectedBrushEvents)
            {
                float number = _brushEvent.GetTrigValueFromPosition() + offsetValue;
                if (IsBrushEventWithinLimits(_brushEvent, number))
                {
                    errorProvider1.Clear();
                    _commandList.Add(new SetTrigPlaneCommand(_brushEvent, _rapidProgram, _brushEvent.TrigAxis, number));
                }
                else
                {
                    this.errorProvider1.SetError(this.nudPositionUpdate, Translation.GetString("IllegalValue", "Illegal value!\n") + this.CreateToolTipText(_brushEvent.MinLimit, _brushEvent.MaxLimit));
                    return;
                }
            }
            _controller.Execute(new CompoundCommand(_commandList));
        }

        #endregion

        #region App

        private void tbApp_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                    UpdateApp();
                    e.SuppressKeyPress = true;
                    break;
                case Keys.Escape:
                    _appEdited = false;
                    // Escape shows the first event's App text again.
                    SetTextBoxApp(_firstSelectedBrushEvent.GetAppText());
                    break;
            }
        }

        private void tbApp_Leave(object sender, EventArgs e)
        {
            if (_appEdited)
                UpdateApp();

        }

        /// <summary>
        /// Writes the text to every shown event whose App text differs, but only if it is empty or
        /// parses as an int. Other text, such as a number too large for int, makes no commands and
        /// shows no error.
        /// </summary>
        private void UpdateApp()
        {
            _appEdited = false;
            List<Command> _commandList = new List<Command>();
            foreach (BrushEventComponent _brushEvent in _shownBrushEvents)
            {
                int appNumber;
                if (tbApp.Text != _brushEvent.GetAppText())
                {
                    if (int.TryParse(tbApp.Text, out appNumber) || tbApp.Text.Equals(string.Empty))
                    {
                        _commandList.Add(new SetBrushAppCommand(_brushEvent, _rapidProgram, tbApp.Text));
                    }
                }
            }
            _controller.Execute(new CompoundCommand(_commandList));
        }

        private void tbApp_TextChanged(object sender, EventArgs e)
        {
            _appEdited = true;
            ClearNote();
        }

        private void SetTextBoxApp(string app)
        {
            tbApp.TextChanged -= new EventHandler(tbApp_TextChanged);
            tbApp.Text = app;
            tbApp.TextChanged += new EventHandler(tbApp_TextChanged);
        }

        /// <summary>
        /// Only digits and control keys are let through.
        /// </summary>
        private void tbApp_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!(Char.IsDigit(e.KeyChar) || Char.IsControl(e.KeyChar)))
            {
                e.Handled = true; // Discard character.
            }
        }

        #endregion

        #region Cond

        private void tbCond_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                    UpdateCond();
                    e.SuppressKeyPress = true;
                    break;
                // Escape drops the edit, clears the error mark and shows the first event's Cond
                // text again.
                case Keys.Escape:
                    _condEdited = false;
                    errorProvider1.Clear();
                    SetTextBoxCond(_firstSelectedBrushEvent.GetCondText());
                    break;
            }
        }

        private void tbCond_Leave(object sender, EventArgs e)
        {
            if (_condEdited)
                UpdateCond();
        }

        /// <summary>
        /// The text is trimmed and parsed first. Nothing is written if the parser reports an error;
        /// otherwise only events with different Cond text get a command.
        /// </summary>
        private void UpdateCond()
        {
            _condEdited = false;
            tbCond.Text = tbCond.Text.Trim();

            if (IsValidExpression(tbCond))
            {
                errorProvider1.Clear();
                List<Command> _commandList = new List<Command>();
                foreach (BrushEventComponent _brushEvent in _shownBrushEvents)
                {
                    if (tbCond.Text != _brushEvent.GetCondText())
                    {
                        _commandList.Add(new SetBrushCondCommand(_brushEvent, _rapidProgram, tbCond.Text));
                    }
                }
                _controller.Execute(new CompoundCommand(_commandList));
            }
        }

        private void tbCond_TextChanged(object sender, EventArgs e)
        {
            _condEdited = true;
            ClearNote();
        }

        private void SetTextBoxCond(string cond)
        {
            tbCond.TextChanged -= new EventHandler(tbCond_TextChanged);
            tbCond.Text = cond;
            tbCond.TextChanged += new EventHandler(tbCond_TextChanged);
        }

        private void tbCond_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Characters missing from ExpressionCharacters are discarded, except control keys.
            if ((MultipleSetBrushInstructionsView.ExpressionCharacters.IndexOf(e.KeyChar) == -1) && !Char.IsControl(e.KeyChar))
                e.Handled = true; // Discard character.

        }

        /// <summary>
        /// Empty text is accepted without parsing. Otherwise the first parser message is set as the
        /// error on the box and false is returned.
        /// </summary>
        private bool IsValidExpression(TextBox textBox)
        {

            if (!string.IsNullOrEmpty(textBox.Text))
            {
                IEnumerable<Dravevio.Robotics.Parsers.ErrorMessage> errorMessages = null;
                errorMessages = AntlrRapidParser.ParseExpression(textBox.Text, "N/a");

                if (errorMessages.Any())
                {
                    this.errorProvider1.SetError(textBox, errorMessages.FirstOrDefault().Message);
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Brush Device box

        /// <summary>
        /// Detaches from the old device before switching, so it no longer calls into this view,
        /// then loads the new device's tables and attaches to it.
        /// </summary>
        private void cbBrushDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_brushDevice != null)
            {
                _brushDevice.OnBrushFilesLoaded -= OnBrushFilesLoaded;
                _brushDevice.OnBrushTableChanged -= this.IPS_OnBrushTableChanged;
            }
            _brushDevice = this.cbBrushDevice.SelectedItem as IBrushDevice;
            this.LoadBrushTables();
            if (_brushDevice != null)
            {
                _brushDevice.OnBrushFilesLoaded += OnBrushFilesLoaded;
                _brushDevice.OnBrushTableChanged += this.IPS_OnBrushTableChanged;
            }
        }

        #endregion

        #region Brush table box

        /// <summary>
        /// A cleared selection passes null, which clears the current table and the graph.
        /// </summary>
        private void cbBrushTable_SelectedIndexChanged(object sender, EventArgs e)
        {
            IBrushTable table = this.cbBrushTable.SelectedItem as IBrushTable;
            LoadBrushTable(table);
        }

        private void tbBrushTable_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Table names or numbers only: letters, digits and control keys.
            if (!(Char.IsLetterOrDigit(e.KeyChar) || Char.IsControl(e.KeyChar)))
            {
                e.Handled = true; // Discard character.
            }
        }

        private void tbBrushTable_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                GoToBrushTableNumber();
                e.SuppressKeyPress = true;
            }
        }

        private void btnGoToBrushTable_Click(object sender, EventArgs e)
        {
            GoToBrushTableNumber();
        }

        /// <summary>
        /// Accepts a number with or without a "table" prefix in any case: "Table12" becomes "12"
        /// and looks up table 12. Text that isn't a number loads null, which clears the graph.
        /// </summary>
        private void GoToBrushTableNumber()
        {
            if (!tbBrushTable.Text.Equals(string.Empty) && _brushDevice != null)
            {
                string brushTableName = tbBrushTable.Text.ToLower();
                if (brushTableName.StartsWith("table"))
                    brushTableName = brushTableName.Replace("table", "");

                int brushTableNumber = 0;
                IBrushTable table = null;
                if (int.TryParse(brushTableName, out brushTableNumber))
                {
                    table = _brushDevice.GetBrushTable(brushTableNumber);
                }

                LoadBrushTable(table);

                if (table != null)
                    this.tbBrushTable.Text = table.Name;//Put guid, etc. into correct format...
            }
        }

        /// <summary>
        /// The controller is told the new table at once. Loading runs on a thread pool thread, and
        /// UpdateBrushGraph then queues the redraw back to the UI thread.
        /// </summary>
        private void LoadBrushTable(IBrushTable brushTable)
        {
            _controller.SetCurrentBrushTable(brushTable);
            _brushTable = brushTable;
            if (brushTable != null)
            {
                ThreadPool.QueueUserWorkItem((d) =>
                {
                    brushTable.Load();
                    UpdateBrushGraph();
                });
            }
            else
            {
                UpdateBrushGraph();
            }
        }

        private void ctlGraph_Click(object sender, EventArgs e)
        {
            // The Brush Editor needs both a table and a brush number to open.
            if (_brushTable == null || _firstSelectedBrushEvent == null)
                return;

            PluginAPI.Plugins.ActivationData data = new PluginAPI.Plugins.ActivationData();
            // Passed as UserData in the order device, table, brush number.
            object[] args = new object[] { _brushDevice, _brushTable, _firstSelectedBrushEvent.Number };
            data.UserData = args;
            API.Plugins.ActivatePlugin("Brush Editor", data);
        }

        private void OnBrushFilesLoaded(object sender, EventArgs e)
        {            
            // LoadBrushTables moves itself onto the UI thread when needed, so this handler can be
            // raised from any thread.
            LoadBrushTables();
        }


        private void IPS_OnBrushTableChanged(IBrushDevice sender, IBrushTable brushTable, PluginAPI.Replicator.FileChangedType changeType)
        {
            // Changes from devices other than the selected one are ignored.
            if (sender == _brushDevice)
            {
                if (changeType == PluginAPI.Replicator.FileChangedType.Changed)
                {
                    ReloadBrushTable(brushTable);
                }
                else if (changeType == PluginAPI.Replicator.FileChangedType.Deleted)
                {
                    DeleteBrushTable(brushTable);
                }
                else if (changeType == PluginAPI.Replicator.FileChangedType.Added)
                {
                    AddBrushTable(brushTable);
                }
            }
        }

        private void ReloadBrushTable(IBrushTable brushTable)
        {
            // Only the table being shown is reloaded and redrawn.
            if (brushTable != null && brushTable == this._brushTable)
            {
                LoadBrushTable(brushTable);
            }
        }

        private void AddBrushTable(IBrushTable brushTable)
        {
            if (brushTable == null)
                return;

            this.BeginInvokeCheckDisposed(() =>
            {
                // An entry with the same name, compared case-insensitively, is replaced, so a
                // re-added table appears once, at the end of the list.
                for (int i = 0; i < this.cbBrushTable.Items.Count; i++)
                {
                    IBrushTable table = this.cbBrushTable.Items[i] as IBrushTable;
                    if (table != null && table.Name.ToLower() == brushTable.Name.ToLower())
                    {
                        this.cbBrushTable.Items.RemoveAt(i);
                        break;
                    }
                }

                this.cbBrushTable.Items.Add(brushTable);
            });
        }

        private void DeleteBrushTable(IBrushTable brushTable)
        {
            if (brushTable == null)
                return;

            this.BeginInvokeCheckDisposed(() =>
            {
                this.cbBrushTable.Items.Remove(brushTable);
                // If the removed table was the one shown, the box is deselected so it is no longer
                // displayed.
                if (brushTable == this._brushTable)
                {
                    this.cbBrushTable.SelectedIndex = -1;
                }
            });
        }

        #endregion
    }
}
