/*
 * Shows and edits the one brush event selected in the controller's active program: brush number,
 * trigger axis, trigger position, App and Cond texts, plus a read-only graph of the brush values
 * taken from a chosen brush device and table. SetController must run first; it stores the
 * controller and subscribes to ModelUpdated, which drives RapidProgram_Update to rebind the
 * event's Changed, ChangedPosition and DisplayMessage handlers and refill the fields. A field's
 * TextChanged handler marks it as edited, and Return or Leave commits the edit as a command run
 * through the controller, so the result comes back through ModelUpdated. The SetTextBox helpers
 * write text with TextChanged detached, so only user typing marks a field as edited. Brush tables
 * load on the thread pool, and UI updates are posted back through BeginInvokeCheckDisposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands;
using DRAVEVIO.Robotics.Paint.Rapid;
using Dravevio.Robotics.Parsers;
using Dravevio.Robotics.Parsers.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    public partial class SetBrushInstructionView : UserControl
    {
        /// <summary>
        /// Characters that tbCond_KeyPress lets through; any other non-control key is swallowed.
        /// Whether the whole expression is valid is checked later by IsValidExpression.
        /// </summary>
        private const string ExpressionCharacters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ 0123456789+-*/=<>\".,(){}[]\\ÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖØÙÚÛÜÝÞßàáâãäåæçèéêëìíîïðñòóôõöøùúûüýþÿ";
        /// <summary>
        /// Graph palette, indexed by channel number modulo its length, so with six colors channel 6
        /// reuses the color of channel 0 and channel 7 that of channel 1.
        /// </summary>
        Color[] _channelColors = new Color[] { Color.FromArgb( 0, 128, 0), Color.FromArgb(0, 0, 128), Color.FromArgb(128, 0, 0), Color.FromArgb(0, 128, 128), Color.FromArgb(128, 128, 0), Color.FromArgb(128, 128, 128) };
        /// <summary>
        /// The brush event bound to the panel, or null. While it is held, its Changed,
        /// ChangedPosition and DisplayMessage events point at this control, and RapidProgram_Update
        /// removes them before replacing it.
        /// </summary>
        private BrushEventComponent _brushEvent = null;
        private DrawableController _controller = null;
        private ShopFloorEditorForm _shopFloorEditorForm = null;
        /// <summary>
        /// Program the bound event came from; RapidProgram_Update compares it with the controller's
        /// current program to notice a program switch.
        /// </summary>
        private RapidProgram _rapidProgram;
        /// <summary>
        /// Edit flags. Each one is set by its field's TextChanged handler and cleared by its Update
        /// method or by Escape. UpdatePendingChanges reads them before the selection is rebound.
        /// </summary>
        private bool _numberEdited = false;
        private bool _positionEdited = false;
        private bool _appEdited = false;
        private bool _condEdited = false;
        private ToolTip _toolTip = new ToolTip();
        /// <summary>
        /// Table and device used by the details box; the graph and table loaders copy them into
        /// locals because other handlers can replace them.
        /// </summary>
        private IBrushTable _brushTable;
        private IBrushDevice _brushDevice;

        public SetBrushInstructionView()
        {
            InitializeComponent();
            // The axis items are boxed Axis values, so the later assignments of
            // _brushEvent.TrigAxis to SelectedItem find them by value equality.
            cbAxis.Items.Add(Axis.X);
            cbAxis.Items.Add(Axis.Y);
            cbAxis.Items.Add(Axis.Z);
            cbAxis.Items.Add(Axis.ExtAx);
            // The graph only displays values; a double click opens the Brush Editor plugin for
            // editing.
            ctlGraph.ReadOnly = true;
        }

        /// <summary>
        /// Must run before any model update or command, since those dereference _controller. Each
        /// call adds another ModelUpdated subscription, so the handler runs once per call made.
        /// </summary>
        internal void SetController(DrawableController controller, ShopFloorEditorForm shopFloorEditorForm)
        {
            _controller = controller;
            _shopFloorEditorForm = shopFloorEditorForm;
            _controller.ModelUpdated += new EventHandler<DrawableControllerEventArgs>(_controller_ModelUpdated);
            _rapidProgram = _controller.RapidProgram;
        }

        /// <summary>
        /// Called from SetControls on every refresh, so the tooltips and the note take the current
        /// language each time an event is shown; the second argument is the fallback text.
        /// </summary>
        internal void OnTranslation()
        {
            ttSetBrushInstruction.SetToolTip(btnPositionApplyPlus, Translation.GetString("ttApplyPositiveOffset", "Apply positive offset"));
            ttSetBrushInstruction.SetToolTip(btnPositionApplyMinus, Translation.GetString("ttApplyNegativeOffset", "Apply negative offset"));
            tbNote.Text = Translation.GetString("pnlNoteSetBrush.tbNote", "Brush event is defined outside path! In graphical view it is displayed on nearest point on path. Check position, axis and instruction order.");
        }

        internal void UpdateUAS()
        {
            // Disabling the outer group box also disables every child control, so one static
            // permission flag locks the whole panel.
            gbInstructionInformation.Enabled = ShopFloorEditorForm.UAS_EditProcessData;
        }

        /// <summary>
        /// Selecting pose points refreshes the panel and also drops the outside-path note. After an
        /// edit, undo or redo the rebuilt event is read again.
        /// </summary>
        private void _controller_ModelUpdated(object sender, DrawableControllerEventArgs e)
        {
            // Opening or selecting a program, running a command and undo can all replace the event
            // object, so the panel is rebound rather than just repainted.
            if (e.Reason == DrawableControllerReason.ProgramOpen ||
                e.Reason == DrawableControllerReason.ProgramSelected ||
                e.Reason == DrawableControllerReason.Execute ||
                e.Reason == DrawableControllerReason.Undo)
            {
                this.RapidProgram_Update(); 
            }
            else if (e.Reason == DrawableControllerReason.SelectionChanged)
            {
                this.RapidProgram_Update();
                // A selection change also hides the outside-path note explicitly, besides any note
                // handling done by the refresh.
                ClearNote();
            }
        }

        /// <summary>
        /// Commits any pending typed edit against the event that is still bound before looking at
        /// the new selection, so a half-typed value is applied to the event it was typed for.
        /// </summary>
        private void RapidProgram_Update()
        {
            UpdatePendingChanges();
            // An event of another program than the active one is dropped, as if none was shown.
            if (_brushEvent != null && _rapidProgram != _controller.RapidProgram)
            {
                _brushEvent.Changed -= new EventHandler(_brushEvent_Changed);
                _brushEvent.ChangedPosition -= new EventHandler(_brushEvent_ChangedPosition);
                _brushEvent.DisplayMessage -= new EventHandler(_brushEvent_DisplayMessage);
                _brushEvent = null;
            }
            _rapidProgram = _controller.RapidProgram;
            // With zero or several selected brush events there is nothing to show on its own. A
            // still-bound event from the same program stays displayed; only when none is bound is
            // the panel cleared and hidden.
            if (_rapidProgram.SelectedStatus.SelectedBrushEvents.Count != 1)
            {
                if (_brushEvent == null)
                {
                    Clear();
                }
                return;
            }
            // Unsubscribing before subscribing keeps a reselected event from getting duplicate
            // handlers; removing a new delegate instance works because delegates compare by target
            // and method.
            if (_brushEvent != null)
            {
                _brushEvent.Changed -= new EventHandler(_brushEvent_Changed);
                _brushEvent.ChangedPosition -= new EventHandler(_brushEvent_ChangedPosition);
                _brushEvent.DisplayMessage -= new EventHandler(_brushEvent_DisplayMessage);
            }
            _brushEvent = _rapidProgram.SelectedStatus.SelectedBrushEvents.FirstOrDefault();
            if (_brushEvent != null)
            {
                _brushEvent.Changed += new EventHandler(_brushEvent_Changed);
                _brushEvent.ChangedPosition += new EventHandler(_brushEvent_ChangedPosition);
                _brushEvent.DisplayMessage += new EventHandler(_brushEvent_DisplayMessage);
                // Called directly so the fields fill at once instead of waiting for the event to
                // raise Changed itself.
                _brushEvent_Changed(this, null);
            }
            else
            {
                Clear();
            }
        }

        /// <summary>
        /// Checks the flags in the order number, position, App, Cond and commits only the first one
        /// that is set. The other flags stay set until their own field is committed or left.
        /// </summary>
        internal void UpdatePendingChanges()
        {
            if (_numberEdited)
            {
                UpdateNumber();
            }
            else if (_positionEdited)
            {
                UpdatePosition();
            }
            else if (_appEdited)
            {
                UpdateApp();
            }
            else if (_condEdited)
            {
                UpdateCond();
            }
        }

        /// <summary>
        /// With the device null, LoadBrushTables hides the details box and UpdateBrushGraph empties
        /// the graph.
        /// </summary>
        internal void ClearBrushData()
        {
            _brushDevice = null;
            _brushTable = null;
            LoadBrushTables();
            UpdateBrushGraph();
        }

        /// <summary>
        /// Refills the device combo on the UI thread. A null list keeps the existing items but
        /// still reselects. Setting SelectedIndex to 0 raises cbBrushDevice_SelectedIndexChanged,
        /// which binds that device and loads its tables.
        /// </summary>
        internal void LoadBrushDevices(IList<IBrushDevice> brushdevices)
        {
            try
            {
                Extensions.BeginInvokeCheckDisposed(this, () =>
               {
                   if (brushdevices != null)
                   {
                       cbBrushDevice.Items.Clear();
                       foreach (IBrushDevice brushDevice in brushdevices)
                       {
                           cbBrushDevice.Items.Add(brushDevice);
                       }
                   }
                   if (cbBrushDevice.Items.Count > 0)
                   {
                       cbBrushDevice.SelectedIndex = 0;
                   }
                   else
                   {
                       cbBrushDevice.SelectedIndex = -1;
                   }
               });
            }
            catch (Exception exc)
            {
                Logger.Internal.LogException(exc);
            }
        }

        private void LoadBrushTables()
        {
            try
            {
                // When called off the UI thread, the method posts itself back to the UI thread and
                // returns, so the combo and visibility changes below run only on the UI thread.
                if (this.InvokeRequired)
                {
                    Extensions.BeginInvokeCheckDisposed(this, () =>
                     {
                         LoadBrushTables();
                     });
                    return;
                }
                // Local copy so that the null check and the table enumeration use the same device
                // object.
                IBrushDevice brushDevice = _brushDevice;
                if (brushDevice != null)
                {
                    gbBrushDetails.Visible = true;
                    // Devices in these modes show a free-text table box with a find button instead
                    // of a list of tables.
                    if (_brushDevice.IgnoreBrushInReplica || _brushDevice.FolderMode)
                    {
                        cbBrushTable.Visible = false;
                        tbBrushTable.Visible = true;
                        btnGoToBrushTable.Visible = true;
                    }
                    else
                    {
                        cbBrushTable.Items.Clear();
                        foreach (IBrushTable brushTable in brushDevice.BrushTables)
                        {
                            cbBrushTable.Items.Add(brushTable);
                        }
                        cbBrushTable.Visible = true;
                        tbBrushTable.Visible = false;
                        btnGoToBrushTable.Visible = false;
                    }
                }
                else
                {
                    gbBrushDetails.Visible = false;
                }
            }
            catch (Exception exc)
            {
                Logger.Internal.LogException(exc);
            }
        }

        /// <summary>
        /// Both calls post their work to the UI thread, so the fields and the graph update after
        /// this handler returns.
        /// </summary>
        private void _brushEvent_Changed(object sender, EventArgs e)
        {
            SetControls();
            UpdateBrushGraph();
        }

        /// <summary>
        /// Refreshes only the position text, with no rounding, unlike SetControls, which rounds to
        /// two decimals; for example 12.3456 shows here as 12.3456 but as 12.35 after SetControls.
        /// The field becomes editable only when there is text.
        /// </summary>
        private void _brushEvent_ChangedPosition(object sender, EventArgs e)
        {
            Extensions.BeginInvokeCheckDisposed(this, () =>
            {
                SetTextBoxPosition(_brushEvent.GetTrigValueFromPosition().ToString());
                if (tbPosition.Text.Length > 0)
                {
                    tbPosition.ReadOnly = false;
                }
                ClearNote();
            });
        }

        /// <summary>
        /// The event reports a position it cannot place, so the raw trigger value is shown with an
        /// error and the note.
        /// </summary>
        private void _brushEvent_DisplayMessage(object sender, EventArgs e)
        {
            Extensions.BeginInvokeCheckDisposed(this, () =>
            {
                EvaluateAndSetPosition();
            });
        }

        /// <summary>
        /// Rebuilds every field from the bound event on the UI thread and makes the control
        /// visible. The field writes go through the SetTextBox helpers so that they do not mark
        /// anything as edited.
        /// </summary>
        private void SetControls()
        {
            Extensions.BeginInvokeCheckDisposed(this, () =>
             {
                 OnTranslation();
                 Visible = true;
                 ClearNote();
                 errorProvider1.Clear();
                 tbRoutine.Text = _controller.GetRoutineName();
                 SetTextBoxBrushNumber(_brushEvent.Number.ToString());
                 cbAxis.SelectedItem = _brushEvent.TrigAxis;
                 // An external axis has no path position to show, so the position field is emptied
                 // and made read-only and the offset group is disabled.
                 if (_brushEvent.TrigAxis == Axis.ExtAx)
                 {
                     SetTextBoxPosition(String.Empty);
                     tbPosition.ReadOnly = true;
                     gbOffsetPosition.Enabled = false;
                 }
                 else
                 {
                     // The path-derived position is shown unless the trigger value is outside the
                     // limits and the position also sits on a limit. For example, with TrigValue
                     // out of range and PositionOnLimit true, EvaluateAndSetPosition shows the raw
                     // value with an error.
                     if (_brushEvent.TrigValueWithinLimits(_brushEvent.TrigValue) ||
                         !_brushEvent.PositionOnLimit())
                     {
                         SetTextBoxPosition(Math.Round(_brushEvent.GetTrigValueFromPosition(), 2).ToString());
                     }
                     else
                     {
                         EvaluateAndSetPosition();
                     }
                     tbPosition.ReadOnly = false;
                     gbOffsetPosition.Enabled = true;
                 }
                 SetTextBoxApp(_brushEvent.GetAppText());
                 SetTextBoxCond(_brushEvent.GetCondText());
             });
        }

        /// <summary>
        /// Chooses which control carries the error. If the axis itself is valid, the value must be
        /// the problem, so tbPosition is marked with its min and max. Otherwise cbAxis is marked
        /// with the axis name. In both cases the note is shown.
        /// </summary>
        private void EvaluateAndSetPosition()
        {
            SetTextBoxPosition(_brushEvent.TrigValue.ToString());
            if (_brushEvent.IsValidTrigAxis(_brushEvent.TrigAxis))
            {
                errorProvider1.SetError(tbPosition, Translation.GetString("IllegalValue", "Illegal value!\n") + CreateToolTipText(_brushEvent.MinLimit, _brushEvent.MaxLimit));
            }
            else
            {
                errorProvider1.SetError(cbAxis, Translation.GetString("IllegalTrigAxis", "Illegal trig axis!\nNo movement on axis ") + _brushEvent.TrigAxis.ToString());
            }
            SetNote();
        }

        /// <summary>
        /// The note panel and the offset group sit in the same area of the designer layout, so each
        /// one is hidden when the other is shown. The caret is moved to the start so the note opens
        /// scrolled to its first line.
        /// </summary>
        private void SetNote()
        {
            gbOffsetPosition.Visible = false;
            pnlNoteSetBrush.Visible = true;
            tbNote.SelectionStart = 0;
            tbNote.ScrollToCaret();
        }

        private void ClearNote()
        {
            pnlNoteSetBrush.Visible = false;
            gbOffsetPosition.Visible = true;
        }

        /// <summary>
        /// Builds one graph channel per device channel. Brush numbers start at 1, so number N reads
        /// Brushes[N-1]. For example, number 3 with five brushes reads Brushes[2], while number 6
        /// with five brushes keeps the channels but sets no values.
        /// </summary>
        private void UpdateBrushGraph()
        {
            Extensions.BeginInvokeCheckDisposed(this, () =>
            {
                ctlGraph.Channels.Clear();
                IBrushTable brushTable = _brushTable;
                IBrushDevice brushDevice = _brushDevice;
                if (brushDevice != null)
                {
                    for (int i = 0; i < brushDevice.Channels.Count; i++)
                    {
                        ChannelData chData = new ChannelData(i, brushDevice.Channels[i].Name, _channelColors[i % _channelColors.Length], brushDevice.Channels[i].Unit, brushDevice.Channels[i].Min, brushDevice.Channels[i].Max);
                        ctlGraph.Channels.Add(chData);
                    }
                    int selected = 0;
                    if (_brushEvent != null)
                    {
                        selected = _brushEvent.Number;
                    }
                    // Brush number 0, or no table, is treated as no brush, so the channels just
                    // added are removed again.
                    if (brushTable != null && selected != 0)
                    {
                        if ((selected - 1) < brushTable.Brushes.Count)
                        {
                            IBrush brush = brushTable.Brushes[selected - 1];
                            for (int j = 0; j < ctlGraph.Channels.Count; j++)
                            {
                                // Skips channels beyond the brush's value count, so a brush with
                                // fewer values leaves the remaining channels without a value.
                                if (brush.Values.Length > j && ctlGraph.Channels.Count > j)
                                {
                                    ctlGraph.SetBrushValue(brush.Values[j], ctlGraph.Channels[j]);
                                }
                            }
                        }
                    }
                    else
                    {
                        ctlGraph.Channels.Clear();
                    }
                }
                else
                {
                    ctlGraph.Channels.Clear();
                } 
                ctlGraph.Invalidate();
            });
        }

        /// <summary>
        /// Empties every field without marking it as edited, makes the position read-only and hides
        /// the whole control until SetControls shows it again.
        /// </summary>
        internal void Clear()
        {
            Extensions.BeginInvokeCheckDisposed(this, () =>
              {
                  _toolTip.RemoveAll();
                  tbRoutine.Text = String.Empty;
                  SetTextBoxBrushNumber(String.Empty);
                  SetTextBoxPosition(String.Empty);
                  SetTextBoxApp(String.Empty);
                  SetTextBoxCond(String.Empty);
                  tbRoutine.ReadOnly = true;
                  tbPosition.ReadOnly = true;
                  Visible = false;
                  ctlGraph.Channels.Clear();
                  ctlGraph.Invalidate();
              });
        }

        /// <summary>
        /// Return commits the edit and suppresses the key so it never reaches KeyPress or the text
        /// box. Escape drops the edit and restores the event's number without setting the edit
        /// flag.
        /// </summary>
        private void tbBrushNumber_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                    UpdateNumber();
                    e.SuppressKeyPress = true;
                    break;
                case Keys.Escape:
                    _numberEdited = false;
                    SetTextBoxBrushNumber(_brushEvent.Number.ToString());
                    break;
            }
        }

        private void tbBrushNumber_Leave(object sender, EventArgs e)
        {
            if (_numberEdited)
            {
                UpdateNumber();
            }
        }

        /// <summary>
        /// The flag is cleared first, so a Leave that follows a Return commit does nothing. A
        /// command runs only when the text differs from the current number and parses as an int.
        /// For example, "007" differs from "7" and parses to 7, so a command is still issued. Text
        /// that does not parse stays in the box as typed.
        /// </summary>
        private void UpdateNumber()
        {
            _numberEdited = false;
            if (_brushEvent != null)
            {
                int number;
                if (tbBrushNumber.Text != _brushEvent.Number.ToString() && int.TryParse(tbBrushNumber.Text, out number))
                {
                    _controller.Execute(new SetBrushNumberCommand(_brushEvent, _rapidProgram, number));
                }
            }
        }

        /// <summary>
        /// Only user typing reaches this handler, because programmatic writes detach it.
        /// </summary>
        private void tbBrushNumber_TextChanged(object sender, EventArgs e)
        {
            _numberEdited = true;
            ClearNote();
        }

        /// <summary>
        /// Detaches TextChanged around the write so that a refresh does not set _numberEdited or
        /// hide the note.
        /// </summary>
        private void SetTextBoxBrushNumber(string brushNumber)
        {
            tbBrushNumber.TextChanged -= new EventHandler(tbBrushNumber_TextChanged);
            tbBrushNumber.Text = brushNumber;
            tbBrushNumber.TextChanged += new EventHandler(tbBrushNumber_TextChanged);
        }

        /// <summary>
        /// Only digits and control keys such as Backspace get through, so the minus sign cannot be
        /// typed.
        /// </summary>
        private void tbBrushNumber_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// SelectionChangeCommitted fires only on user choice, not on the SelectedItem assignments
        /// made in code. The new trigger value is computed for the chosen axis from the event's
        /// current path position, so the event keeps its place. The external axis skips the
        /// validity check.
        /// </summary>
        private void cbAxis_SelectionChangeCommitted(object sender, EventArgs e)
        {
            errorProvider1.Clear();
            if (_brushEvent != null)
            {
                Axis axis = (Axis)cbAxis.SelectedItem;
                float newTrigValue = _brushEvent.GetTrigValueFromPosition(axis);
                if (axis == Axis.ExtAx || _brushEvent.IsValidTrigAxis(axis))
                {
                    _controller.Execute(new SetTrigPlaneCommand(_brushEvent, _rapidProgram, axis, newTrigValue));
                }
                else
                {
                    errorProvider1.SetError(cbAxis, Translation.GetString("IllegalTrigAxis", "Illegal trig axis!\nNo movement on axis ") + axis.ToString());
                }
            }
        }

        /// <summary>
        /// Any key other than Return or the arrows puts the event's axis back in the combo and
        /// clears the error, so typing cannot leave a different axis displayed.
        /// </summary>
        private void cbAxis_KeyDown(object sender, KeyEventArgs e)
        {
            if (_brushEvent != null)
            {
                if (e.KeyCode != Keys.Return && e.KeyCode != Keys.Up && e.KeyCode != Keys.Down &&
                    e.KeyCode != Keys.Left && e.KeyCode != Keys.Right)
                {
                    errorProvider1.Clear();
                    cbAxis.SelectedItem = _brushEvent.TrigAxis;
                }
            }
        }

        /// <summary>
        /// On leaving, the combo shows the event's axis again, and any error left by a rejected
        /// axis choice is cleared.
        /// </summary>
        private void cbAxis_Leave(object sender, EventArgs e)
        {
            if (_brushEvent != null)
            {
                errorProvider1.Clear();
                cbAxis.SelectedItem = _brushEvent.TrigAxis;
            }
        }

        /// <summary>
        /// The value must parse as a float and lie within MinLimit..MaxLimit. With AutoValidate set
        /// to EnableAllowFocusChange in the designer, Cancel keeps the error shown but still lets
        /// focus move.
        /// </summary>
        private void tbPosition_Validating(object sender, CancelEventArgs e)
        {
            float position;
            if (float.TryParse(tbPosition.Text, out position) && IsBrushEventWithinLimits(_brushEvent, position))
            {
                errorProvider1.Clear();
                e.Cancel = false;
            }
            else
            {
                errorProvider1.SetError(tbPosition, Translation.GetString("IllegalValue", "Illegal value!\n") + CreateToolTipText(_brushEvent.MinLimit, _brushEvent.MaxLimit));
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Both bounds are inclusive, and a null event counts as outside. For example, with limits
        /// 0 and 100, 100 passes and 100.01 fails.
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
        /// Returns two lines, the translated "Min: " and "Max: " labels each followed by its value
        /// and a newline. The text is appended after the "Illegal value" message.
        /// </summary>
        private string CreateToolTipText(float min, float max)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Translation.GetString("Min", "Min: "));
            sb.AppendLine(min.ToString());
            sb.Append(Translation.GetString("Max", "Max: "));
            sb.AppendLine(max.ToString());
            return sb.ToString();
        }

        private void tbPosition_Validated(object sender, EventArgs e)
        {
            errorProvider1.Clear();
        }

        /// <summary>
        /// Escape restores the raw TrigValue rather than the path-derived, rounded value that
        /// SetControls shows.
        /// </summary>
        private void tbPosition_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                    UpdatePosition();
                    e.SuppressKeyPress = true;
                    break;
                case Keys.Escape:
                    _positionEdited = false;
                    errorProvider1.Clear();
                    SetTextBoxPosition(_brushEvent.TrigValue.ToString());
                    break;
            }
        }

        private void tbPosition_Leave(object sender, EventArgs e)
        {
            if (_positionEdited)
            {
                UpdatePosition();
            }
        }

        /// <summary>
        /// The text is compared with the unrounded path-derived value, so typing back exactly that
        /// value issues no command. Rejected input stays in the box with an error.
        /// </summary>
        private void UpdatePosition()
        {
            _positionEdited = false;
            errorProvider1.Clear();
            if (_brushEvent != null)
            {
                if (tbPosition.Text != _brushEvent.GetTrigValueFromPosition().ToString())
                {
                    float position;
                    if (float.TryParse(tbPosition.Text, out position) && IsBrushEventWithinLimits(_brushEvent, position))
                    {
                        _controller.Execute(new SetTrigPlaneCommand(_brushEvent, _rapidProgram, _brushEvent.TrigAxis, position));
                    }
                    else
                    {
                        errorProvider1.SetError(tbPosition, Translation.GetString("IllegalValue", "Illegal value!\n") + CreateToolTipText(_brushEvent.MinLimit, _brushEvent.MaxLimit));
                    }
                }
            }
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

        /// <summary>
        /// Allows digits, '.', '-' and control keys; the final check happens in the float parse
        /// against the limits.
        /// </summary>
        private void tbPosition_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar) && e.KeyChar != '.' && e.KeyChar != '-')
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// While the user is typing, NumericUpDown.Value is not yet updated, so the typed text is
        /// parsed here. A zero or unparsable offset disables both apply buttons.
        /// </summary>
        private void nudPositionUpdate_KeyUp(object sender, KeyEventArgs e)
        {
            decimal updateValue = new decimal();
            if (decimal.TryParse(nudPositionUpdate.Text, out updateValue) && updateValue != Decimal.Zero)
            {
                btnPositionApplyPlus.Enabled = btnPositionApplyMinus.Enabled = true;
            }
            else
            {
                btnPositionApplyPlus.Enabled = btnPositionApplyMinus.Enabled = false;
            }
        }

        /// <summary>
        /// Applies the same rule when the value changes through the spin buttons or after
        /// validation.
        /// </summary>
        private void nudPositionUpdate_ValueChanged(object sender, EventArgs e)
        {
            if (nudPositionUpdate.Value != Decimal.Zero)
            {
                btnPositionApplyPlus.Enabled = btnPositionApplyMinus.Enabled = true;
            }
            else
            {
                btnPositionApplyPlus.Enabled = btnPositionApplyMinus.Enabled = false;
            }
        }

        private void btnPositionApplyPlus_Click(object sender, EventArgs e)
        {
            OffsetPosition((float)nudPositionUpdate.Value);
        }

        private void btnPositionApplyMinus_Click(object sender, EventArgs e)
        {
            // Uses the same magnitude negated; with the designer default of 1.00 this applies -1.
            OffsetPosition((float)nudPositionUpdate.Value * (-1));
        }

        /// <summary>
        /// The offset is added to the path-derived position, not to TrigValue. For example,
        /// position 10 with offset -1 gives 9, which is checked against the limits. An out-of-range
        /// result marks the up-down control with an error and runs no command.
        /// </summary>
        private void OffsetPosition(float offsetValue)
        {
            if (_brushEvent != null)
            {
                float newPosition = _brushEvent.GetTrigValueFromPosition() + offsetValue;
                if (IsBrushEventWithinLimits(_brushEvent, newPosition))
                {
                    errorProvider1.Clear();
                    _controller.Execute(new SetTrigPlaneCommand(_brushEvent, _rapidProgram, _brushEvent.TrigAxis, newPosition));
                }
                else
                {
                    errorProvider1.SetError(nudPositionUpdate, Translation.GetString("IllegalValue", "Illegal value!\n") + CreateToolTipText(_brushEvent.MinLimit, _brushEvent.MaxLimit));
                }
            }
        }

        /// <summary>
        /// Escape drops the edit and restores the event's App text without setting the edit flag.
        /// </summary>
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
                    SetTextBoxApp(_brushEvent.GetAppText());
                    break;
            }
        }

        private void tbApp_Leave(object sender, EventArgs e)
        {
            if (_appEdited)
            {
                UpdateApp();
            }
        }

        /// <summary>
        /// An integer or empty text is committed, and empty text is sent as-is. Any other text is
        /// ignored without an error and stays in the box.
        /// </summary>
        private void UpdateApp()
        {
            _appEdited = false;
            if (_brushEvent != null && tbApp.Text != _brushEvent.GetAppText())
            {
                int number;
                if (int.TryParse(tbApp.Text, out number) || tbApp.Text.Equals(string.Empty))
                {
                    _controller.Execute(new SetBrushAppCommand(_brushEvent, _rapidProgram, tbApp.Text));
                }
            }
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
        /// Only digits and control keys can be typed, matching the integer-or-empty rule in
        /// UpdateApp.
        /// </summary>
        private void tbApp_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Escape also clears any parse error left from an earlier commit.
        /// </summary>
        private void tbCond_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                    UpdateCond();
                    e.SuppressKeyPress = true;
                    break;
                case Keys.Escape:
                    _condEdited = false;
                    errorProvider1.Clear();
                    SetTextBoxCond(_brushEvent.GetCondText());
                    break;
            }
        }

        private void tbCond_Leave(object sender, EventArgs e)
        {
            if (_condEdited)
            {
                UpdateCond();
            }
        }

        /// <summary>
        /// Leading and trailing blanks are trimmed before validation. Empty text passes
        /// IsValidExpression, so a blank Cond is sent as an empty condition when it differs from
        /// the current one.
        /// </summary>
        private void UpdateCond()
        {
            _condEdited = false;
            if (_brushEvent != null)
            {
                tbCond.Text = tbCond.Text.Trim();
                if (IsValidExpression(tbCond))
                {
                    errorProvider1.Clear();
                    if (tbCond.Text != _brushEvent.GetCondText())
                    {
                        _controller.Execute(new SetBrushCondCommand(_brushEvent, _rapidProgram, tbCond.Text));
                    }
                }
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

        /// <summary>
        /// Rejects any non-control character that is not in ExpressionCharacters.
        /// </summary>
        private void tbCond_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (ExpressionCharacters.IndexOf(e.KeyChar) == -1 && !Char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Parses the text with the RAPID expression parser, passing "N/a" as the second argument.
        /// Any returned message makes the text invalid, and only the first one is shown on the box.
        /// Empty text is valid.
        /// </summary>
        private bool IsValidExpression(TextBox textBox)
        {
            if (!String.IsNullOrEmpty(textBox.Text))
            {
                IEnumerable<Dravevio.Robotics.Parsers.ErrorMessage> messages = null;
                messages = Dravevio.Robotics.Parsers.Rapid.AntlrRapidParser.ParseExpression(textBox.Text, "N/a");
                if (messages.Any())
                {
                    errorProvider1.SetError(textBox, messages.FirstOrDefault().Message);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Moves the two device subscriptions from the old device to the new one, reloading the
        /// table list in between. A cleared selection leaves no subscriptions and hides the details
        /// box.
        /// </summary>
        private void cbBrushDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_brushDevice != null)
            {
                _brushDevice.OnBrushFilesLoaded -= OnBrushFilesLoaded;
                _brushDevice.OnBrushTableChanged -= IPS_OnBrushTableChanged;
            }
            _brushDevice = cbBrushDevice.SelectedItem as IBrushDevice;
            LoadBrushTables();
            if (_brushDevice != null)
            {
                _brushDevice.OnBrushFilesLoaded += OnBrushFilesLoaded;
                _brushDevice.OnBrushTableChanged += IPS_OnBrushTableChanged;
            }
        }

        private void cbBrushTable_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem is null when the selection is cleared, and loading a null table empties
            // the graph.
            IBrushTable brushTable = cbBrushTable.SelectedItem as IBrushTable;
            LoadBrushTable(brushTable);
        }

        private void tbBrushTable_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only letters, digits and control keys get through, so "table12" can be typed but a
            // space cannot.
            if (!Char.IsLetterOrDigit(e.KeyChar) && !Char.IsControl(e.KeyChar))
            {
                e.Handled = true;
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
        /// Accepts a bare number or one prefixed by "table", in any case. For example, "Table12"
        /// becomes "table12", then "12", which is looked up as table 12. Replace removes every
        /// "table" in the text. Text that does not parse gives a null table, which empties the
        /// graph and leaves the text as typed; a found table's name replaces the text.
        /// </summary>
        private void GoToBrushTableNumber()
        {
            if (!tbBrushTable.Text.Equals(String.Empty) && _brushDevice != null)
            {
                string text = tbBrushTable.Text.ToLower();
                if (text.StartsWith("table"))
                {
                    text = text.Replace("table", "");
                }
                int number = 0;
                IBrushTable brushTable = null;
                if (Int32.TryParse(text, out number))
                {
                    brushTable = _brushDevice.GetBrushTable(number);
                }
                LoadBrushTable(brushTable);
                if (brushTable != null)
                {
                    tbBrushTable.Text = brushTable.Name;
                }
            }
        }

        /// <summary>
        /// The controller is told about the table before the field is set. Load runs on a
        /// thread-pool thread, and the graph update it triggers reads _brushTable when it runs, so
        /// a table chosen meanwhile is the one drawn.
        /// </summary>
        private void LoadBrushTable(IBrushTable brushTable)
        {
            _controller.SetCurrentBrushTable(brushTable);
            _brushTable = brushTable;
            if (brushTable != null)
            {
                ThreadPool.QueueUserWorkItem((object state) =>
                {
                    brushTable.Load();
                    UpdateBrushGraph();
                }
                );
            }
            else
            {
                UpdateBrushGraph();
            }
        }

        /// <summary>
        /// Needs both a table and an event. The Brush Editor plugin receives the device, the table
        /// and the brush number, in that order, as a three-element UserData array. The designer
        /// wires this handler to DoubleClick.
        /// </summary>
        private void ctlGraph_Click(object sender, EventArgs e)
        {
            if (_brushTable == null || _brushEvent == null)
            {
                return;
            }
            var args = new ActivationData();
            var userData = new object[3];
            userData[0] = _brushDevice;
            userData[1] = _brushTable;
            userData[2] = _brushEvent.Number;
            args.UserData = userData;
            API.Plugins.ActivatePlugin("Brush Editor", args);
        }

        /// <summary>
        /// The device reported new brush files, so its table list is rebuilt.
        /// </summary>
        private void OnBrushFilesLoaded(object sender, EventArgs e)
        {
            LoadBrushTables();
        }

        /// <summary>
        /// Notices from devices other than the bound one are ignored, and change types other than
        /// the three handled here do nothing.
        /// </summary>
        private void IPS_OnBrushTableChanged(IBrushDevice sender, IBrushTable brushTable, FileChangedType changeType)
        {
            if (sender == _brushDevice)
            {
                if (changeType == FileChangedType.Changed)
                {
                    ReloadBrushTable(brushTable);
                }
                else if (changeType == FileChangedType.Deleted)
                {
                    DeleteBrushTable(brushTable);
                }
                else if (changeType == FileChangedType.Added)
                {
                    AddBrushTable(brushTable);
                }
            }
        }

        private void ReloadBrushTable(IBrushTable brushTable)
        {
            // Reloads only when the changed table is the one shown, compared by reference.
            if (brushTable != null && brushTable == _brushTable)
            {
                LoadBrushTable(brushTable);
            }
        }

        /// <summary>
        /// An entry with the same name, ignoring case, is removed first, and the new table is
        /// appended. For example, an existing "TABLE1" is replaced by an added "Table1", which
        /// moves to the end of the list.
        /// </summary>
        private void AddBrushTable(IBrushTable brushTable)
        {
            if (brushTable == null)
            {
                return;
            }
            Extensions.BeginInvokeCheckDisposed(this, () =>
            {
                for (int i = 0; i < cbBrushTable.Items.Count; i++)
                {
                    IBrushTable bt = (cbBrushTable.Items[i] as IBrushTable);
                    if (bt != null && bt.Name.ToLower() == brushTable.Name.ToLower())
                    {
                        cbBrushTable.Items.RemoveAt(i);
                        break;
                    }
                }
                cbBrushTable.Items.Add(brushTable);
            });
        }

        private void DeleteBrushTable(IBrushTable brushTable)
        {
            if (brushTable == null)
            {
                return;
            }
            Extensions.BeginInvokeCheckDisposed(this, () =>
            {
                // The table is removed by reference. When it was the displayed one, the selection
                // is cleared; if that changes the index, cbBrushTable_SelectedIndexChanged loads a
                // null table and empties the graph.
                cbBrushTable.Items.Remove(brushTable);
                if(brushTable == _brushTable) {
                    cbBrushTable.SelectedIndex = -1;
                }
            });
        }
    }
}
