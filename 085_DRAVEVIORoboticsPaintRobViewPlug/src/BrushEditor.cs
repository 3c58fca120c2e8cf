/*
 * Edits the brush tables of a machine's brush devices in a grid of per-channel values beside a
 * graph, inside a host plugin panel. Choosing a machine loads its devices, materials, programs and
 * option codes. Choosing a material, program or option computes a table number, passes it through
 * the paint process's index mapping and selects the matching table. Choosing a table directly
 * splits its number back into those selections. Activating a table checks temporary storage and
 * unsaved memory edits, builds columns from the device channels and rows from the brushes, and
 * writes grid edits straight into the brush objects. Saves are recorded so the change
 * notifications they cause are not mistaken for outside edits, and UAS access flags gate saving,
 * creating and deleting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS.Attributes;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor.Properties;
using Localization = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor
{
    /// <summary>
    /// The three UASFunction names declared here are the same strings UpdateUASAccess passes to
    /// GetAccessLevel, so the two places have to use identical names.
    /// </summary>
    [PluginInfo("Brush Editor", "IPS", "resources.brushEditor24.png", null, Vendors.DRAVEVIO)]
    [PluginIcon("Brush Editor", "Brush Editor", "resources.brushEditor32.png")]
    [UASFunction("DeleteBrushFile", "Allow user to delete brush file")]
    [UASFunction("SaveBrushFile", "Allow user to save a brush file")]
    [UASFunction("NewBrushFile", "Allow user to create a new brush file")]
    public class BrushEditor : PluginBase
    {
        #region variables
        /// <summary>
        /// Machine whose IPS and paint process feed all combos; it is replaced only in the
        /// machine-selector handler, which first removes the event subscriptions of the previous
        /// machine.
        /// </summary>
        IMachine                        m_ActiveMachine;
        /// <summary>
        /// Created in Init, which runs deferred after OnPluginInit; while it is still null,
        /// OnPluginActivate stores activation data instead of applying it.
        /// </summary>
        IMachineSelector                m_MachineSelector;

        /// <summary>
        /// Graph colours are picked by channel number modulo (Length - 1): with six entries the
        /// divisor is 5, so channels 0 to 4 get entries 0 to 4 and channel 5 wraps back to entry 0.
        /// </summary>
        Color[] m_ChannelColors =
            {
                Color.FromArgb(0,128,0),  Color.FromArgb(0,0,128), Color.FromArgb(128,0,0),
                Color.FromArgb(0,128,128),Color.FromArgb(128,128,0),Color.FromArgb(128,128,128)
            };

        /// <summary>
        /// Table currently shown in the grid. It is either a device table or a file-backed
        /// BrushTable opened locally or from the robot, and the type test against BrushTable is
        /// what separates the two cases in the button and save logic.
        /// </summary>
        IBrushTable                     m_ActiveBrushTable;
        /// <summary>
        /// Offline copy found in the replica's temporary storage for the active table; it stays set
        /// only when the user chose that copy, so that the next successful Save deletes it.
        /// </summary>
        ITempStorageFile                _temporaryStorageFile;

        /// <summary>
        /// Device whose channels define the grid columns and the graph ranges; set from the device
        /// combo and reset to null on machine change.
        /// </summary>
        IBrushDevice                    m_ActiveBrushDevice;

        /// <summary>
        /// Table named by the last external Changed notification; ReloadChangedBrushTable clears it
        /// only once it has handled it while visible, otherwise it waits for the next
        /// VisibleChanged.
        /// </summary>
        IBrushTable                     m_LastChangedBrushTable;
        /// <summary>
        /// Tables this plugin has saved itself; each entry absorbs one later change notification
        /// for that table, so an own save does not prompt a reload question.
        /// </summary>
        List<IBrushTable>               m_FilesChangedByMe = new List<IBrushTable>();
        /// <summary>
        /// Paint process of the active machine, source of the map type, the material, program and
        /// option lists and the table index mapping.
        /// </summary>
        IPaint                          _paint;
        /// <summary>
        /// These two points equal the designer positions of the program combo (left) and the
        /// material combo (right); AdaptToBrushMapType moves the option combo to whichever slot is
        /// free for the current map type.
        /// </summary>
        Point                           _cmbBoxLeftLocation = new Point(291, 129);
        Point                           _cmbBoxRightLocation = new Point(692, 133);

        /// <summary>
        /// Label counterparts of the two combo positions, moved together with cbOptions so label
        /// and combo stay aligned.
        /// </summary>
        Point                           _labelLeftLocation = new Point(163, 132);
        Point                           _labelRightLocation = new Point(592, 136);

        /// <summary>
        /// Similar to _pluginLoading, but not reset on activation.
        /// </summary>
        Tuple<IBrushDevice, IBrushTable, int>   _activationData;
        /// <summary>
        /// Parses grid text with '.' as decimal separator regardless of the current culture; the
        /// edit handler turns ',' into '.' first, so both separators are accepted.
        /// </summary>
        NumberFormatInfo m_FormatProvider = new NumberFormatInfo();
        /// <summary>
        /// Access flags refreshed from UAS at start and on every login change; SetSaveButtonState
        /// does nothing while m_SaveAccess is false.
        /// </summary>
        bool m_SaveAccess;
        bool m_NewAccess;
        bool m_DeleteAccess;
        /// <summary>
        /// Throttle timestamps for the two log warnings; starting at MinValue makes the first
        /// warning of each kind pass immediately.
        /// </summary>
        DateTime _lastMismatchWarning = DateTime.MinValue;
        DateTime _lastValidationWarning = DateTime.MinValue;

        /// <summary>
        /// True until a machine with an IPS has been loaded; while it is set, OnPluginActivate only
        /// stores the activation data for the machine handler to apply later.
        /// </summary>
        bool _pluginLoading = true;
        /// <summary>
        /// Guards ReloadChangedBrushTable against asking again while its reload question is open,
        /// because change notifications can arrive while that modal box is shown.
        /// </summary>
        bool _questionAlreadyAsked = false;

        private System.ComponentModel.IContainer components;

        #endregion

        #region Protected methods
        /// <summary>
        /// This method is used to initializes this plugin, and is only called once
        /// </summary>
        public BrushEditor()
        {
            // Designer generated code
            this.InitializeComponent();
            // Culture-independent parser for cell edits: only '.' counts as decimal point, so
            // '12.5' parses to 12.5 on any system culture.
            m_FormatProvider = new NumberFormatInfo();
            m_FormatProvider.NumberDecimalSeparator = ".";
        }


        protected override void OnPluginInit()
        {
            // Hands the toolbar to the host as the plugin menu, then subscribes to login changes
            // before the first access refresh so that later logins are picked up too.
            Plugin.Menu = m_tsBrushOperations;
            API.UAS.OnUserLoginChanged += UAS_OnUserLoginChanged;
            this.UpdateUASAccess();

            // Selector creation and graph setup are posted instead of run inline; until Init has
            // run, m_MachineSelector is null and no machine is loaded.
            this.BeginInvokeCheckDisposed(Init);
        }

        /// <summary>
        /// This method is called from the RobView framework when a new activation is requested for this plugin.
        /// The default Activate implementation simply brings the plugin to front, if it has UI.
        /// </summary>
        /// <param name="sender">The initiator of the activation.</param>
        /// <param name="activationdata">A data object that is plugin/cell specific and can give the plugin new instructions.</param>
        protected override void OnPluginActivate(object sender, ActivationData activationdata)
        {
            // Base activation runs first; the code below only chooses which device and table to
            // show.
            base.OnPluginActivate(sender, activationdata);

            // A string[] also passes this object[] test through array covariance, so both start
            // paths below get in here; null or any other kind of user data leaves the current view
            // untouched.
            if (activationdata != null && activationdata.UserData is object[])
            {
                IBrushDevice bd = null;
                IBrushTable bt = null;

                // If BrushEditor started from IsPaint Brush path
                if (activationdata.UserData is string[] startPars)
                {
                    // Name path: element 0 is a device name and element 1 a table name, both
                    // matched case-insensitively; arrays shorter than two elements throw an index
                    // error here.
                    string brushDeviceString = startPars[0];
                    string brushTableString = startPars[1];

                    // Falls back to the selector's current machine when no machine has been loaded
                    // into the editor yet.
                    IMachine machine = m_ActiveMachine ?? API.PlantStructure.Selector.GetMachineSelector().Selected;
                    bd = m_ActiveBrushDevice;

                    if (string.IsNullOrWhiteSpace(brushDeviceString))
                    {
                        // A blank device name keeps the device already shown, or takes the
                        // machine's first device when none is active.
                        bd = bd ?? machine.IPS.BrushDevices[0];
                    }
                    else
                    {
                        // An unknown device name also falls back to the first device, and the
                        // table name is then looked up on that device.
                        bd = machine.IPS.BrushDevices.Where(bd2 => bd2.Name.Equals(brushDeviceString, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                        bd = bd ?? machine.IPS.BrushDevices[0];
                    }

                    // No table with that name leaves the table null, which
                    // UpdatePluginWithActivationData handles by clearing the editor.
                    bt = bd.BrushTables.Where(btc => btc.Name.Equals(brushTableString, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                    // The mask flag is stored as 0 for the name path.
                    _activationData = new Tuple<IBrushDevice, IBrushTable, int>(bd, bt, 0);
                }
                // If BrushEditor started from IsPaint Program mapping path
                else if (activationdata.UserData is object[])
                {
                    // Mapping path: element 0 is the device, element 1 the table and element 2 a
                    // boxed int; the unboxing cast throws if element 2 is not an int, and wrong
                    // types in the first two turn into null through 'as'.
                    Object[] mappingStartPars = (object[])activationdata.UserData;

                    bd = mappingStartPars[0] as IBrushDevice;
                    bt = mappingStartPars[1] as IBrushTable;
                    int HasMask = (int)mappingStartPars[2];

                    _activationData = new Tuple<IBrushDevice, IBrushTable, int>(bd, bt, HasMask);
                }

                // Do not change UI from anything but active thread
                if (!_pluginLoading && m_MachineSelector != null)
                    UpdatePluginWithActivationData();
            }
        }

        void UAS_OnUserLoginChanged()
        {
            // Login changes re-read all three access levels and refresh the buttons.
            this.UpdateUASAccess();
        }

        private void UpdateUASAccess()
        {
            // Save right also enables the split container holding grid and graph, so without it
            // the values can be seen but not edited.
            m_SaveAccess = splitContainer1.Enabled = (API.UAS.GetAccessLevel(Plugin, "SaveBrushFile") == AccessLevel.FullAccess);
            m_NewAccess = (API.UAS.GetAccessLevel(Plugin, "NewBrushFile") == AccessLevel.FullAccess);
            m_DeleteAccess = (API.UAS.GetAccessLevel(Plugin, "DeleteBrushFile") == AccessLevel.FullAccess);
            // Button states are recomputed at once, so a login change takes effect without
            // reselecting a table.
            SetButtonsEnable();
        }

        private void Init()
        {
            // The selector's change event drives all loading: machine change, then devices,
            // materials, programs and options, then the table lookup.
            m_MachineSelector = API.PlantStructure.Selector.ShowMachineSelector(this);
            m_MachineSelector.SelectedChangedEvent += new EventHandler<MachineSelectorEventArgs>(m_MachineSelector_SelectedMachineChangedEvent);
            m_graph.Init(this);
        }

        protected override void OnTranslationCompleted()
        {
            base.OnTranslationCompleted();
            // Replays the selector's current machine through the change handler. Because that
            // handler returns at once for the machine already active, the replay only loads
            // anything while m_ActiveMachine still differs from the selection, such as right after
            // start.
            this.BeginInvokeCheckDisposed(() => m_MachineSelector_SelectedMachineChangedEvent(this, new MachineSelectorEventArgs(m_MachineSelector.Selected)));
        }

        void Localization_LanguageChanged(string strLanguage)
        {
        }

        private object[] ConvertToRowData(IBrush brush, IBrushTable table)
        {
            // Builds one grid row: channel values as strings followed by the description in the
            // last slot, matching the column layout SetUpGraphics creates (channels first,
            // Description last).
            int offset = brush.Values.Length;
            int brushdevice_numberofchannels = m_ActiveBrushDevice != null ? m_ActiveBrushDevice.Channels.Count : 0;

            // A count mismatch is logged at most every ten seconds through DisplayMismatchLog,
            // since this runs once per row while a table is loading.
            if (m_ActiveMachine != null && offset != brushdevice_numberofchannels)
            {
                if (DisplayMismatchLog())
                    Logger.Operator.LogWarningMessage(m_ActiveMachine.Name, "Number of rows ({0}) in brushfile ({1}) differ from actual brush device channels ({2})",
                        offset, table.Name, brushdevice_numberofchannels);
            }

            // Example: 8 values on a 6-channel device give maximum 6, a 7-slot array with values 0
            // to 5 and the description at index 6, so values 6 and 7 are not displayed.
            int maximum = Math.Min(brushdevice_numberofchannels, offset);
            // With no active device, or a device without channels, the brush's own value count
            // decides how many value slots the row gets.
            if (brushdevice_numberofchannels == 0)
            {
                // If the brush device has no channels, then ignore it and use the rows from the brush file
                maximum = offset;
            }

            object[] rowData = new object[maximum + 1];
            for (int iIndex = 0; iIndex < maximum; iIndex++)
            {
                if (brush.Values.Length > iIndex)
                {
                    rowData[iIndex] = brush.Values[iIndex].ToString();
                }
            }

            // The description is placed at index maximum, which is the Description column whenever
            // maximum equals the number of channel columns.
            rowData[maximum] = brush.Description;

            return rowData;
        }

        private bool DisplayMismatchLog()
        {
            // Returns true and restarts the window when ten or more seconds have passed since the
            // last logged mismatch; calls at 0 s, 4 s and 11 s log at 0 s and 11 s only.
            bool displayLog = DateTime.Now.Subtract(_lastMismatchWarning).TotalSeconds >= 10.0;

            if (displayLog)
                _lastMismatchWarning = DateTime.Now;

            return displayLog;
        }

        private bool DisplayValidationLog()
        {
            // Same throttle with a five-second window, used for exceptions caught in ValidateCell.
            bool displayLog = DateTime.Now.Subtract(_lastValidationWarning).TotalSeconds >= 5.0;

            if (displayLog)
                _lastValidationWarning = DateTime.Now;

            return displayLog;
        }

        private void m_GridView_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
        {
            // The brush object has already been removed in UserDeletingRow; rebuilding columns and
            // rows from the table renumbers the row headers, and the save button is enabled
            // because the table changed.
            SetUpGraphics();
            LoadBrushTable(m_ActiveBrushTable, false);
            SetSaveButtonState(true);
        }

        private void m_GridView_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            // Rows at or past the brush count have no brush behind them, so their deletion is
            // cancelled instead of touching the table.
            if (e.Row.Index < m_ActiveBrushTable.Brushes.Count
                && e.Row.Index >= 0)
            {
                // The brush is found through the row Tag set when rows are loaded, not through the
                // row index, so removal stays tied to the object the row displays.
                IBrush brush = m_GridView.Rows[e.Row.Index].Tag as IBrush;
                m_ActiveBrushTable.Remove(brush);
            }
            else
            {
                e.Cancel = true;
            }
        }

        private void DataGridViewModified_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Header cells, header rows and edits made with no table loaded are ignored.
            if (e.ColumnIndex < 0 || e.RowIndex < 0 || m_ActiveBrushTable == null)
            {
                return;
            }
            try
            {
                IBrush brush = null;
                // A row index equal to or past the brush count means the user typed into the
                // new-row line: a brush is created in the table, and the row is filled, numbered
                // and tagged with it before the edited value is read.
                if (e.RowIndex >= m_ActiveBrushTable.Brushes.Count)
                {
                    // We are changing values for a not yet added brush row
                    brush = m_ActiveBrushTable.AddBrush();
                    m_GridView.Rows[e.RowIndex].SetValues(ConvertToRowData(brush, m_ActiveBrushTable));
                    m_GridView.Rows[e.RowIndex].HeaderCell.Value = (e.RowIndex + 1).ToString();
                    m_GridView.Rows[e.RowIndex].Tag = brush;
                }
                else
                {
                    // Existing rows carry their brush in Tag.
                    brush = m_GridView.Rows[e.RowIndex].Tag as IBrush;
                }

                DataGridViewCell cell = m_GridView.Cell(e.ColumnIndex, e.RowIndex);

                //try to get column value
                double value = 0.0;
                string valueString;
                // The Description column feeds brush.Description; any other column index is used
                // directly as the index into brush.Values, which relies on channel columns
                // preceding Description in the same order as the values.
                if (e.ColumnIndex == m_GridView.Columns["Description"].Index)
                {
                    brush.Description = cell.Value.ToString();
                }
                else
                {
                    // Commas become dots before parsing with m_FormatProvider, so '0,75' and
                    // '0.75' both give 0.75; text that still fails is only logged, and the brush
                    // keeps its previous value.
                    valueString = cell.Value.ToString().Replace(",", ".");
                    if (!Double.TryParse(valueString, System.Globalization.NumberStyles.Float, m_FormatProvider,
                        out value))
                    {
                        Logger.Internal.LogWarningMessage("BrushEditor", "{0}: Failed to parse changed cell value (row = {1}, column = {2}, value = {3})",
                            m_ActiveBrushTable.Name, e.RowIndex + 1, e.ColumnIndex, valueString);
                    }
                    else
                    {
                        brush.Values[e.ColumnIndex] = value;
                        brush.Values = brush.Values; // This ensures update of header.
                    }
                }

                // The cell is marked modified and the graph redrawn from the whole row, whether or
                // not the parse succeeded.
                m_GridView.MarkModified(cell, true);
                m_graph.SetBrushValues(GetBrushValuesFromRow(e));

                // Save is enabled only for users with save access; delete is offered only for
                // tables that are not file-backed BrushTable objects, and new only when a device
                // is active.
                SetSaveButtonState(m_SaveAccess);
                tsbDelete.Enabled = m_DeleteAccess && !(m_ActiveBrushTable is BrushTable);
                m_tsbtnNew.Enabled = m_NewAccess && (m_ActiveBrushDevice != null);
            }
            catch (Exception ex)
            {
                // Any failure in this handler is logged instead of escaping into the grid's event
                // processing.
                Logger.Internal.LogException(ex);
            }
        }

        private void GridViewModified_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Entering a row shows that row's values in the graph; a hidden grid and header rows
            // are skipped.
            if (m_GridView.Visible && e.RowIndex >= 0)
            {
                object[] channelValues = GetBrushValuesFromRow(e);
                m_graph.SetBrushValues(channelValues);
            }
        }



        private object[] GetBrushValuesFromRow(DataGridViewCellEventArgs e)
        {
            // All cells but the last are channel values, the last being Description. Example: a
            // 6-channel grid has 7 cells per row and yields a 6-element array of the raw cell
            // values.
            int colCount = m_GridView.Rows[e.RowIndex].Cells.Count - 1;
            object[] channelValues = new object[colCount];

            for (int c = 0; c < colCount; c++)
                channelValues[c] = m_GridView.Rows[e.RowIndex].Cells[c].Value;

            return channelValues;
        }

        private void m_GridViewModified_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Skips header rows and the Description column, whose free text needs no numeric
            // check.
            if (e.RowIndex < 0 || m_GridView.Rows.Count < e.RowIndex ||
                ((GridView)sender).Columns["Description"].Index == e.ColumnIndex)
            {
                // If no rows or last column that is headerColumn
                return;
            }

            //get the value the user typed in
            var newValue = Convert.ToString(e.FormattedValue);

            //get the cell containing the error (we don't want to just set the current cell, because
            //the user may have changed selection)
            DataGridViewCell errorCell = ((GridView)sender).Cell(e.ColumnIndex, e.RowIndex);

            //means there is no error
            errorCell.ErrorText = "";

            double value;
            // This parse uses the current culture, unlike the edit handler's fixed '.' separator;
            // a parsed number is then range-checked against the column's channel by ValidateCell.
            if (double.TryParse(newValue, out value))
            {
                ValidateCell(value, errorCell);
            }
            else 
            if (newValue.Length > 0 && !Regex.IsMatch(newValue, @"^[0-9.-]+$"))
            {
                // Non-empty text containing characters other than digits, '.' and '-' gets this
                // message; the error text was cleared above, so empty input ends without an error.
                errorCell.ErrorText = "Only numeric values are allowed. Use '.' as decimal separator";
            }

            //error text is set on current cell, and I want to display it
            ((GridView)sender).UpdateCellErrorText(e.ColumnIndex, e.RowIndex);
        }

        private void m_GridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            try
            {
                // A negative index means there is no real row to check.
                if (e.RowIndex < 0)
                {
                    return;
                }

                DataGridViewRow row = null;
                row = m_GridView.Rows[e.RowIndex];
                if (row != null && row.Cells != null)
                {
                    // Only the row at e.RowIndex, the first of the rows added by this event, is
                    // checked; its cells are validated so out-of-range values from a loaded table
                    // are marked at once.
                    for (int i = 0; i < row.Cells.Count; i++)
                    {
                        DataGridViewCell cell = row.Cells[i];
                        ValidateCell(cell.Value, cell);
                    }
                }
            }
            catch (Exception err)
            {
                Logger.Internal.LogException(err);
            }
        }

        private void ValidateCell(object validateValue, DataGridViewCell cell)
        {
            try
            {
                // Serves both typed input and stored cell values; null, empty and Description
                // cells are left alone.
                if (cell != null && validateValue != null && cell.ColumnIndex != m_GridView.Columns["Description"].Index)
                {
                    string value = validateValue.ToString();
                    if (string.IsNullOrEmpty(value))
                    {
                        return;
                    }

                    double v = Convert.ToDouble(validateValue);
                    if (v == -999)    // Indicating NA
                    {
                        cell.ErrorText = "";
                        return;
                    }

                    // The column Tag holds a brush channel only for device-channel columns; the
                    // 'Channel n' fallback columns carry no Tag, so no range check runs for them.
                    IBrushChannel channel = m_GridView.Columns[cell.ColumnIndex].Tag as IBrushChannel;
                    if (channel != null)
                    {
                        // Example: for a channel range of 0 to 500, the value 620 sets 'Maximum
                        // value allowed is 500' and the value 250 clears the error text.
                        if (v < channel.Min)
                        {
                            cell.ErrorText = "Minimum value allowed is " + channel.Min.ToString();
                        }
                        else if (v > channel.Max)
                        {
                            cell.ErrorText = "Maximum value allowed is " + channel.Max.ToString();
                        }
                        else
                        {
                            cell.ErrorText = "";
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (DisplayValidationLog())
                    Logger.Internal.LogException(e);
            }
        }


        /// <summary>
        /// Loads brushdevice, materials, programs/options codes and adapts to mapping type
        /// </summary>
        private void LoadBrushData()
        {
            // Device combo first, because selecting a device loads its tables; the map type
            // adaptation comes last and decides which of the material, program and option combos
            // stay visible.
            LoadBrushDevices();
            LoadMaterials();
            LoadPrograms();
            LoadOptionCodes();
            AdaptToBrushMapType();
        }

        /// <summary>
        /// Adapts to chosen Brushmap type, switching Controls around
        /// </summary>
        private void AdaptToBrushMapType()
        {
            try
            {
                this.BeginInvokeCheckDisposed(() =>
                    {
                        if (m_ActiveMachine != null && m_ActiveMachine.Controller != null && _paint != null)
                        {
                            // Shows the map type name and switches the visible combos; the visible
                            // set is what SelectCombos later checks when it flags missing
                            // mappings.
                            lbBrushMapType.Text = _paint.BrushMapType.ToString();

                            switch (_paint.BrushMapType)
                            {
                                // Material mapping: the material combo alone determines the table
                                // number.
                                case BrushMapType.Material:
                                    lbMaterial.Visible = cbMaterials.Visible = true;
                                    lbProgram.Visible = cbPrograms.Visible = false; lbOption.Visible = cbOptions.Visible = false;
                                    break;
                                // Program mapping: the program combo alone determines the table
                                // number.
                                case BrushMapType.Program:
                                    lbMaterial.Visible = cbMaterials.Visible = false;
                                    lbProgram.Visible = cbPrograms.Visible = true; lbOption.Visible = cbOptions.Visible = false;
                                    break;
                                case BrushMapType.Option:
                                    // No masks available (ByOption), then we move up
                                    lbMaterial.Visible = cbMaterials.Visible = false;
                                    lbProgram.Visible = cbPrograms.Visible = false;
                                    // With material and program hidden, the option controls take
                                    // the right-hand slot the material combo normally occupies.
                                    lbOption.Location = _labelRightLocation; cbOptions.Location = _cmbBoxRightLocation;
                                    lbOption.Visible = cbOptions.Visible = true;
                                    break;
                                // Program and material together, option hidden.
                                case BrushMapType.AdvProgMtrl:
                                    lbMaterial.Visible = cbMaterials.Visible = true;
                                    lbProgram.Visible = cbPrograms.Visible = true; lbOption.Visible = cbOptions.Visible = false;
                                    break;
                                case BrushMapType.AdvProgOption:
                                    // No masks available (ByOption), then we move up
                                    lbMaterial.Visible = cbMaterials.Visible = false;
                                    lbProgram.Visible = cbPrograms.Visible = true;
                                    // Program stays in the left slot and the option controls take
                                    // the right-hand slot.
                                    lbOption.Location = _labelRightLocation; cbOptions.Location = _cmbBoxRightLocation;
                                    lbOption.Visible = cbOptions.Visible = true;
                                    break;
                                case BrushMapType.AdvMtrlOption:
                                    lbMaterial.Visible = cbMaterials.Visible = true;
                                    lbProgram.Visible = cbPrograms.Visible = false;
                                    // Material holds the right-hand slot here, so the option
                                    // controls move to the left slot the program combo normally
                                    // uses.
                                    lbOption.Location = _labelLeftLocation; cbOptions.Location = _cmbBoxLeftLocation;
                                    lbOption.Visible = cbOptions.Visible = true;
                                    break;
                            }
                        }
                    }
                    );
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }

        /// <summary>
        /// Loads materials from machine paint process
        /// </summary>
        private void LoadMaterials()
        {
            try
            {
                this.BeginInvokeCheckDisposed(
                    () =>
                    {
                        // The handler is detached while the list is rebuilt, so clearing and
                        // refilling do not trigger a table lookup for each intermediate selection;
                        // it is reattached after the selection is restored.
                        cbMaterials.SelectedIndexChanged -= cbMaterials_SelectedIndexChanged;
                        // The previous choice is remembered by Index, so after a refresh the same
                        // material is reselected if it still exists, otherwise the first entry, or
                        // nothing when the list is empty.
                        var materialPrevSelected = cbMaterials.SelectedItem as IMaterial;
                        // Without a controller or paint process the old items are kept rather than
                        // cleared.
                        if (m_ActiveMachine != null && m_ActiveMachine.Controller != null && _paint != null)
                        {
                            cbMaterials.Items.Clear();
                            foreach (IMaterial material in _paint.Materials)
                            {
                                cbMaterials.Items.Add(material);
                            }
                        }

                        SelectMaterial(materialPrevSelected != null ? materialPrevSelected.Index : -1);
                        cbMaterials.SelectedIndexChanged += cbMaterials_SelectedIndexChanged;
                    });
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }

        /// <summary>
        /// Loads option codes from machine paint process
        /// </summary>
        private void LoadOptionCodes()
        {
            try
            {
                this.BeginInvokeCheckDisposed(
                    () =>
                    {
                        // Same rebuild pattern as LoadMaterials: handler detached, items refilled,
                        // previous option code reselected by Index, handler reattached.
                        cbOptions.SelectedIndexChanged -= cbOptions_SelectedIndexChanged;
                        var optionCodePrevSelected = cbOptions.SelectedItem as IOptionCode;
                        if (m_ActiveMachine != null && m_ActiveMachine.Controller != null && _paint != null)
                        {
                            cbOptions.Items.Clear();
                            foreach (IOptionCode optionCode in _paint.OptionCodes)
                            {
                                cbOptions.Items.Add(optionCode);
                            }
                        }

                        SelectOptionCode(optionCodePrevSelected != null ? optionCodePrevSelected.Index : -1);
                        cbOptions.SelectedIndexChanged += cbOptions_SelectedIndexChanged;
                    });
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }

        /// <summary>
        /// Loads programs from machine paint process
        /// </summary>
        private void LoadPrograms()
        {
            try
            {
                this.BeginInvokeCheckDisposed(
                    () =>
                    {
                        cbPrograms.SelectedIndexChanged -= cbPrograms_SelectedIndexChanged;
                        var programPrevSelected = cbPrograms.SelectedItem as IProgram;
                        if (m_ActiveMachine != null && m_ActiveMachine.Controller != null && _paint != null)
                        {
                            cbPrograms.Items.Clear();
                            // The program list on the paint process may be null, in which case the
                            // combo stays empty after clearing.
                            if (_paint.Programs != null)
                            {
                                foreach (IProgram program in _paint.Programs)
                                {
                                    cbPrograms.Items.Add(program);
                                }
                            }
                        }

                        SelectProgram(programPrevSelected != null ? programPrevSelected.Index : -1);
                        cbPrograms.SelectedIndexChanged += cbPrograms_SelectedIndexChanged;
                    });
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }


        /// <summary>
        /// Loads brushdevices from machine IPS
        /// </summary>
        private void LoadBrushDevices()
        {
            try
            {
                this.BeginInvokeCheckDisposed(
                    () =>
                    {
                        // Refills the device combo and selects index 0; that change fires
                        // cbBrushDevice_SelectedIndexChanged, which loads the tables of the first
                        // device.
                        if (m_ActiveMachine != null && m_ActiveMachine.IPS != null && m_ActiveMachine.IPS.BrushDevices != null)
                        {
                            cbBrushDevice.Items.Clear();
                            foreach (IBrushDevice brushDevice in m_ActiveMachine.IPS.BrushDevices)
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
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }

        /// <summary>
        /// Loads brushtables from machine IPS
        /// </summary>
        /// <param name="brushdevice">Brushdevice to load tables from</param>
        private void LoadBrushTables(IBrushDevice brushdevice)
        {
            try
            {
                // Should always be UI thread, but to be safe, as it was not always invoked by ControlInstance.dispatch , do this anyway
                if (InvokeRequired)
                {
                    // Re-posts itself and returns, so the body below only runs on the control's
                    // own thread.
                    this.BeginInvokeCheckDisposed(() => LoadBrushTables(brushdevice));
                    return;
                }

                // The table combo is refilled from the device passed in, not from
                // m_ActiveBrushDevice; a null device throws in the loop and ends in the catch
                // below.
                if (m_ActiveMachine.IPS != null)
                {
                    cbBrushTable.Items.Clear();

                    foreach (IBrushTable table in brushdevice.BrushTables)
                    {
                        cbBrushTable.Items.Add(table);
                    }

                    // Removing before adding keeps a single subscription per device even when the
                    // same device is loaded several times.
                    brushdevice.OnBrushTableChanged -= IPS_OnBrushTableChanged;
                    brushdevice.OnBrushTableChanged += IPS_OnBrushTableChanged;
                    // A freshly listed device has no edited table yet, so save and delete start
                    // disabled.
                    SetSaveButtonState(false);
                    tsbDelete.Enabled = false;
                    m_tsbtnNew.Enabled = m_NewAccess && (m_ActiveBrushDevice != null);
                }
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }

        /// <summary>
        /// Is true, if the edited brushtable was made by the brusheditor plugin while online
        /// </summary>
        /// <param name="brushTable">Brushtable to check</param>
        /// <returns>True if brushtable was made by brusheditor</returns>
        private bool ChangedByMe(IBrushTable brushTable)
        {
            bool result = false;

            // A table stays in the list until a change notification or ReloadChangedBrushTable
            // removes it.
            if (m_FilesChangedByMe.Contains(brushTable))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// A Brushfile was changed externally (while plugin open)
        /// </summary>
        /// <param name="sender">Brushdevice where the brushable is a part of</param>
        /// <param name="brushTable">Brushable that was changed</param>
        /// <param name="changeType">Indicates if the change is because of an addition, a deletion or was changed</param>
        private void IPS_OnBrushTableChanged(IBrushDevice sender, IBrushTable brushTable, FileChangedType changeType)
        {
            // Own saves produce a change notification too; the first one for a saved table is
            // swallowed here and the table leaves the list, so the next change to it is handled as
            // external.
            if (ChangedByMe(brushTable))
            {
                m_FilesChangedByMe.Remove(brushTable);
                return;
            }

            // Check if the file was changed on the current BrushDevice
            if (sender == m_ActiveBrushDevice)
            {
                // Only changes on the device currently shown matter: Changed may ask to reload,
                // Deleted drops the table from the combo, Added inserts or replaces it.
                if (changeType == FileChangedType.Changed)
                {
                    m_LastChangedBrushTable = brushTable;
                    this.ReloadChangedBrushTable();
                }
                else
                if (changeType == FileChangedType.Deleted)
                {
                    DeleteBrushTable(brushTable);
                }
                else
                if (changeType == FileChangedType.Added)
                {
                    AddBrushTable(brushTable);
                }
            }
        }


        private delegate DialogResult ShowMessageBoxDelegate(string text, string caption);

        private DialogResult ShowMessageBox(string text, string caption)
        {
            // After disposal no box is shown and the answer counts as No, so callers skip their
            // reload or removal.
            if (IsDisposed)
                return DialogResult.No;

            return MessageBox.Show(this, text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }

        private void UpdateBrushEditor()
        {
            // Re-posts itself when called off the control's thread, because the rebuild touches
            // grid, graph and labels.
            if (this.InvokeRequired)
            {
                this.BeginInvokeCheckDisposed(() => UpdateBrushEditor());
                return;
            }

            // Columns first, then rows: LoadBrushTable adds no rows while the grid has no columns.
            SetUpGraphics();
            LoadBrushTable(m_ActiveBrushTable, false);
            // The label is a translated prefix followed by the table name, or the prefix alone
            // when no table is active.
            lblBrushTableName.Text = Localization.Translation.GetString("textId1") + ((m_ActiveBrushTable == null) ? "" : m_ActiveBrushTable.Name);
            SetButtonsEnable();
        }

        private void SetButtonsEnable()
        {
            btnSaveAs.Enabled = ! (m_ActiveBrushTable == null);
            btnOpenRobot.Enabled = ! (m_ActiveMachine == null);
            btnSaveAsRobot.Enabled = ! (m_ActiveMachine == null);

            // The save button follows the table's dirty flag, subject to save access through
            // SetSaveButtonState.
            if (m_ActiveBrushTable != null)
                SetSaveButtonState(m_ActiveBrushTable.IsDirty);

            // Delete needs an active device, delete access and a table that is not a file-backed
            // BrushTable.
            if (m_ActiveBrushDevice != null && m_DeleteAccess)
            {
                tsbDelete.Enabled = !(m_ActiveBrushTable is BrushTable);
            }
            else
            {
                tsbDelete.Enabled = false;
            }

            m_tsbtnNew.Enabled = m_NewAccess && (m_ActiveBrushDevice != null);
        }

        private bool AskToSaveIfContainsErrors()
        {
            try
            {
                // Scans every cell for error text left by validation; the first error found
                // triggers a single question whose answer decides the result, and later errors are
                // not examined.
                foreach (DataGridViewRow row in m_GridView.Rows)
                {
                    foreach (DataGridViewCell cell in row.Cells)
                    {
                        if (!string.IsNullOrEmpty(cell.ErrorText))
                        {
                            // Found a cell with errors
                            string question = Localization.Translation.GetString(
                                "InvalidValues_msg",
                                "Brush {0} contains invalid values.\n\nDo you want to save anyway ?");
                            string caption = Localization.Translation.GetString(
                                "InvalidValues_caption",
                                "Invalid values");
                            // The default button is No, so pressing Enter does not save.
                            DialogResult result = MessageBox.Show(
                                string.Format(question, m_ActiveBrushTable),
                                caption,
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Error, MessageBoxDefaultButton.Button2);
                            if (result != DialogResult.Yes)
                            {
                                // Anything but Yes, including closing the box, aborts the save and
                                // is logged at debug level.
                                Logger.Internal.LogDebugMessage(Name, "Brush {0} contains errors. User skipped saving", m_ActiveBrushTable);
                                return false;
                            }
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure while scanning is logged and the save proceeds, because the method
                // then returns true.
                Logger.Internal.LogException(e);
            }

            // No error text anywhere means the save may go ahead.
            return true;
        }

        private bool Save()
        {
            // A cell still in edit mode has not yet pushed its text through CellValueChanged;
            // assigning the edited value commits it, so the brush holds it before the table is
            // written.
            if (m_GridView.CurrentCell != null && m_GridView.CurrentCell.IsInEditMode)
            {
                m_GridView.CurrentCell.Value = m_GridView.CurrentCell.EditedFormattedValue;
            }

            // Order matters: no table means nothing to do, then the invalid-values question, and
            // only then the actual write; a false from any step skips the rest.
            if (m_ActiveBrushTable != null && AskToSaveIfContainsErrors() && m_ActiveBrushTable.Save())
            {
                // Recording the table makes IPS_OnBrushTableChanged ignore the notification this
                // save triggers.
                if (!m_FilesChangedByMe.Contains(m_ActiveBrushTable))
                {
                    m_FilesChangedByMe.Add(m_ActiveBrushTable);
                }

                m_GridView.MarkAllModified(false);
                SetSaveButtonState(false);

                // When the user chose the offline copy, the write to the machine supersedes it, so
                // the temporary file is deleted and forgotten.
                if (_temporaryStorageFile != null)
                {
                    // Cleanup old offline version 
                    m_ActiveMachine.IPS.Replica.TempStorage.DeleteFile(_temporaryStorageFile.Path);
                    Logger.Internal.LogMessage(Severity.Info, m_ActiveMachine.Name,
                    "BrushTable named: {0} has been saved to the machine and deleted from temporary storage", _temporaryStorageFile.Name);
                    _temporaryStorageFile = null;
                }

                return true;
            }

            // A failed or cancelled save leaves the button enabled for users with save access, so
            // the save can be retried.
            SetSaveButtonState(m_SaveAccess);

            return false;
        }

        private void SetUpGraphics()
        {
            // Starts from an empty grid and graph; columns and graph channels are then added in
            // the same order, so a column index equals its graph channel index.
            ClearBrushEditor();

            // Device channels give named columns with their real ranges; without a device or
            // channels, the table's channel count produces 'Channel 1', 'Channel 2' and so on with
            // a fixed range of 0 to 1000.
            if (m_ActiveBrushDevice != null && m_ActiveBrushDevice.Channels.Count > 0)
            {
                int nChannel = 0;
                foreach (IBrushChannel channel in m_ActiveBrushDevice.Channels)
                {
                    string name = AddDataGridViewColumn(channel);

                    // nChannel is passed as the channel number and then incremented inside the
                    // colour index, so the next loop round sees the next number.
                    m_graph.Channels.Add(new ChannelData(
                        nChannel,
                        name,
                        m_ChannelColors[nChannel++ % (m_ChannelColors.Length - 1)],
                        channel.Min, channel.Max));
                }
            }
            else
            if (m_ActiveBrushTable != null)
            {
                // Example: a table with 3 channels and no device gives columns 'Channel 1' to
                // 'Channel 3' plus Description, each graphed from 0 to 1000.
                for (int nChannel = 0; nChannel < m_ActiveBrushTable.Channels; nChannel++)
                {
                    string name = ("Channel " + (nChannel + 1));
                    AddDataGridViewColumn(name);

                    double minValue = 0.0;
                    double maxValue = 1000.0;

                    m_graph.Channels.Add(new ChannelData(
                        nChannel,
                        name,
                        m_ChannelColors[nChannel % (m_ChannelColors.Length - 1)],
                        minValue, maxValue));
                }
            }
            // Description is added last in both branches; other code finds it by name and treats
            // the last cell of a row as the description.
            AddDataGridViewColumn("Description");
        }

        private void AddDataGridViewColumn(string name)
        {
            var col = new DataGridViewTextBoxColumn();
            col.DataPropertyName = name;
            col.HeaderText = name;
            col.Name = name;
            // Description stretches to fill the remaining width; value columns size to their
            // content.
            col.AutoSizeMode = (name == "Description") ? DataGridViewAutoSizeColumnMode.Fill : DataGridViewAutoSizeColumnMode.AllCells;
            // Programmatic sort mode means clicking a header does not sort the rows.
            col.SortMode = DataGridViewColumnSortMode.Programmatic;

            m_GridView.Columns.Add(col);
        }

        private string AddDataGridViewColumn(IBrushChannel channel)
        {
            var col = new DataGridViewTextBoxColumn();

            string name = channel.Name;
            col.DataPropertyName = name;
            col.HeaderText = name;                      // Header text on each column
            col.Name = name;
            // The Tag carries the channel so ValidateCell can read its Min and Max for the range
            // check.
            col.Tag = channel;
            col.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            // Tooltip text has the form 'Min: 0, Max: 500 - (unit)'.
            col.ToolTipText = "Min: " + channel.Min + ", Max: " + channel.Max + " - (" + channel.Unit + ")";
            col.SortMode = DataGridViewColumnSortMode.Programmatic;
            m_GridView.Columns.Add(col);

            return name;
        }

        private void ClearBrushEditor()
        {
            // Can be reached from code off the control's thread, hence InvokeIfNeeded; besides
            // emptying the view it resets every toolbar button from the current machine, device,
            // table and access flags.
            this.InvokeIfNeeded(() =>
            {
                lblBrushTableName.Text = "";
                m_GridView.Columns.Clear();
                m_GridView.Rows.Clear();
                m_graph.Channels.Clear();
                m_graph.Invalidate();
                btnSaveAs.Enabled = ! (m_ActiveBrushTable == null);
                SetSaveButtonState(m_ActiveBrushTable != null ? m_ActiveBrushTable.IsDirty : false);
                tsbDelete.Enabled = (m_ActiveBrushDevice != null) ? m_DeleteAccess : false;
                m_tsbtnNew.Enabled = m_ActiveBrushDevice != null ? m_NewAccess : false;
                btnOpenRobot.Enabled = !(m_ActiveMachine == null);
                btnSaveAsRobot.Enabled = !(m_ActiveMachine == null);
                // The map type label returns to its designer default until AdaptToBrushMapType
                // runs again.
                lbBrushMapType.Text = "Unknown";
            });
        }

        private void SetSaveButtonState(bool state)
        {
            // Without save access the button is not touched here, so it stays disabled as
            // InitializeComponent set it.
            if (m_SaveAccess)
                m_tsbtnSave.Enabled = state;
        }


        private void AddBrushTable(IBrushTable brushTable)
        {
            // Null tables are ignored.
            if (brushTable == null)
                return;

            this.BeginInvokeCheckDisposed(() =>
            {
                // An entry with the same name, compared case-insensitively, is replaced: 'TABLE5'
                // in the list and an added 'Table5' leave only the new object at the end of the
                // list.
                for (int i = 0; i < cbBrushTable.Items.Count; i++)
                {
                    var table = cbBrushTable.Items[i] as IBrushTable;
                    if (table != null)
                    {
                        if (table.Name.ToLower() == brushTable.Name.ToLower())
                        {
                            cbBrushTable.Items.RemoveAt(i);
                            break;
                        }
                    }
                }

                cbBrushTable.Items.Add(brushTable);
            });
        }

        private void DeleteBrushTable(IBrushTable brushTable)
        {
            this.BeginInvokeCheckDisposed(() =>
                {
                    if (brushTable != null)
                    {
                        // Deleting the table being edited asks first; a No keeps it in the combo
                        // and in the editor.
                        if (m_ActiveBrushTable == brushTable)
                        {
                            string str = string.Format(Localization.Translation.GetString("DeleteBrushTable"), brushTable.Name);
                            if (ShowMessageBox(str, Localization.Translation.GetString("BrushTableDeleted")) == DialogResult.Yes)
                            {
                                RemoveBrushTable(brushTable);
                            }
                        }
                        else
                        {
                            RemoveBrushTable(brushTable);
                        }
                    }
                });
        }

        private void RemoveBrushTable(IBrushTable brushTable)
        {
            cbBrushTable.Items.Remove(brushTable);

            if (m_ActiveBrushTable == brushTable)
            {
                // Setting index -1 fires cbBrushTable_SelectedIndexChanged, which clears the
                // active table; the editor is then cleared explicitly as well.
                cbBrushTable.SelectedIndex = -1;
                ClearBrushEditor();
            }
        }

        private void LoadBrushTable(IBrushTable brushTable, bool reload)
        {
            this.BeginInvokeCheckDisposed(() =>
            {
                if (brushTable != null)
                {
                    // reload reads the table from its source again, discarding in-memory edits;
                    // callers rebuilding after their own edits pass false.
                    if (reload)
                    {
                        brushTable.Load();
                    }

                    // We cannot add Rows to the datagridview without having the columns set.
                    if (m_GridView.Columns.Count > 0)
                    {
                        // Each brush becomes one row tagged with its brush and numbered from 1 in
                        // the row header; null brushes produce no row, so the numbers follow grid
                        // rows rather than brush positions.
                        for (int i = 0; i < brushTable.Brushes.Count; i++)
                        {
                            IBrush brush = brushTable.Brushes[i];
                            if (brush != null)
                            {
                                object[] rowData = ConvertToRowData(brush, brushTable);
                                int rowIndex = m_GridView.Rows.Add(rowData);
                                m_GridView.Rows[rowIndex].Tag = brush;
                                try
                                {
                                    // A failing header assignment is logged without stopping the
                                    // remaining rows.
                                    m_GridView.Rows[rowIndex].HeaderCell.Value = (rowIndex + 1).ToString();
                                }
                                catch (Exception ex)
                                {
                                    Logger.Internal.LogException(ex);
                                }
                            }
                        }
                    }
                }
            });
        }

        // Prompts the user to reload newly added brushtable or reloads it
        private void ReloadChangedBrushTable()
        {
            string question;
            try
            {
                // Nothing pending means nothing to do, which keeps the call from VisibleChanged
                // cheap.
                if (m_LastChangedBrushTable == null)
                    return;

                if (this.InvokeRequired)
                {
                    // IsPaint Brush executable may change (edit) values in running machine
                    this.BeginInvokeCheckDisposed(() => ReloadChangedBrushTable());
                    return;
                }


                    // While hidden, or while its own question is open, the pending table is kept,
                    // so a later call such as the one from VisibleChanged handles it.
                    if (Visible && !_questionAlreadyAsked)
                {
                    // A table saved by this plugin only has its pending entry consumed; nothing is
                    // asked.
                    if (!ChangedByMe(m_LastChangedBrushTable))
                    {
                        // Only the table on screen prompts; a change to another table is dropped
                        // here, and that table is read again by Load when it is next activated.
                        if (m_ActiveBrushTable != null && m_LastChangedBrushTable != null && m_ActiveBrushTable == m_LastChangedBrushTable)
                        {
                            // Set before the modal box so re-entrant calls during it return
                            // without a second question, and reset afterwards.
                            _questionAlreadyAsked = true;

                            question = string.Format(Localization.Translation.GetString("ReloadBrushTable"), m_LastChangedBrushTable.Name);
                            if (ShowMessageBox(question, Localization.Translation.GetString("BrushTableChanged")) == DialogResult.Yes)
                            {
                                // Yes rebuilds the columns and reloads the table from its source,
                                // dropping unsaved edits.
                                SetUpGraphics();
                                LoadBrushTable(m_LastChangedBrushTable, true);
                            }
                            _questionAlreadyAsked = false;
                        }
                    }
                    else
                    {
                        m_FilesChangedByMe.Remove(m_LastChangedBrushTable);
                    }

                    m_LastChangedBrushTable = null;
                }
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }
        #endregion

        #region Event handlers
        private void BtnSave_Click(object sender, EventArgs e)
        {
            // Wait cursor around the synchronous save, which may also show the invalid-values
            // question.
            this.Cursor = Cursors.WaitCursor;
            Save();

            this.Cursor = Cursors.Default;
        }

        private bool ExistsBrushTable(int tableNumber)
        {
            bool result = false;

            if (m_ActiveBrushDevice != null)
            {
                // Name-based check: table number 12 looks for a table named 'table12' in any
                // letter case.
                string nameToLookFor = "table" + tableNumber;
                foreach (IBrushTable table in m_ActiveBrushDevice.BrushTables)
                {
                    if (table.Name.ToLower() == nameToLookFor.ToLower())
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        private void BtnNew_Click(object sender, EventArgs e)
        {
            CreateNewTable();
        }

        private void CreateNewTable()
        {
            try
            {
                // -1 tells the dialog that there is no suggestion.
                int suggestedTableNoForNew = -1;

                // Make suggestion on the next BrushTable number to be added
                if (_paint != null && _paint.BrushTableIndexMapping != null && cbBrushTable.SelectedItem == null)
                {
                    int tableNoFromSelection = GetSelectedTableNumber();
                    // Example: map type Program with program 4 selected gives selection 4; if the
                    // mapping returns 4 and 'table4' does not exist, 4 is suggested.
                    int tableNoFromMapping = _paint.BrushTableIndexMapping[tableNoFromSelection];

                    if (!ExistsBrushTable(tableNoFromMapping) && tableNoFromMapping != 0)
                    {
                        suggestedTableNoForNew = tableNoFromMapping;
                    }
                }

                DlgNewBrushTable dialog = new DlgNewBrushTable(m_ActiveBrushDevice, suggestedTableNoForNew);

                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    bool ok = true;

                    // Check if table number in use and ask for overwrite
                    if (ExistsBrushTable(dialog.InputResult.TableNo))
                    {
                        string msg = string.Format(Localization.Translation.GetString("AlreadyExists"), dialog.InputResult.TableNo.ToString());
                        string caption = Localization.Translation.GetString("Overwrite");

                        if (MessageBox.Show(msg, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                        {
                            ok = false;
                        }
                    }

                    if (ok)
                    {
                        // The new table replaces the active one immediately; a null result is only
                        // logged.
                        m_ActiveBrushTable = m_ActiveBrushDevice.CreateBrushTable(dialog.InputResult.Brushes, dialog.InputResult.TableNo);

                        if (m_ActiveBrushTable != null)
                        {
                            // Recorded in m_FilesChangedByMe so the change notification from this
                            // save does not ask to reload.
                            if (m_ActiveBrushTable.Save())
                            {
                                if (!m_FilesChangedByMe.Contains(m_ActiveBrushTable))
                                {
                                    m_FilesChangedByMe.Add(m_ActiveBrushTable);
                                }

                                // Remove already added tables
                                for (int i = 0; i < cbBrushTable.Items.Count; i++)
                                {
                                    if (((IBrushTable)cbBrushTable.Items[i]).Name == m_ActiveBrushTable.Name)
                                    {
                                        cbBrushTable.Items.RemoveAt(i);
                                    }
                                }

                                int idx = cbBrushTable.Items.Add(m_ActiveBrushTable);
                                cbBrushTable.SelectedIndex = idx;
                                SetSaveButtonState(false);
                                tsbDelete.Enabled = m_DeleteAccess;
                                picNoBrushTableAvailable.Visible = false;
                            }
                        }
                        else
                        {
                            Logger.Internal.LogMessage(Severity.Warning, "BrushEditor", "Failed to create new brushtable");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }

        private void tsbDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty translation falls back to a built-in English question and logs the bad
                // entry.
                string deleteQuestion = Localization.Translation.GetString("DeleteQuestion");
                if (string.IsNullOrEmpty(deleteQuestion))
                {
                    Logger.Internal.LogWarningMessage(Plugin.Name, "Bad translation in xml file. Entry named 'DeleteQuestion'");
                    deleteQuestion = "Are you sure you want to delete BrushTable number {0} ?";
                }

                string question = string.Format(deleteQuestion, m_ActiveBrushTable.Name);
                string caption = Localization.Translation.GetString("Delete.brush.table");

                if (MessageBox.Show(question, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Combo and editor are cleared only when the device reports a successful
                    // delete.
                    if (m_ActiveBrushDevice.DeleteBrushTable(m_ActiveBrushTable))
                    {
                        cbBrushTable.Items.Remove(m_ActiveBrushTable);
                        cbBrushTable.SelectedIndex = -1;
                        ClearBrushEditor();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        private void BrushEditor_VisibleChanged(object sender, EventArgs e)
        {
            // Handles a change notification that arrived while the panel was hidden.
            ReloadChangedBrushTable();
        }

        #endregion

        #region Paint Process related code

        /// <summary>
        /// Looks up brushtable, given the current mapping
        /// </summary>
        /// <param name="tableNumber">Returns the resulting table number of the looked up brushtable (mapped), useful if the brushtable has to be created</param>
        /// <returns>The brushtable, if found</returns>
        private IBrushTable LookupBrushTable(out int tableNumber)
        {
            // -1 comes back when there is no paint process or no mapping.
            tableNumber = -1;

            if (_paint != null && _paint.BrushTableIndexMapping != null)
            {
                int fromSelection = GetSelectedTableNumber();
                // The selection number is passed through the paint process's index mapping; e.g.
                // selection 305 mapped to 12 returns the listed table whose Number is 12 and shows
                // the mapping icon with the tooltip text ending in 'Table12'.
                int fromMapping = _paint.BrushTableIndexMapping[fromSelection];

                tableNumber = fromMapping;

                // The icon is shown only when the mapping changes the number; it is not hidden
                // here, because SelectBrushTable hides it before each lookup.
                if (fromMapping != fromSelection)
                {
                    picMappingUsed.Visible = true;
                    toolTip1.SetToolTip(picMappingUsed, "Using index mapping (A1BTab.ndx): Table" + fromMapping);
                }
                else
                {
                    toolTip1.SetToolTip(picMappingUsed, "");
                }

                fromSelection = fromMapping;

                // The search runs over the combo entries, so only listed tables can be found; null
                // means the table has to be created.
                foreach (IBrushTable bt in cbBrushTable.Items)
                {
                    if (bt.Number == fromSelection)
                    {
                        return bt;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets selected table number based on paint process BrushmapType and Selected material/program/option
        /// </summary>
        /// <returns>Resulting table number</returns>
        private int GetSelectedTableNumber()
        {
            IMaterial material = cbMaterials.SelectedItem as IMaterial;
            IProgram program = cbPrograms.SelectedItem as IProgram;
            IOptionCode option = cbOptions.SelectedItem as IOptionCode;

            // A missing selection counts as -1.
            int material_index = material != null ? material.Index : -1;
            int program_index = program != null ? program.Index : -1;
            int option_index = option != null ? option.Index : -1;

            // Advanced map types pack two indices as first * 100 + second: program 3 and material
            // 5 give 305, and program 3 with no option selected gives 3 * 100 - 1 = 299.
            int lookupNumber = -1;

            if (_paint != null)
            {
                switch (_paint.BrushMapType)
                {
                    case BrushMapType.Material:
                        lookupNumber = material_index;
                        break;

                    case BrushMapType.Program:
                        lookupNumber = program_index;
                        break;

                    case BrushMapType.Option:
                        lookupNumber = option_index; // Default (No masks) option = 2 normal 
                        break;

                    case BrushMapType.AdvProgMtrl:
                        lookupNumber = program_index * 100 + material_index;
                        break;

                    case BrushMapType.AdvProgOption:
                        lookupNumber = program_index * 100 + option_index; // Mask IDX , Mask color
                        break;

                    case BrushMapType.AdvMtrlOption:
                        lookupNumber = material_index * 100 + option_index; // Mask IDX , Mask color
                        break;
                }
            }

            return lookupNumber;
        }

        private void cbBrushDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
                // Switching device reloads the table list; the active table and the grid are not
                // cleared here.
                m_ActiveBrushDevice = cbBrushDevice.SelectedItem as IBrushDevice;
                LoadBrushTables(m_ActiveBrushDevice);
        }

        private void cbMaterials_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectBrushTable();
        }

        private void cbPrograms_SelectedIndexChanged(object sender, EventArgs e)
        {
             SelectBrushTable();
        }

        private void cbOptions_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectBrushTable();
        }
        private void cbBrushTable_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A dirty file-backed table is offered for saving before the new selection replaces
            // it.
            CheckForUnsavedChanges();

            SetActiveBrushTable(cbBrushTable.SelectedItem as IBrushTable);
            // Selecting a table directly derives the material, program and option selections from
            // its number.
            SelectCombos();
        }

        private bool CanDiscardChangesQuestion()
        {
            // Unsaved means the save button is enabled or a cell is in edit mode; answering No
            // makes the caller keep its current state.
            if (HasUnsavedData())
            {
                DialogResult result = MessageBox.Show(Localization.Translation.GetString("NotSavedQuestion"),
                    Localization.Translation.GetString("UnsavedData"),
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning);

                if (result == DialogResult.No)
                {
                    return false;
                }
            }

            return true;
        }

        private void SelectBrushTable()
        {
            // Combo-driven path: offer to save a local edit, reset the indicator icons, then look
            // up the table for the new combination.
            CheckForUnsavedChanges();

            picMappingUsed.Visible = false;
            picNoBrushTableAvailable.Visible = false;
            picMissingProgramMapping.Visible = false;
            picMissingMaterialOrOptionMapping.Visible = false;

            // Detached so that setting SelectedItem below does not run
            // cbBrushTable_SelectedIndexChanged and its reverse mapping, which would reset the
            // combos the user just chose.
            cbBrushTable.SelectedIndexChanged -= cbBrushTable_SelectedIndexChanged;


            int tableNumber;

            // Look up table index
            cbBrushTable.SelectedItem = LookupBrushTable(out tableNumber) as IBrushTable;
            // Feedback the result on the dropdown,
            SetActiveBrushTable(cbBrushTable.SelectedItem as IBrushTable);

            // No matching table shows the 'create' icon, whose tooltip names the mapped number to
            // create.
            picNoBrushTableAvailable.Visible = (cbBrushTable.SelectedItem == null);

            string ToolTip = (picNoBrushTableAvailable.Visible) ? ("Cannot find brushtable " + tableNumber + "\nPlease create this table.") : "";
            toolTip1.SetToolTip(picNoBrushTableAvailable, ToolTip);

            cbBrushTable.SelectedIndexChanged += cbBrushTable_SelectedIndexChanged;
        }

        private void SelectMaterial(int index)
        {
            // Example: index 7 not in the list, or -1, falls back to the first item; an empty list
            // leaves nothing selected.
            if (index >= 0)
            {
                foreach (IMaterial listMaterial in cbMaterials.Items)
                {
                    if (listMaterial.Index == index)
                    {
                        cbMaterials.SelectedItem = listMaterial;
                        return;
                    }
                }
            }

            if (cbMaterials.Items.Count > 0)
                cbMaterials.SelectedIndex = 0;
            else
                cbMaterials.SelectedIndex = -1;
        }

        private void SelectProgram(int index)
        {
            // Same selection rule as SelectMaterial, applied to programs.
            if (index >= 0)
            {
                foreach (IProgram listProgram in cbPrograms.Items)
                {
                    if (listProgram.Index == index)
                    {
                        cbPrograms.SelectedItem = listProgram;
                        return;
                    }
                }
            }
            if (cbPrograms.Items.Count > 0)
                cbPrograms.SelectedIndex = 0;
            else
                cbPrograms.SelectedIndex = -1;
        }

        private void SelectOptionCode(int index)
        {
            // Same selection rule as SelectMaterial, applied to option codes.
            if (index >= 0)
            {
                foreach (IOptionCode listOptionCode in cbOptions.Items)
                {
                    if (listOptionCode.Index == index)
                    {
                        cbOptions.SelectedItem = listOptionCode;
                        return;
                    }
                }
            }
            if (cbOptions.Items.Count > 0)
                cbOptions.SelectedIndex = 0;
            else
                cbOptions.SelectedIndex = -1;
        }


        private ITempStorageFile FindTemporaryStorageFile(IBrushTable table)
        {
            ITempStorageFile storageFile = null;

            if (table != null && m_ActiveBrushDevice != null) 
            {
                // The temporary storage key is the device name, a backslash, the table name and
                // '.bt', e.g. device 'Brush1' and table 'Table12' give 'Brush1\Table12.bt'.
                string tempStorageFilename = m_ActiveBrushDevice.Name + "\\" + table.Name   + ".bt";
                 
                if (m_ActiveMachine.IPS.Replica.TempStorage.FileExists(tempStorageFilename))
                {
                     storageFile = m_ActiveMachine.IPS.Replica.TempStorage.GetFile(tempStorageFilename);
                }
            }

            return storageFile;
        }

        private void SetActiveBrushTable(IBrushTable table)
        {
            // Decides which version of the table to use before it becomes active and the grid is
            // rebuilt from it.
            AskAndLoadFromTemporaryStorage(table);
            m_ActiveBrushTable = table;

            if (m_ActiveBrushTable != null)
            {
                // Update UI, BrushTable loaded
                UpdateBrushEditor();
            }
            else
            {
                // Clear UI, empty BrushTable no more ui involvement needed
                ClearBrushEditor();
            }
        }

        private void AskAndLoadFromTemporaryStorage(IBrushTable table)
        {
            // The found file is remembered so a later successful Save can delete it; it is cleared
            // again if the user declines it.
            _temporaryStorageFile = FindTemporaryStorageFile(table);

            if (_temporaryStorageFile != null)
            {
                string question = Localization.Translation.GetString(
                    "OfflineVersionExists_msg",
                    "Brush {0} has previously been edited locally while being offline (Temporary Storage), but was not saved to the machine.\n\nDescription for local file:\n\n{1}\n\nDo you want to use the local version ?");
                string caption = Localization.Translation.GetString(
                    "OfflineVersionExists_caption",
                    "A local unsaved version exist");

                DialogResult result = MessageBox.Show(
                    string.Format(question, table, _temporaryStorageFile.Description),
                    caption,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button1);

                // Yes loads the offline copy into the table object and keeps _temporaryStorageFile
                // set.
                if (result == DialogResult.Yes)
                {
                    if (table.Load(_temporaryStorageFile.GetReadStream()))
                    {
                        Logger.Internal.LogMessage(Severity.Info, m_ActiveMachine.Name, "Loaded temporary storage file named: {0}", _temporaryStorageFile.Path);
                    }
                    else
                    {
                        Logger.Internal.LogMessage(Severity.Warning, m_ActiveMachine.Name, "Failed to load temporary storage file named: {0}", _temporaryStorageFile.Path);
                    }
                }
                else
                {
                    // No reloads from the replica, so the offline edits are not shown.
                    if (!table.Load())
                    {
                        Logger.Internal.LogMessage(Severity.Warning, m_ActiveMachine.Name, "Failed to load brushtable {0} from replica", table.Name);
                    }

                    _temporaryStorageFile = null;
                }
            }
            else
            {
                if (table != null)
                {
                    // Without an offline copy, a dirty table still holds edits from an earlier
                    // visit in memory; declining them reloads the machine version.
                    if (table.IsDirty)
                    {
                        string question = Localization.Translation.GetString(
                            "MemoryVersionDiffer_msg",
                            "Brush {0} has previously been edited locally, without being saved to the machine. A different version exists in the machine.\n\nDo you still want to use the local version ?");
                        string caption = Localization.Translation.GetString(
                            "MemoryVersionDiffer_caption",
                            "A local unsaved version exist");

                        DialogResult result = MessageBox.Show(
                            string.Format(question, table),
                            caption,
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button1);

                        if (result != DialogResult.Yes)
                        {
                            table.Load();
                        }
                    }
                    else
                    {
                        // Clean tables are reloaded from their source each time they become
                        // active, picking up changes made meanwhile.
                        table.Load();
                    }
                }
            }
        }


        private void Controller_ConnectionChanged(IController controller, bool connected)
        {
            // Reconnecting reloads all lists; a disconnect leaves them as they are.
            if (connected == true)
                LoadBrushData();
        }

        /// <summary>
        /// Machine selection changed
        /// </summary>
        /// <param name="sender">matching sender</param>
        /// <param name="e">machine selection changed values</param>
        private void m_MachineSelector_SelectedMachineChangedEvent(object sender, MachineSelectorEventArgs e)
        {
            // The same machine again causes no reload.
            if (m_ActiveMachine == e.Machine)
                return;

            // Events of the old machine and paint process are removed before m_ActiveMachine and
            // _paint are replaced, since the removal reads those fields.
            RemoveCurrentMachineEvents();

            m_ActiveMachine = e.Machine;
            // Device and table are reset before the clear, so the button states computed in
            // ClearBrushEditor reflect an empty selection.
            m_ActiveBrushDevice = null;
            m_ActiveBrushTable = null;

            ClearBrushEditor();

            this.BeginInvokeCheckDisposed(() =>
                {
                    // All selector combos are emptied so that entries of the previous machine can
                    // no longer be chosen.
                    cbBrushDevice.Items.Clear();
                    cbBrushTable.Items.Clear();

                    cbMaterials.Items.Clear();
                    cbPrograms.Items.Clear();
                    cbOptions.Items.Clear();
                });

            if (m_ActiveMachine != null && m_ActiveMachine.IPS != null)
            {
                this.BeginInvokeCheckDisposed(() =>
                    {
                        lblIPSName.Text = m_ActiveMachine.Name;
                        btnOpenRobot.Enabled = !(m_ActiveMachine == null);
                    });

                // Get the paint process
                _paint = m_ActiveMachine.GetProcess<IPaint>();

                // Collection changes reload only the matching combo; the program collection may be
                // missing.
                if (_paint != null)
                {
                    _paint.Materials.CollectionChangedEvent += new IMaterialsCollectionChangedDelegate(Materials_CollectionChangedEvent);
                    _paint.OptionCodes.CollectionChangedEvent += new IOptionCodesCollectionChangedDelegate(OptionCodes_CollectionChangedEvent);

                    if (_paint.Programs != null)
                    {
                        _paint.Programs.CollectionChangedEvent += new IProgramsCollectionChangedDelegate(Programs_CollectionChangedEvent);
                    }
                }
                else
                {
                    Logger.Internal.LogWarningMessage(m_ActiveMachine.Name, "Paint process was not found");
                }

                // A re-analysed IPS configuration reloads all brush data.
                m_ActiveMachine.IPS.OnConfigAnalysed += new IPSConfigAnalysedDelegate(IPS_OnConfigAnalysed);

                if (m_ActiveMachine.Controller != null)
                {
                    m_ActiveMachine.Controller.ConnectionChanged += new PluginAPI.Controllers.ConnectionChangedEventHandler(Controller_ConnectionChanged);
                }

                LoadBrushData();

                // Activation data that arrived while loading is applied now; _pluginLoading is
                // cleared afterwards, so later activations apply directly.
                if (_activationData != null)
                {
                    UpdatePluginWithActivationData();
                }

                _pluginLoading = false;
            }
            else
            {
                // A null machine shows the translated prompt text, a machine without IPS shows
                // 'N/A'.
                this.BeginInvokeCheckDisposed(() =>
                    {
                        lblIPSName.Text = m_ActiveMachine == null ? Localization.Translation.GetString("BrushEditor.lblIPSName") : "N/A";
                    });
            }
        }

        private void RemoveCurrentMachineEvents()
        {
            if (m_ActiveMachine != null)
            {
                if (m_ActiveMachine.Controller != null)
                {
                    // Removing with a fresh delegate works because delegates compare equal by
                    // target and method.
                    m_ActiveMachine.Controller.ConnectionChanged -= new PluginAPI.Controllers.ConnectionChangedEventHandler(Controller_ConnectionChanged);
                }

                if (m_ActiveMachine.IPS != null)
                {
                    m_ActiveMachine.IPS.OnConfigAnalysed -= new IPSConfigAnalysedDelegate(IPS_OnConfigAnalysed);
                }
            }

            // Uses the paint process stored for the old machine, so this has to run before _paint
            // is reassigned.
            if (_paint != null)
            {
                _paint.Materials.CollectionChangedEvent -= new IMaterialsCollectionChangedDelegate(Materials_CollectionChangedEvent);
                _paint.OptionCodes.CollectionChangedEvent -= new IOptionCodesCollectionChangedDelegate(OptionCodes_CollectionChangedEvent);

                if (_paint.Programs != null)
                {
                    _paint.Programs.CollectionChangedEvent -= new IProgramsCollectionChangedDelegate(Programs_CollectionChangedEvent);
                }
            }
        }

        private void UpdatePluginWithActivationData()
        {
            this.BeginInvokeCheckDisposed(() =>
            {
                // A null table means activation named no existing table: the editor is cleared and
                // the table combo left empty.
                if (_activationData.Item2 == null)
                {
                    // Brush not loaded, graph etc not used
                    ClearBrushEditor();
                    cbBrushTable.SelectedItem = null;
                }
                else
                {
                    // The device is selected before the table.
                    cbBrushDevice.SelectedItem = _activationData.Item1;
                    cbBrushTable.SelectedItem = _activationData.Item2; // SelectionChangedEvent will load BrushTable (if not previously loaded)
                }

                // Activation data is consumed once.
                _activationData = null;
            });
        }

        private void Programs_CollectionChangedEvent(object sender, EventArgs e)
        {
            LoadPrograms();
        }

        private void OptionCodes_CollectionChangedEvent(object sender, EventArgs e)
        {
            LoadOptionCodes();
        }

        private void Materials_CollectionChangedEvent(object sender, EventArgs e)
        {
            LoadMaterials();
        }

        private void IPS_OnConfigAnalysed(IIPS sender)
        {
            // Reloads devices and all selector lists.
            LoadBrushData();
        }

        /// <summary>
        /// Returns if table is dirty or a brushmatrix is in edit mode
        /// </summary>
        /// <returns></returns>
        private bool HasUnsavedData()
        {
            // The save button's enabled state doubles as the dirty flag, so for a user without
            // save access this is true only while a cell is being edited.
            return m_tsbtnSave.Enabled || (m_GridView.CurrentCell != null && m_GridView.CurrentCell.IsInEditMode);
        }

        #endregion

        private void BrushEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is cancelled when the user declines to discard unsaved data.
            if (!CanDiscardChangesQuestion())
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Creates a new brushtable, "No brushtable available" clicked
        /// </summary>
        private void picNoBrushTableAvailable_Click(object sender, EventArgs e)
        {
            CreateNewTable();
        }

        /// <summary>
        /// Opens the aliaseditor, "mapping used" clicked
        /// </summary>
        private void picMissingProgramMapping_Click(object sender, EventArgs e)
        {
            // Activates the plugin named 'Alias Editor' with no activation data; both
            // missing-mapping icons are wired to this handler in InitializeComponent.
            API.Plugins.ActivatePlugin("Alias Editor", null);
        }

        private void SelectCombos()
        {
            // All four combo handlers are detached, so the selections set below neither trigger a
            // table lookup nor re-enter this method.
            cbBrushTable.SelectedIndexChanged -= cbBrushTable_SelectedIndexChanged;
            cbPrograms.SelectedIndexChanged -= cbPrograms_SelectedIndexChanged;
            cbMaterials.SelectedIndexChanged -= cbMaterials_SelectedIndexChanged;
            cbOptions.SelectedIndexChanged -= cbOptions_SelectedIndexChanged;

            // Only existing BrushTables
            IBrushTable bt = cbBrushTable.SelectedItem as IBrushTable;
            int materialIndex = -1, programIndex = -1, optionIndex = -1;
            // Reverse of GetSelectedTableNumber: the table number is split back into its indices.
            if (_paint != null && bt != null)
            {
                // Make reverse look up, to indentify material/program/option
                switch (_paint.BrushMapType)
                {
                    case BrushMapType.Material:
                        materialIndex = bt.Number;
                        break;

                    case BrushMapType.Program:
                        programIndex = bt.Number;
                        break;

                    case BrushMapType.Option:
                        optionIndex = bt.Number; // Default (No masks) option = 2 normal 
                        break;

                    case BrushMapType.AdvProgMtrl:
                        // Example: table 305 gives program 3 and material 305 - 300 = 5; table 7
                        // gives program 0 and material 7.
                        programIndex = bt.Number / 100;
                        materialIndex = bt.Number - (programIndex * 100);
                        break;

                    case BrushMapType.AdvProgOption:
                        programIndex = bt.Number / 100;
                        optionIndex = bt.Number - (programIndex * 100);
                        break;

                    case BrushMapType.AdvMtrlOption:
                        materialIndex = bt.Number / 100;
                        optionIndex = bt.Number - (materialIndex * 100);
                        break;
                }
            }

            // Clear selection
            cbMaterials.SelectedItem = null;
            cbPrograms.SelectedItem = null;
            cbOptions.SelectedItem = null;

            // if Index is actually valid, then select from combo
            if (materialIndex > 0)
                foreach (IMaterial material in cbMaterials.Items)
                    if (material.Index == materialIndex)
                    {
                        // Only indices above 0 are looked up, so an index of 0 or -1 leaves the
                        // combo empty.
                        cbMaterials.SelectedItem = material;
                        break;
                    }

            if (programIndex > 0)
                foreach (IProgram program in cbPrograms.Items)
                    if (program.Index == programIndex)
                    {
                        cbPrograms.SelectedItem = program;
                        break;
                    }

            if (optionIndex > 0)
                foreach (IOptionCode optionCode in cbOptions.Items)
                    if (optionCode.Index == optionIndex)
                    {
                        cbOptions.SelectedItem = optionCode;
                        break;
                    }

            // Visually indicate if actual mapping exist in machine for the selections done

            picMissingProgramMapping.Visible = false;
            picMissingMaterialOrOptionMapping.Visible = false;

            // A visible combo left empty signals that the machine has no entry for that part of
            // the table number; material and option share one icon, and when both apply, the
            // option tooltip set last is the one shown.
            if (cbPrograms.Visible && cbPrograms.SelectedItem == null)
            {
                picMissingProgramMapping.Visible = true;
                toolTip1.SetToolTip(picMissingProgramMapping, "There is no mapping or module for program index " + programIndex);
            }

            if (cbMaterials.Visible && cbMaterials.SelectedItem == null)
            {
                picMissingMaterialOrOptionMapping.Visible = true;
                toolTip1.SetToolTip(picMissingMaterialOrOptionMapping, "There is no mapping for material index " + materialIndex);
            }

            if (cbOptions.Visible && cbOptions.SelectedItem == null)
            {
                picMissingMaterialOrOptionMapping.Visible = true;
                toolTip1.SetToolTip(picMissingMaterialOrOptionMapping, "There is no mapping for option code index " + optionIndex);
            }

            cbBrushTable.SelectedIndexChanged += cbBrushTable_SelectedIndexChanged;
            cbPrograms.SelectedIndexChanged += cbPrograms_SelectedIndexChanged;
            cbMaterials.SelectedIndexChanged += cbMaterials_SelectedIndexChanged;
            cbOptions.SelectedIndexChanged += cbOptions_SelectedIndexChanged;
        }

        private void btnOpenLocal_Click(object sender, EventArgs e)
        {
            // A dirty local table is offered for saving before the opened file replaces it.
            CheckForUnsavedChanges();
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Brush files (*.bt)|*.bt";
            dialog.RestoreDirectory = false;

            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                // Opened files become file-backed BrushTable objects, which disables delete and
                // makes save-as-robot write a stream copy.
                var table = new BrushTable(dialog.FileName);
                if (table != null)
                {
                    SetActiveBrushTable(table);
                    // The table and material combos are cleared without firing events, since the
                    // opened file is not one of the device's listed tables.
                    SetDropdowns();
                }
            }
        }

        private void SetDropdowns()
        {
            this.BeginInvokeCheckDisposed(() =>
            {
                cbBrushTable.SelectedIndexChanged -= cbBrushTable_SelectedIndexChanged;
                cbMaterials.SelectedIndexChanged -= cbMaterials_SelectedIndexChanged;
                // Clearing the selections without their handlers keeps SelectBrushTable and
                // SelectCombos from replacing the opened file.
                cbBrushTable.SelectedIndex = -1;
                cbMaterials.SelectedIndex = -1;
                cbBrushTable.SelectedIndexChanged += cbBrushTable_SelectedIndexChanged;
                cbMaterials.SelectedIndexChanged += cbMaterials_SelectedIndexChanged;
            });
        }

        private void btnSaveAsRobot_Click(object sender, EventArgs e)
        {
            if (m_ActiveMachine != null && m_ActiveMachine.IPS != null && m_ActiveBrushTable != null)
            {
                var saveAsDialog = new SaveAsToRobotDialog();

                // The dialog is preset with the table name plus '.bt'.
                saveAsDialog.Databind(m_ActiveMachine, m_ActiveBrushTable.Name + ".bt");

                if (saveAsDialog.ShowDialog(this) == DialogResult.OK)
                {
                    // File-backed tables and differently named targets are written by streaming a
                    // copy into the replica; a device table saved under its own name falls through
                    // to a plain Save.
                    if (IsLocalBrushTable() ||
                        !m_ActiveBrushTable.Name.Equals(Path.GetFileName(saveAsDialog.FileName), StringComparison.OrdinalIgnoreCase))
                    {
                        // Runs as a background task; any error is logged and reported to the
                        // operator as a warning.
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                            using (var stream = new MemoryStream())
                            {
                                m_ActiveBrushTable.SaveAs(stream);

                                // Rewinds after SaveAs so the replica reads the stream from its
                                // start.
                                stream.Seek(0, SeekOrigin.Begin);
                                m_ActiveMachine.IPS.Replica.Save(saveAsDialog.FilenameFullPath, stream);

                                // The device's table list is refreshed so a newly written file
                                // shows up in the combo.
                                if (m_ActiveBrushDevice != null)
                                {
                                    m_ActiveBrushDevice.RefreshTables();
                                    LoadBrushTables(m_ActiveBrushDevice);
                                }
                            }
                            }
                            catch (Exception ex)
                            {
                                Logger.Internal.LogException(ex);
                                Logger.Operator.LogWarningMessage("Brush Editor", "Could not save file, " + ex.Message);
                            }
                        });
                    }
                    else
                    {
                        // Just save, the data structure will indicate what to do
                        m_ActiveBrushTable.Save();
                    }
                }
            }
        }

        private bool IsLocalBrushTable()
        {
            return (m_ActiveBrushTable is BrushTable);
        }

        private void btnSaveAs_Click(object sender, EventArgs e)
        {
            if (m_ActiveBrushTable == null)
            {
                return;
            }
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "Brush files (*.bt)|*.bt";
            dialog.RestoreDirectory = false;

            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    // File.Create overwrites an existing file; only IO and access errors are
                    // caught and reported, other exceptions leave the handler.
                    using (var fs = File.Create(dialog.FileName))
                    {
                        m_ActiveBrushTable.SaveAs(fs);
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    Logger.Internal.LogException(ex);
                    Logger.Operator.LogWarningMessage("Brush Editor", "Could not save file, " + ex.Message);
                }
            }
        }

        private void btnOpenRobot_Click(object sender, EventArgs e)
        {
            // Offers to save a dirty local table before another file replaces it.
            CheckForUnsavedChanges();

            if (m_ActiveMachine != null && m_ActiveMachine.IPS != null)
            {
                var openDialog = new OpenFromRobotDialog();
                openDialog.Databind(m_ActiveMachine);

                if (openDialog.ShowDialog(this) == DialogResult.OK)
                {
                    // The file-backed table is built and activated in a background task.
                    Task.Factory.StartNew(() =>
                    {
                        var table = new BrushTable(openDialog.SelectedFile);
                        if (table != null)
                        {
                            SetActiveBrushTable(table);
                            SetDropdowns();
                        }
                    });
                }
            }
        }

        private void CheckForUnsavedChanges()
        {
            // Only file-backed tables trigger this offer; dirty device tables are handled by the
            // question in AskAndLoadFromTemporaryStorage when they are activated again.
            if (m_ActiveBrushTable != null && m_ActiveBrushTable is BrushTable && m_ActiveBrushTable.IsDirty)
            {
                // Yes goes through Save, which can still stop at the invalid-values question; No
                // keeps the edits in memory only.
                var answer = MessageBox.Show(this, Localization.Translation.GetString("textId2"), Localization.Translation.GetString("textId3"), MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                if (answer == DialogResult.Yes)
                {
                    Save();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Unsubscribes from the selector, login changes and the current machine and paint
            // events before the base disposal.
            if (m_MachineSelector != null)
            {
                m_MachineSelector.SelectedChangedEvent -= new EventHandler<MachineSelectorEventArgs>(m_MachineSelector_SelectedMachineChangedEvent);
            }

            if (m_graph != null)
            {
                m_graph.Dispose();
            }

            API.UAS.OnUserLoginChanged -= UAS_OnUserLoginChanged;

            RemoveCurrentMachineEvents();

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrushEditor));
            this.m_tsBrushOperations = new System.Windows.Forms.ToolStrip();
            this.btnOpenRobot = new System.Windows.Forms.ToolStripButton();
            this.m_tsbtnSave = new System.Windows.Forms.ToolStripButton();
            this.btnSaveAsRobot = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_tsbtnNew = new System.Windows.Forms.ToolStripButton();
            this.tsbDelete = new System.Windows.Forms.ToolStripButton();
            this.btnSaveAs = new System.Windows.Forms.ToolStripButton();
            this.btnOpenLocal = new System.Windows.Forms.ToolStripButton();
            this.label1 = new System.Windows.Forms.Label();
            this.cbBrushTable = new System.Windows.Forms.ComboBox();
            this.lbMaterial = new System.Windows.Forms.Label();
            this.cbMaterials = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.cbBrushDevice = new System.Windows.Forms.ComboBox();
            this.lblIPSName = new System.Windows.Forms.Label();
            this.m_graph = new DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor.CtlGraph();
            this.m_GridView = new DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor.GridView();
            this.lbProgram = new System.Windows.Forms.Label();
            this.cbPrograms = new System.Windows.Forms.ComboBox();
            this.lbOption = new System.Windows.Forms.Label();
            this.cbOptions = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.lbBrushMapType = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.lblFileName = new System.Windows.Forms.Label();
            this.picMissingMaterialOrOptionMapping = new System.Windows.Forms.PictureBox();
            this.picMissingProgramMapping = new System.Windows.Forms.PictureBox();
            this.picNoBrushTableAvailable = new System.Windows.Forms.PictureBox();
            this.picMappingUsed = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblBrushTableName = new System.Windows.Forms.ToolStripLabel();
            this.m_tsBrushOperations.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_GridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picMissingMaterialOrOptionMapping)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picMissingProgramMapping)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picNoBrushTableAvailable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picMappingUsed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // m_tsBrushOperations
            // 
            this.m_tsBrushOperations.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnOpenRobot,
            this.m_tsbtnSave,
            this.btnSaveAsRobot,
            this.toolStripSeparator1,
            this.m_tsbtnNew,
            this.tsbDelete,
            this.btnSaveAs,
            this.btnOpenLocal,
            this.lblBrushTableName});
            this.m_tsBrushOperations.Location = new System.Drawing.Point(0, 0);
            this.m_tsBrushOperations.Name = "m_tsBrushOperations";
            this.m_tsBrushOperations.Size = new System.Drawing.Size(1068, 25);
            this.m_tsBrushOperations.TabIndex = 2;
            this.m_tsBrushOperations.Text = "toolStrip1";
            // 
            // btnOpenRobot
            // 
            this.btnOpenRobot.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnOpenRobot.Enabled = false;
            this.btnOpenRobot.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor.Properties.Resources.open;
            this.btnOpenRobot.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOpenRobot.Name = "btnOpenRobot";
            this.btnOpenRobot.Size = new System.Drawing.Size(23, 22);
            this.btnOpenRobot.Text = "Open from robot";
            this.btnOpenRobot.Click += new System.EventHandler(this.btnOpenRobot_Click);
            // 
            // m_tsbtnSave
            // 
            this.m_tsbtnSave.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.m_tsbtnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_tsbtnSave.Enabled = false;
            this.m_tsbtnSave.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor.Properties.Resources.floppy_disk32;
            this.m_tsbtnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_tsbtnSave.Name = "m_tsbtnSave";
            this.m_tsbtnSave.Size = new System.Drawing.Size(23, 22);
            this.m_tsbtnSave.Text = "toolStripButton1";
            this.m_tsbtnSave.ToolTipText = "Save BrushTable";
            this.m_tsbtnSave.Click += new System.EventHandler(this.BtnSave_Click);
            // 
            // btnSaveAsRobot
            // 
            this.btnSaveAsRobot.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSaveAsRobot.Enabled = false;
            this.btnSaveAsRobot.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor.Properties.Resources.saveAsRobot;
            this.btnSaveAsRobot.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSaveAsRobot.Name = "btnSaveAsRobot";
            this.btnSaveAsRobot.Size = new System.Drawing.Size(23, 22);
            this.btnSaveAsRobot.Text = "Save as robot";
            this.btnSaveAsRobot.Click += new System.EventHandler(this.btnSaveAsRobot_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // m_tsbtnNew
            // 
            this.m_tsbtnNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_tsbtnNew.Enabled = false;
            this.m_tsbtnNew.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor.Properties.Resources.brushTableNew32;
            this.m_tsbtnNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_tsbtnNew.Name = "m_tsbtnNew";
            this.m_tsbtnNew.Size = new System.Drawing.Size(23, 22);
            this.m_tsbtnNew.Text = "toolStripButton2";
            this.m_tsbtnNew.ToolTipText = "Create a new BrushTable";
            this.m_tsbtnNew.Click += new System.EventHandler(this.BtnNew_Click);
            // 
            // tsbDelete
            // 
            this.tsbDelete.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.tsbDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbDelete.Enabled = false;
            this.tsbDelete.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor.Properties.Resources.brushTableRemove32;
            this.tsbDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbDelete.Name = "tsbDelete";
            this.tsbDelete.Size = new System.Drawing.Size(23, 22);
            this.tsbDelete.Text = "toolStripButton1";
            this.tsbDelete.ToolTipText = "Delete BrushTable";
            this.tsbDelete.Click += new System.EventHandler(this.tsbDelete_Click);
            // 
            // btnSaveAs
            // 
            this.btnSaveAs.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnSaveAs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSaveAs.Enabled = false;
            this.btnSaveAs.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor.Properties.Resources.save_as;
            this.btnSaveAs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSaveAs.Name = "btnSaveAs";
            this.btnSaveAs.Size = new System.Drawing.Size(23, 22);
            this.btnSaveAs.Text = "Save As local";
            this.btnSaveAs.Click += new System.EventHandler(this.btnSaveAs_Click);
            // 
            // btnOpenLocal
            // 
            this.btnOpenLocal.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnOpenLocal.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnOpenLocal.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor.Properties.Resources.open;
            this.btnOpenLocal.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOpenLocal.Name = "btnOpenLocal";
            this.btnOpenLocal.Size = new System.Drawing.Size(23, 22);
            this.btnOpenLocal.Text = "Open local";
            this.btnOpenLocal.Click += new System.EventHandler(this.btnOpenLocal_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(592, 88);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(94, 20);
            this.label1.TabIndex = 18;
            this.label1.Text = "BrushTable:";
            // 
            // cbBrushTable
            // 
            this.cbBrushTable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBrushTable.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbBrushTable.FormattingEnabled = true;
            this.cbBrushTable.Location = new System.Drawing.Point(692, 86);
            this.cbBrushTable.Name = "cbBrushTable";
            this.cbBrushTable.Size = new System.Drawing.Size(214, 28);
            this.cbBrushTable.TabIndex = 17;
            this.cbBrushTable.SelectedIndexChanged += new System.EventHandler(this.cbBrushTable_SelectedIndexChanged);
            // 
            // lbMaterial
            // 
            this.lbMaterial.AutoSize = true;
            this.lbMaterial.BackColor = System.Drawing.Color.Transparent;
            this.lbMaterial.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.lbMaterial.Location = new System.Drawing.Point(592, 136);
            this.lbMaterial.Name = "lbMaterial";
            this.lbMaterial.Size = new System.Drawing.Size(69, 20);
            this.lbMaterial.TabIndex = 22;
            this.lbMaterial.Text = "Material:";
            // 
            // cbMaterials
            // 
            this.cbMaterials.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbMaterials.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbMaterials.FormattingEnabled = true;
            this.cbMaterials.Location = new System.Drawing.Point(692, 133);
            this.cbMaterials.Name = "cbMaterials";
            this.cbMaterials.Size = new System.Drawing.Size(214, 28);
            this.cbMaterials.TabIndex = 21;
            this.cbMaterials.SelectedIndexChanged += new System.EventHandler(this.cbMaterials_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.BackColor = System.Drawing.Color.Transparent;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(163, 89);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(103, 20);
            this.label5.TabIndex = 24;
            this.label5.Text = "BrushDevice:";
            // 
            // cbBrushDevice
            // 
            this.cbBrushDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBrushDevice.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbBrushDevice.FormattingEnabled = true;
            this.cbBrushDevice.Location = new System.Drawing.Point(291, 86);
            this.cbBrushDevice.Name = "cbBrushDevice";
            this.cbBrushDevice.Size = new System.Drawing.Size(214, 28);
            this.cbBrushDevice.TabIndex = 23;
            this.cbBrushDevice.SelectedIndexChanged += new System.EventHandler(this.cbBrushDevice_SelectedIndexChanged);
            // 
            // lblIPSName
            // 
            this.lblIPSName.AutoSize = true;
            this.lblIPSName.BackColor = System.Drawing.Color.Transparent;
            this.lblIPSName.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblIPSName.Location = new System.Drawing.Point(157, 35);
            this.lblIPSName.Name = "lblIPSName";
            this.lblIPSName.Size = new System.Drawing.Size(568, 25);
            this.lblIPSName.TabIndex = 28;
            this.lblIPSName.Text = "<Select current Machine from the PlantStructure Selector>";
            // 
            // m_graph
            // 
            this.m_graph.BackColor = System.Drawing.Color.Transparent;
            this.m_graph.BorderFrame = true;
            this.m_graph.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_graph.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_graph.Location = new System.Drawing.Point(0, 0);
            this.m_graph.Name = "m_graph";
            this.m_graph.ReadOnly = false;
            this.m_graph.ShowValueOfChannel = true;
            this.m_graph.Size = new System.Drawing.Size(344, 311);
            this.m_graph.TabIndex = 8;
            // 
            // m_GridView
            // 
            dataGridViewCellStyle1.NullValue = null;
            this.m_GridView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.m_GridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.m_GridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.m_GridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.m_GridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle3.NullValue = null;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.m_GridView.DefaultCellStyle = dataGridViewCellStyle3;
            this.m_GridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_GridView.Location = new System.Drawing.Point(0, 0);
            this.m_GridView.Name = "m_GridView";
            dataGridViewCellStyle4.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle4.Format = "#####";
            this.m_GridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle4;
            this.m_GridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.m_GridView.ShowEditingIcon = false;
            this.m_GridView.Size = new System.Drawing.Size(700, 311);
            this.m_GridView.TabIndex = 7;
            this.m_GridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.m_GridViewModified_CellValidating);
            this.m_GridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridViewModified_CellValueChanged);
            this.m_GridView.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.GridViewModified_RowEnter);
            this.m_GridView.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.m_GridView_RowsAdded);
            this.m_GridView.UserDeletedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.m_GridView_UserDeletedRow);
            this.m_GridView.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.m_GridView_UserDeletingRow);
            // 
            // lbProgram
            // 
            this.lbProgram.AutoSize = true;
            this.lbProgram.BackColor = System.Drawing.Color.Transparent;
            this.lbProgram.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.lbProgram.Location = new System.Drawing.Point(163, 132);
            this.lbProgram.Name = "lbProgram";
            this.lbProgram.Size = new System.Drawing.Size(73, 20);
            this.lbProgram.TabIndex = 32;
            this.lbProgram.Text = "Program:";
            // 
            // cbPrograms
            // 
            this.cbPrograms.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPrograms.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbPrograms.FormattingEnabled = true;
            this.cbPrograms.Location = new System.Drawing.Point(291, 129);
            this.cbPrograms.Name = "cbPrograms";
            this.cbPrograms.Size = new System.Drawing.Size(214, 28);
            this.cbPrograms.TabIndex = 31;
            this.cbPrograms.SelectedIndexChanged += new System.EventHandler(this.cbPrograms_SelectedIndexChanged);
            // 
            // lbOption
            // 
            this.lbOption.AutoSize = true;
            this.lbOption.BackColor = System.Drawing.Color.Transparent;
            this.lbOption.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.lbOption.Location = new System.Drawing.Point(592, 136);
            this.lbOption.Name = "lbOption";
            this.lbOption.Size = new System.Drawing.Size(60, 20);
            this.lbOption.TabIndex = 34;
            this.lbOption.Text = "Option:";
            // 
            // cbOptions
            // 
            this.cbOptions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbOptions.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbOptions.FormattingEnabled = true;
            this.cbOptions.Location = new System.Drawing.Point(692, 133);
            this.cbOptions.Name = "cbOptions";
            this.cbOptions.Size = new System.Drawing.Size(214, 28);
            this.cbOptions.TabIndex = 33;
            this.cbOptions.SelectedIndexChanged += new System.EventHandler(this.cbOptions_SelectedIndexChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.BackColor = System.Drawing.Color.Transparent;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(21, 200);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(82, 13);
            this.label6.TabIndex = 35;
            this.label6.Text = "BrushMapType:";
            // 
            // lbBrushMapType
            // 
            this.lbBrushMapType.AutoSize = true;
            this.lbBrushMapType.BackColor = System.Drawing.Color.Transparent;
            this.lbBrushMapType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbBrushMapType.ForeColor = System.Drawing.Color.DarkBlue;
            this.lbBrushMapType.Location = new System.Drawing.Point(118, 200);
            this.lbBrushMapType.Name = "lbBrushMapType";
            this.lbBrushMapType.Size = new System.Drawing.Size(53, 13);
            this.lbBrushMapType.TabIndex = 36;
            this.lbBrushMapType.Text = "Unknown";
            // 
            // toolTip1
            // 
            this.toolTip1.UseAnimation = false;
            this.toolTip1.UseFading = false;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(21, 216);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.m_GridView);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.m_graph);
            this.splitContainer1.Size = new System.Drawing.Size(1048, 311);
            this.splitContainer1.SplitterDistance = 700;
            this.splitContainer1.TabIndex = 41;
            // 
            // lblFileName
            // 
            this.lblFileName.AutoSize = true;
            this.lblFileName.BackColor = System.Drawing.Color.Transparent;
            this.lblFileName.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFileName.Location = new System.Drawing.Point(162, 35);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new System.Drawing.Size(568, 25);
            this.lblFileName.TabIndex = 42;
            this.lblFileName.Text = "<Select current Machine from the PlantStructure Selector>";
            this.lblFileName.Visible = false;
            // 
            // picMissingMaterialOrOptionMapping
            // 
            this.picMissingMaterialOrOptionMapping.BackColor = System.Drawing.Color.Transparent;
            this.picMissingMaterialOrOptionMapping.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.picMissingMaterialOrOptionMapping.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picMissingMaterialOrOptionMapping.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor.Properties.Resources.masks24;
            this.picMissingMaterialOrOptionMapping.Location = new System.Drawing.Point(927, 137);
            this.picMissingMaterialOrOptionMapping.Name = "picMissingMaterialOrOptionMapping";
            this.picMissingMaterialOrOptionMapping.Size = new System.Drawing.Size(24, 24);
            this.picMissingMaterialOrOptionMapping.TabIndex = 40;
            this.picMissingMaterialOrOptionMapping.TabStop = false;
            this.picMissingMaterialOrOptionMapping.Visible = false;
            this.picMissingMaterialOrOptionMapping.Click += new System.EventHandler(this.picMissingProgramMapping_Click);
            // 
            // picMissingProgramMapping
            // 
            this.picMissingProgramMapping.BackColor = System.Drawing.Color.Transparent;
            this.picMissingProgramMapping.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.picMissingProgramMapping.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picMissingProgramMapping.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor.Properties.Resources.masks24;
            this.picMissingProgramMapping.Location = new System.Drawing.Point(522, 133);
            this.picMissingProgramMapping.Name = "picMissingProgramMapping";
            this.picMissingProgramMapping.Size = new System.Drawing.Size(24, 24);
            this.picMissingProgramMapping.TabIndex = 39;
            this.picMissingProgramMapping.TabStop = false;
            this.picMissingProgramMapping.Visible = false;
            this.picMissingProgramMapping.Click += new System.EventHandler(this.picMissingProgramMapping_Click);
            // 
            // picNoBrushTableAvailable
            // 
            this.picNoBrushTableAvailable.BackColor = System.Drawing.Color.Transparent;
            this.picNoBrushTableAvailable.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.picNoBrushTableAvailable.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picNoBrushTableAvailable.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor.Properties.Resources.brushTableNew24;
            this.picNoBrushTableAvailable.Location = new System.Drawing.Point(927, 90);
            this.picNoBrushTableAvailable.Name = "picNoBrushTableAvailable";
            this.picNoBrushTableAvailable.Size = new System.Drawing.Size(24, 24);
            this.picNoBrushTableAvailable.TabIndex = 38;
            this.picNoBrushTableAvailable.TabStop = false;
            this.picNoBrushTableAvailable.Visible = false;
            this.picNoBrushTableAvailable.Click += new System.EventHandler(this.picNoBrushTableAvailable_Click);
            // 
            // picMappingUsed
            // 
            this.picMappingUsed.BackColor = System.Drawing.Color.Transparent;
            this.picMappingUsed.Image = ((System.Drawing.Image)(resources.GetObject("picMappingUsed.Image")));
            this.picMappingUsed.Location = new System.Drawing.Point(927, 90);
            this.picMappingUsed.Name = "picMappingUsed";
            this.picMappingUsed.Size = new System.Drawing.Size(24, 24);
            this.picMappingUsed.TabIndex = 37;
            this.picMappingUsed.TabStop = false;
            this.picMappingUsed.Visible = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.BackgroundImage")));
            this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pictureBox1.Location = new System.Drawing.Point(21, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(130, 110);
            this.pictureBox1.TabIndex = 30;
            this.pictureBox1.TabStop = false;
            // 
            // lblBrushTableName
            // 
            this.lblBrushTableName.Name = "lblBrushTableName";
            this.lblBrushTableName.Padding = new System.Windows.Forms.Padding(20, 0, 0, 0);
            this.lblBrushTableName.Size = new System.Drawing.Size(124, 22);
            this.lblBrushTableName.Text = "BrushTable Name:";
            // 
            // BrushEditor
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(1068, 559);
            this.Controls.Add(this.lblFileName);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.picMissingMaterialOrOptionMapping);
            this.Controls.Add(this.picMissingProgramMapping);
            this.Controls.Add(this.m_tsBrushOperations);
            this.Controls.Add(this.picNoBrushTableAvailable);
            this.Controls.Add(this.picMappingUsed);
            this.Controls.Add(this.lbBrushMapType);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.lbProgram);
            this.Controls.Add(this.cbPrograms);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblIPSName);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.cbBrushDevice);
            this.Controls.Add(this.lbMaterial);
            this.Controls.Add(this.cbMaterials);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbBrushTable);
            this.Controls.Add(this.lbOption);
            this.Controls.Add(this.cbOptions);
            this.Name = "BrushEditor";
            this.Text = "Form1";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BrushEditor_FormClosing);
            this.VisibleChanged += new System.EventHandler(this.BrushEditor_VisibleChanged);
            this.m_tsBrushOperations.ResumeLayout(false);
            this.m_tsBrushOperations.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_GridView)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picMissingMaterialOrOptionMapping)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picMissingProgramMapping)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picNoBrushTableAvailable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picMappingUsed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Handed to the host as the plugin menu in OnPluginInit.
        /// </summary>
        private ToolStrip m_tsBrushOperations;
        /// <summary>
        /// Its Enabled state is read by HasUnsavedData as the unsaved-changes flag.
        /// </summary>
        private ToolStripButton m_tsbtnSave;
        private ToolStripButton m_tsbtnNew;
        private Label label1;
        private ComboBox cbBrushTable;
        private Label label5;
        private ComboBox cbBrushDevice;
        private Label lbMaterial;
        private ComboBox cbMaterials;
        private Label lblIPSName;
        /// <summary>
        /// Graph channels are rebuilt by SetUpGraphics in the same order as the grid columns.
        /// </summary>
        private CtlGraph m_graph;
        /// <summary>
        /// Declared internal rather than private, so other types in the assembly can reach the
        /// grid.
        /// </summary>
        internal GridView m_GridView;
        private ToolStripButton tsbDelete;
        private ToolStripSeparator toolStripSeparator1;
        private PictureBox pictureBox1;
        private Label lbProgram;
        private ComboBox cbPrograms;
        private Label lbOption;
        private ComboBox cbOptions;
        private Label label6;
        private Label lbBrushMapType;
        /// <summary>
        /// Shown when the index mapping changes the table number.
        /// </summary>
        private PictureBox picMappingUsed;
        private ToolTip toolTip1;
        /// <summary>
        /// Shown when no table exists for the chosen combination; clicking it opens the new-table
        /// dialog.
        /// </summary>
        private PictureBox picNoBrushTableAvailable;
        private PictureBox picMissingProgramMapping;
        /// <summary>
        /// Shared indicator for a missing material or option mapping.
        /// </summary>
        private PictureBox picMissingMaterialOrOptionMapping;
        private SplitContainer splitContainer1;
        private ToolStripButton btnOpenLocal;
        private Label lblFileName;
        private ToolStripButton btnSaveAsRobot;
        private ToolStripButton btnSaveAs;
        private ToolStripButton btnOpenRobot;
        private ToolStripLabel lblBrushTableName;
    }
}
