/*
 * Hosts a WPF color-change sequence editor inside a WinForms plugin window and handles opening,
 * editing and saving RW5 module files from either the local disk or the machine's controller. File
 * text is parsed by the facade into a ModuleVm, whose routines fill the procedure combo box;
 * selecting one binds it to the main control and, when a comparison module is loaded, picks a
 * matching routine for the second control. If parsing fails, the form falls back to a plain text
 * box with an error list, tracked by _inErrorTextMode. SetButtonState recomputes the whole toolbar
 * from the mode flags, the loaded module, the file source and the access flags, so it is called
 * after nearly every state change. Saving writes the module text and then reopens the same file,
 * which rebuilds the view models from what was written.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS.Attributes;
using CcControl;
using CcControl.Model;
using CcControl.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.CcEditor
{
    [UASFunction("TextMode", "Allow user to view sequence in text mode")]
    [UASFunction("FileNew", "Allow user to create new files")]
    [UASFunction("FileModifications", "Allow user to do file modifications.")]
    [UASFunction("AddRoutine", "Allow user to add routine to module")]
    [UASFunction("ChangeSettings", "Allow user to chagne settings")]
    [PluginInfo("Color Change Sequence Editor", "Editors", "Resources.ColorChangeEditor32.png", null, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes.Vendors.None)]
    public partial class CcEditorForm : MachinePluginBase
    {
        #region private vars
        /// <summary>
        /// Name of the signal configuration file, kept in the plugin folder when no machine is
        /// connected and under mcdata on the controller replica otherwise.
        /// </summary>
        private const string _defaultConfigFile = "ccEditorDef.cfg";

        /// <summary>
        /// The main control is hosted in wpfHost and the compare control in wpfHostCompare; only
        /// one host is visible at a time.
        /// </summary>
        private CcControl.ColorChangeControl _ccControl;
        private CcControl.ColorChangeControl _ccControlCompare;
        /// <summary>
        /// Facade used here for parsing module text, serializing modules, converting the signal
        /// config to and from XML, and creating modules and routines.
        /// </summary>
        private CcControl.Facade _facade = new CcControl.Facade();

        /// <summary>
        /// Module being edited; null when nothing is open or the last parse failed.
        /// </summary>
        private CcControl.ViewModel.ModuleVm _moduleVm;
        private CcControl.ViewModel.CcRoutineVM _currentRoutine;

        /// <summary>
        /// Source of the open file: _file for files from the controller, _fileName for local paths.
        /// Opening from one source clears the other, and both are null for a new module, which
        /// makes a plain Save fall back to Save As.
        /// </summary>
        private IFile _file = null;
        private string _fileName;

        /// <summary>
        /// True while the text box fallback is shown for a file that failed to parse; GetModuleText
        /// then saves the raw box text unchanged.
        /// </summary>
        private bool _inErrorTextMode = false;
        /// <summary>
        /// Set by the routine ModelChanged handler, which also runs whenever the selected routine
        /// changes; SetEnableOnUndoButton checks it before enabling the save buttons.
        /// </summary>
        private bool _fileHaveChanges = false;

        /// <summary>
        /// Signal configuration handed to every new ModuleVm; filled by LoadDefaultConfig and
        /// replaced when the control reports a config change. It stays null if no config file is
        /// found.
        /// </summary>
        private IEnumerable<CcControl.ViewModel.ConfigSignalVM> _defaultConfig;
        /// <summary>
        /// IO signal names gathered from the controller's tag browse and offered to the control
        /// when it enters settings mode.
        /// </summary>
        private List<string> _tagList = new List<string>();

        /// <summary>
        /// Module parsed from the comparison file; null until one loads, and btnToggle is only
        /// enabled once it is set.
        /// </summary>
        private CcControl.ViewModel.ModuleVm _moduleVmCompare;


        #endregion private vars

        #region UAS functions
        /// <summary>
        /// Refreshed by UpdateScreenWithUAS, each flag being true only for full access; they start
        /// true, so until OnPluginInit runs every function is allowed.
        /// </summary>
        bool UAS_AddRoutine = true;
        bool UAS_FileModifications = true;
        bool UAS_TextMode = true;
        bool UAS_FileNew = true;
        bool UAS_ChangeSettings = true;
        #endregion UAS functions


        public CcEditorForm()
        {
            // Must run first, because the lines below use wpfHost, wpfHostCompare and tsNumUpDown,
            // which it creates.
            InitializeComponent();

            _ccControl = new CcControl.ColorChangeControl();
            _ccControlCompare = new CcControl.ColorChangeControl();
            // The compare control is display only; edits happen in the main control.
            _ccControlCompare.IsEnabled = false;
            _ccControl.ControlUpdate += _ccControl_ControlUpdate;
            _ccControl.ConfigUpdated += _ccControl_ConfigUpdated;

            wpfHost.Child = _ccControl;
            wpfHostCompare.Child = _ccControlCompare;

            // Assigned before the ValueChanged subscription below, so this starting value is not
            // pushed to either control's BlockSize.
            tsNumUpDown.Value = .5;
            tsNumUpDown.ValueChanged += tsNumUpDown_ValueChanged;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // Below 1280 pixels wide the text labels around the grid box and file name are hidden
            // so the toolbar fits; the return skips the lines that show them again.
            if (Width < 1280)
            {
                lblMs.Visible = false;
                lblFileName.Visible = false;
                lblGridRes.Visible = false;
                return;
            }

            lblMs.Visible = true;
            lblFileName.Visible = true;
            lblGridRes.Visible = true;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Offers to save pending edits first; e.Cancel is not touched, so the window closes
            // whichever answer is given.
            CheckCurrentFileToSaveChanges();
            base.OnClosing(e);
        }

        public ModuleVm ModuleVm
        {
            get
            {
                return _moduleVm;
            }
            // Clears the control, then refills the combo box; its reselection raises
            // SelectedIndexChanged, which binds a routine from the new module to the control and
            // sets CurrentRoutine. Assigning null only empties the combo box, so callers reset
            // CurrentRoutine themselves.
            set
            {
                _moduleVm = value;
                _ccControl.ClearOldData();
                UpdateComboBox();
                SetFileNameLabel();
            }
        }

        public CcRoutineVM CurrentRoutine
        {
            get
            {
                return _currentRoutine;
            }
            // Loads the routine's BlockSize into the grid box; ForceValue(true) is called before
            // the assignment. Errors already auto-corrected are only logged, one operator message
            // per solved error, while any unsolved error moves the editor to text mode through
            // btnGoToText_Click, which switches only from graphical mode and with TextMode access.
            set
            {
                _currentRoutine = value;
                if (_currentRoutine != null)
                {
                    tsNumUpDown.ForceValue(true);
                    tsNumUpDown.Value = _currentRoutine.BlockSize;

                    if (CurrentRoutine.HasError)
                    {
                        foreach (AutoCorrectError error in _currentRoutine.Model.ErrorList)
                        {
                            if (error.Solved)
                            {
                                Logger.Internal.LogInformationMessage("Color Change Editor", String.Format("Removed SetTmSignal:{0} at Location:{1}", error.Message, error.Location.ToString()));
                                Logger.Operator.LogInformationMessage("Color Change Editor", "There where multiple SetTmSignal instructions at the same clock did a autocorrect\nSee internal log for details");
                            }
                        }

                        if (_currentRoutine.Model.ErrorList.Any(x => !x.Solved))
                        {
                            btnGoToText_Click(this, null);
                        }
                    }
                }
            }
        }

        private void btnSettings_Click(object sender, EventArgs e)
        {
            // Toggles settings mode; entering it passes the tag names gathered from the
            // controller. Buttons are recomputed because settings mode blocks opening new content.
            if (UAS_ChangeSettings)
            {
                if (_ccControl.InSettingsMode)
                {
                    _ccControl.CancelSettingsMode();
                }
                else
                {
                    _ccControl.GoToSettingsMode(GetControllerSignals());
                }
                SetButtonState();
            }
        }

        private void btnGoToText_Click(object sender, EventArgs e)
        {
            // The short-circuit order matters: GoToTextMode is attempted only with access and from
            // graphical mode, and buttons change only if the control reports success.
            if (UAS_TextMode &&
                _ccControl.InGraphicalMode &&
                _ccControl.GoToTextMode())
            {
                SetButtonState();
            }
        }

        private void btnGoToGraph_Click(object sender, EventArgs e)
        {
            // Already graphical: nothing to do; otherwise GoToGraphMode also leaves the error text
            // view.
            if (_ccControl.InGraphicalMode) return;

            GoToGraphMode();
        }

        private void btnOpenLocal_Click(object sender, EventArgs e)
        {
            // Asked before the dialog, so the prompt appears even if the dialog is then canceled
            // and the current file stays open.
            CheckCurrentFileToSaveChanges();

            OpenFileDialog dlg = new OpenFileDialog();

            dlg.Filter = "RW5 module files|*.mod";
            dlg.Multiselect = false;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                OpenLocal(dlg.FileName);
            }
        }

        private void btnSaveLocal_Click(object sender, EventArgs e)
        {
            if (UAS_FileModifications)
            {
                // Aborts when the user declines to save a routine whose text does not compile.
                if (CheckForErrorsInTextThatUserDoNOTWantToSave()) return;
                if (_fileName == null)
                {
                    // When no local path is known, Save As runs first; a completed Save As reopens
                    // the saved file through OpenLocal, which sets _fileName used on the next
                    // line.
                    btnSaveAsLocal_Click(this, null); //if not openend from local disk use save as
                }
                SaveFileToLocalDisk(_fileName);
            }
        }

        private void btnSaveAsLocal_Click(object sender, EventArgs e)
        {
            if (UAS_FileModifications)
            {
                if (CheckForErrorsInTextThatUserDoNOTWantToSave()) return;
                SaveAsLocal();
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (UAS_FileModifications)
            {
                if (CheckForErrorsInTextThatUserDoNOTWantToSave()) return;

                if (_file == null)
                {
                    // When no controller file is known, Save As runs first; a completed save
                    // reopens the file through OpenFileFromRobot, which sets _file used on the
                    // next line.
                    btnSaveAs_Click(this, null);    //if no file is given the use save as instead
                }

                SaveFileToRobot(_file);
            }
        }

        private void btnSaveAs_Click(object sender, EventArgs e)
        {
            if (UAS_FileModifications)
            {
                if (CheckForErrorsInTextThatUserDoNOTWantToSave()) return;
                SaveAsRobot();
            }
        }

        private void btnOpenCompare_Click(object sender, EventArgs e)
        {
            // Loads a module for comparison only, so there is no save prompt: the edited module is
            // not replaced.
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.Filter = "RW5 module files|*.mod";
            dlg.Multiselect = false;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                OpenLocalCompare(dlg.FileName);
                lblCompare.ToolTipText = Path.GetFileName(Path.GetFileName(dlg.FileName));
            }
        }

        /// <summary>
        /// Uses the same default config as the edited module. A parse failure is caught and
        /// ignored, leaving any earlier comparison module and the toggle button as they were.
        /// </summary>
        private void OpenLocalCompare(string filePath)
        {
            try
            {
                var text = ReadFile(filePath);
                var mod = _facade.ParseModuleText(text);

                _moduleVmCompare = new ModuleVm(mod, _defaultConfig);
                SetCompareRoutine();
                btnToggle.Enabled = true;
            }
            catch (ParserException)
            {
            }
        }

        /// <summary>
        /// The comparison shows only while the toggle button is held: mouse down swaps hosts and
        /// mouse up swaps back.
        /// </summary>
        private void btnToggle_MouseUp(object sender, MouseEventArgs e)
        {
            ClearCompare();
        }

        private void btnToggle_MouseDown(object sender, MouseEventArgs e)
        {
            wpfHost.Visible = false;
            wpfHostCompare.Visible = true; 
        }

        /// <summary>
        /// Restores the main editor host and hides the comparison host.
        /// </summary>
        private void ClearCompare()
        {
            wpfHost.Visible = true;
            wpfHostCompare.Visible = false;
        }

        private void SaveAsLocal()
        {
            // The suggested name comes from GetCurrentFileName; nothing is written unless the user
            // confirms.
            SaveFileDialog dlg = new SaveFileDialog();

            dlg.Filter = "RW5 module files|*.mod";
            dlg.DefaultExt = ".mod";
            dlg.FileName = GetCurrentFileName();

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                SaveFileToLocalDisk(dlg.FileName);
            }
        }

        /// <summary>
        /// The dialog returns either an existing controller file or only a path; for a path, a new
        /// file object is created on the replica.
        /// </summary>
        private void SaveAsRobot()
        {
            SaveAsToMcDataDialog dlg = new SaveAsToMcDataDialog();

            string currentFileName = GetCurrentFileName();

            dlg.Databind(Machine, currentFileName);

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                IFile file = dlg.File;
                if (file == null)
                {
                    file = Machine.Controller.Replica.CreateFileObject(dlg.FilenameFullPath);
                }

                // SaveFileToRobot replaces ModuleVm when it completes, so comparing with the
                // instance held here tells a completed save from one canceled in the module-name
                // dialog; only a completed save leads to the reopen below.
                var moduleBeforeSave = ModuleVm;
                SaveFileToRobot(file);

                if (file != null && ModuleVm != moduleBeforeSave)
                {
                    OpenFileFromRobot(file);
                }
            }
        }

        /// <summary>
        /// Chooses the compare routine: first by the current routine's name; failing that, when
        /// both modules have the same routine count, by the combo index; otherwise the first
        /// routine. Example: both modules hold 3 routines and "Proc2" at index 1 has no namesake,
        /// so compare routine 1 is shown; with 4 compare routines the first is shown. With no
        /// edited module the first compare routine is used.
        /// </summary>
        private void SetCompareRoutine()
        {
            CcRoutineVM routine;
            if (_moduleVmCompare != null)
            {
                if (ModuleVm != null)
                {
                    routine = _moduleVmCompare.Routines.Where(r => r.Name.Equals(CurrentRoutine.Name)).FirstOrDefault();
                    if (routine == null)
                    {
                        if (_moduleVmCompare.Routines.Count() == ModuleVm.Routines.Count())
                        {
                            routine = _moduleVmCompare.Routines.Skip(cmbProcs.SelectedIndex).Take(1).FirstOrDefault();
                        }
                        else
                        {
                            routine = _moduleVmCompare.Routines.FirstOrDefault();
                        }
                    }
                    _ccControlCompare.DataContext = routine;
                }
                else
                {
                    _ccControlCompare.DataContext = _moduleVmCompare.Routines.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// The error text view is closed before the mode switch so wpfHost is visible again;
        /// buttons are recomputed only when the control accepts the switch.
        /// </summary>
        private void GoToGraphMode()
        {
            if (_inErrorTextMode)
            {
                HideTextView();
            }

            if (_ccControl.GoToGraphicalMode())
            {
                SetButtonState();
            }
        }

        private void OpenFile(string fileText)
        {
            // Detaches the outgoing routine before the ModuleVm setter replaces it, so edits to
            // the old routine no longer mark changes.
            RemoveModelChangedEvent();

            try
            {
                var module = _facade.ParseModuleText(fileText);
                HideTextView();

                // The setter refills the combo box and so binds the new module's first routine
                // before subscriptions are added back.
                ModuleVm = new ModuleVm(module, _defaultConfig);

                AddModelChangedEvent();

                SetButtonState();
            }
            catch (ParserException pe)
            {
                ModuleVm = null;
                CurrentRoutine = null;

                ShowTextBox(fileText);
                listBoxErrors.Items.Clear();
                listBoxErrors.Items.Add(pe.Message);
            }
        }

        private void HideTextView()
        {
            _inErrorTextMode = false;
            wpfHost.Visible = true;
            splitContainerTextCode.Visible = false;
        }

        /// <summary>
        /// Without TextMode access the text is not shown at all; only an operator message is logged
        /// and the editor stays empty.
        /// </summary>
        private void ShowTextBox(string fileText)
        {
            if (UAS_TextMode)
            {
                _inErrorTextMode = true;
                wpfHost.Visible = false;
                splitContainerTextCode.Visible = true;
                textBoxCode.Text = fileText;
                SetButtonState();
                SetFileNameLabel();
            }
            else
            {
                Logger.Operator.LogInformationMessage(true, "Color Change Editor", Translation.GetString("textId4", "There are errors in the file you are trying to open and you are missing UAS TextMode privilege"));
            }
        }

        private void OpenLocal(string fileName)
        {
            // The local path is recorded and _file cleared before reading, so later name lookups
            // and button states treat the file as local. A missing file reads as empty text and
            // goes through the parser like any other.
            _fileName = fileName;
            _file = null;

            string fileText = ReadFile(_fileName);

            OpenFile(fileText);
        }

        private void CloseFile()
        {
            // Order matters: RemoveModelChangedEvent runs while _currentRoutine still holds the
            // old routine so it can unsubscribe it, and only then is CurrentRoutine cleared. The
            // direct handler call afterwards finds no routine, so SetEnableOnUndoButton does
            // nothing.
            this.BeginInvokeCheckDisposed(new Action(() =>
            {
                ModuleVm = null;
                RemoveModelChangedEvent();
                CurrentRoutine = null;
                _ccControl.DataContext = null;
                _currentRoutine_ModelChanged(this, null);

                SetButtonState();
            }));
        }

        private void OpenFileFromRobot(IFile file)
        {
            // Mirror of OpenLocal for controller files: _file is set and the local path cleared
            // before the text is read through IFile.ReadToEnd.
            _file = file;
            _fileName = null;

            string fileText = _file.ReadToEnd();

            OpenFile(fileText);
        }

        /// <summary>
        /// Does nothing when no routine is selected.
        /// </summary>
        private void RemoveModelChangedEvent()
        {
            if (_currentRoutine != null)
            {
                _currentRoutine.ModelChanged -= _currentRoutine_ModelChanged;
            }
        }

        private void AddModelChangedEvent()
        {
            if (_currentRoutine != null)
            {
                _currentRoutine.ModelChanged += _currentRoutine_ModelChanged;
            }
        }

        /// <summary>
        /// Marks the file as changed and enables undo and the matching save buttons.
        /// </summary>
        private void _currentRoutine_ModelChanged(object sender, EventArgs e)
        {
            _fileHaveChanges = true;
            SetEnableOnUndoButton();
        }

        /// <summary>
        /// Recomputes the toolbar in layers: everything is disabled first, then error text mode,
        /// machine presence, settings mode, the loaded module and finally graphical versus text
        /// mode each enable more. Example: with no machine and no module the method returns at the
        /// machine check, leaving only New (with access) and local Open enabled, plus local Save As
        /// while in error text mode.
        /// </summary>
        private void SetButtonState()
        {
            btnNew.Enabled = UAS_FileNew;
            btnOpenLocal.Enabled = true;
            btnSave.Enabled = false;
            btnSaveAs.Enabled = false;
            btnSaveLocal.Enabled = false;
            btnSaveAsLocal.Enabled = false;
            btnUndo.Enabled = false;
            cmbProcs.Enabled = false;
            btnAddRoutine.Enabled = false;
            btnGoToText.Enabled = false;
            btnGoToGraph.Enabled = false;
            btnSettings.Enabled = false;
            tsNumUpDown.Enabled = false;
            btnOpenCompare.Enabled = false;
            btnToggle.Enabled = false;
            btnCheckCode.Visible = false;

            if (_inErrorTextMode)
            {
                btnSaveAsLocal.Enabled = UAS_FileModifications;
                btnOpenLocal.Enabled = UAS_FileModifications;

                if (!MissingMachineAndController())
                {
                    btnSaveAs.Enabled = UAS_FileModifications;
                    btnOpen.Enabled = true;
                }

                btnCheckCode.Visible = true;
            }

            // With a machine present the method continues even without a module; the module check
            // below then returns.
            if (MissingMachineAndController())
            {
                btnOpen.Enabled = false;
                if (ModuleVm == null) return;
            }
            else
            {
                btnOpen.Enabled = true;
            }

            // Settings mode blocks opening or creating files and returns before any save button is
            // enabled.
            if (_ccControl.InSettingsMode)
            {
                btnOpen.Enabled = false;
                btnNew.Enabled = false;
                btnOpenLocal.Enabled = false;
                return;
            }

            if (ModuleVm != null)
            {
                _ccControl.IsEnabled = UAS_FileModifications;
                btnSaveAsLocal.Enabled = UAS_FileModifications;
                if (!MissingMachineAndController())
                {
                    btnSaveAs.Enabled = UAS_FileModifications;
                }
                cmbProcs.Enabled = true;
                btnAddRoutine.Enabled = UAS_AddRoutine;
                btnGoToText.Enabled = UAS_TextMode;
                btnGoToGraph.Enabled = true;

                if (_file != null)
                {
                    btnSave.Enabled = UAS_FileModifications;
                }

                if (!String.IsNullOrWhiteSpace(_fileName))
                {
                    btnSaveLocal.Enabled = UAS_FileModifications;
                }
            }
            else return;

            // Compare functions are available only in graphical mode, and the toggle needs a
            // loaded comparison module.
            if (_ccControl.InGraphicalMode)
            {
                _ccControl.IsEnabled = UAS_FileModifications;
                SetEnableOnUndoButton();
                tsNumUpDown.Enabled = true;
                btnAddRoutine.Enabled = UAS_AddRoutine;
                btnGoToText.Visible = UAS_TextMode;
                btnGoToGraph.Visible = false;
                btnSettings.Enabled = UAS_ChangeSettings;
                cmbProcs.Enabled = true;
                btnOpenCompare.Enabled = true;
                btnToggle.Enabled = _moduleVmCompare != null;
            }
            else
            {
                // In the control's text mode, switching, adding routines and settings are
                // disabled, and the code check button is shown.
                btnAddRoutine.Enabled = false;
                btnGoToText.Visible = false;
                btnGoToGraph.Visible = true;
                btnSettings.Enabled = false;
                cmbProcs.Enabled = false;
                btnCheckCode.Visible = true;
            }


        }

        /// <summary>
        /// Only enables, never disables; SetButtonState disables first and calls this afterwards. A
        /// save button needs both a recorded change and a known file for its source.
        /// </summary>
        private void SetEnableOnUndoButton()
        {
            if (_currentRoutine != null)
            {
                if (_currentRoutine.CanUndo)
                {
                    btnUndo.Enabled = true;
                }

                if (_fileHaveChanges)
                {
                    if (_file != null)
                    {
                        btnSave.Enabled = UAS_FileModifications;
                    }

                    if (!String.IsNullOrWhiteSpace(_fileName))
                    {
                        btnSaveLocal.Enabled = UAS_FileModifications;
                    }
                }
            }
        }

        private bool MissingMachineAndController()
        {
            // Machine comes from the base class; either part missing means controller functions
            // are unavailable.
            return Machine == null || Machine.Controller == null;
        }

        /// <summary>
        /// A path that does not exist returns an empty string instead of throwing.
        /// </summary>
        private string ReadFile(string fileName)
        {
            string fileText;
            if (File.Exists(fileName))
            {
                using (var stream = new StreamReader(File.OpenRead(fileName), Encoding.GetEncoding(1252))) //Necessary encoding for special RAPID letters
                {
                    fileText = stream.ReadToEnd();
                }
            }
            else
            {
                return "";
            }
            return fileText;
        }

        /// <summary>
        /// Keeps the previous selection when the same routine object is still in the module, as
        /// after adding a routine to it; otherwise the first routine is selected. Both paths raise
        /// SelectedIndexChanged, which rebinds the control. A null module leaves the list empty.
        /// </summary>
        private void UpdateComboBox()
        {
            var selectedProc = cmbProcs.SelectedItem as CcRoutineVM;
            cmbProcs.Items.Clear();

            if (_moduleVm != null)
            {
                foreach (var routineVM in _moduleVm.Routines)
                {
                    cmbProcs.Items.Add(routineVM);
                }

                if (selectedProc != null && cmbProcs.Items.Contains(selectedProc))
                {
                    cmbProcs.SelectedItem = selectedProc;
                }
                else
                {
                    cmbProcs.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// A module counts as changed when any of its routines has something to undo;
        /// _fileHaveChanges is not consulted here.
        /// </summary>
        private bool IsFileUpdated()
        {
            if (ModuleVm != null)
            {
                foreach (var routine in ModuleVm.Routines)
                {
                    if (routine.CanUndo)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void CheckCurrentFileToSaveChanges()
        {
            // The prompt appears only when there are changes; answering No discards them without
            // further action.
            if (IsFileUpdated() &&
                MessageBox.Show(this, Translation.GetString("textId1", "Save changes?"),
                                      Translation.GetString("textId2", "There are changes"),
                                      MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                SaveFile();
            }
        }

        /// <summary>
        /// Chooses the target by source: the controller file, then the local path, then Save As to
        /// the controller when a machine exists, otherwise Save As to local disk.
        /// </summary>
        private void SaveFile()
        {
            if (CheckForErrorsInTextThatUserDoNOTWantToSave()) return;

            if (_file != null)
            {
                SaveFileToRobot(_file);
            }
            else if (_fileName != null)
            {
                SaveFileToLocalDisk(_fileName);
            }
            else if (Machine != null)
            {
                SaveAsRobot();
            }
            else
            {
                SaveAsLocal();
            }
        }

        internal void SaveFileToLocalDisk(string fileName)
        {
            // An existing read-only file aborts the save with a message before any text is built.
            if (File.Exists(fileName))
            {
                var fileInfo = new FileInfo(fileName);
                if (fileInfo.IsReadOnly)
                {
                    MessageBox.Show(Translation.GetString("textId8", "File is readonly"), Translation.GetString("textId9", "Save failed"), MessageBoxButtons.OK);
                    return;
                }
            }

            // The module name is the file name without extension, for example "Cc1.mod" gives
            // "Cc1"; GetModuleText returns null when the user cancels the rename dialog.
            string moduleText = GetModuleText(Path.GetFileNameWithoutExtension(fileName));
            if (moduleText == null) return;

            Logger.Operator.LogInformationMessage("Color Change Sequence Editor", $"Saving file:{Path.GetFileName(fileName)} to local disk");

            // FileMode.Create truncates an existing file; the text is written in the same code
            // page that ReadFile reads.
            using (StreamWriter fsSave = new StreamWriter(File.Open(fileName, FileMode.Create), Encoding.GetEncoding(1252)))
            {
                fsSave.Write(moduleText);
                fsSave.Flush();
            }

            // Reopening rebuilds the view models from the written text and updates the file name
            // label.
            OpenLocal(fileName);
        }

        private void SaveFileToRobot(IFile file)
        {
            // Same flow as the local save, with the module name taken from the controller file's
            // name.
            string moduleText = GetModuleText(Path.GetFileNameWithoutExtension(file.Name));
            if (moduleText == null) return;

            using (var stream = new StreamWriter(file.GetWriteStream(), Encoding.GetEncoding(1252)))
            {
                stream.Write(moduleText);
            }

            OpenFileFromRobot(file);
        }

        /// <summary>
        /// Builds the text to save. In error text mode the box text is returned as is, skipping the
        /// name check. If the control is in text mode, its edited text is merged into the module
        /// first. A module name that differs from the file name, ignoring case, opens a dialog: OK
        /// saves under the chosen name, Cancel returns null to abort, and any other result falls
        /// through to the current name. Example: module "CcMain" saved as "ccmain.mod" raises no
        /// dialog.
        /// </summary>
        private string GetModuleText(string moduleName)
        {
            if (_inErrorTextMode)
            {
                return textBoxCode.Text;
            }

            if (!_ccControl.InGraphicalMode)
            {
                _facade.UpdateRoutine(_moduleVm, _ccControl.CcRoutine, _ccControl.CurrentRoutineText);
            }

            if (!_moduleVm.Name.Equals(moduleName, StringComparison.OrdinalIgnoreCase))
            {
                ModuleNameDialog dlg = new ModuleNameDialog();
                dlg.Databind(moduleName);

                var dr = dlg.ShowDialog();
                if (dr == DialogResult.OK)
                {
                    return _facade.SaveModuleAs(_moduleVm, dlg.ModuleName);
                }
                else if (dr == DialogResult.Cancel)
                {
                    return null;
                }
            }

            return _moduleVm.ToRw5String();
        }

        /// <summary>
        /// CompileTextAndBuildModel reports success, so the result is negated.
        /// </summary>
        private bool ErrorInText()
        {
            return !_ccControl.CompileTextAndBuildModel();
        }

        private bool CheckForErrorsInTextThatUserDoNOTWantToSave()
        {
            // Compiles only when the control is in text mode; in graphical mode this always
            // returns false. True means the user answered No and the caller must abort the save.
            bool doNotSaveAndkeepTextMode = !_ccControl.InGraphicalMode && ErrorInText();
            if (doNotSaveAndkeepTextMode &&
                MessageBox.Show(Translation.GetString("textId5", "Are you sure you want to save file with errors, will not be able to open in graphical mode"),
                                Translation.GetString("textId6", "Error in proc!"),
                                MessageBoxButtons.YesNo) == DialogResult.No)
            {
                return true;
            }
            return false;
        }

        private void SetFileNameLabel()
        {
            var fixedPart = "Filename:{0}";
            string fileName = GetCurrentFileName();

            lblFileName.Text = String.Format(fixedPart, fileName);
        }

        /// <summary>
        /// Priority: the controller file's name, then the name part of the local path, then the
        /// module name plus ".mod", otherwise an empty string.
        /// </summary>
        private string GetCurrentFileName()
        {
            string fileName = "";
            if (_file != null)
            {
                fileName = _file.Name;
            }
            else if (!String.IsNullOrWhiteSpace(_fileName))
            {
                fileName = Path.GetFileName(_fileName);
            }
            else if (ModuleVm != null)
            {
                fileName = ModuleVm.Name + ".mod";
            }
            return fileName;
        }

        /// <summary>
        /// Raised by the control when its state changes, for example after a mode switch, so the
        /// toolbar and routine list are refreshed.
        /// </summary>
        void _ccControl_ControlUpdate(object sender, EventArgs e)
        {
            SetButtonState();
            UpdateComboBox();
        }

        private void _ccControl_ConfigUpdated(object sender, ConfigEventArgs e)
        {
            // The new config is applied to the open module at once and persisted on a background
            // task, to the plugin folder without a machine or to mcdata on the controller replica
            // otherwise, mirroring where LoadDefaultConfig reads.
            _defaultConfig = e.ConfigVm.ConfigSignals;

            if (ModuleVm != null)
            {
                ModuleVm.UpdateConfig(_defaultConfig);
            }

            Task.Factory.StartNew(new Action(() =>
            {
                if (Machine == null)
                {
                    var path = Path.Combine(PluginPath, _defaultConfigFile);
                    using (StreamWriter sw = new StreamWriter(File.Create(path)))
                    {
                        sw.Write(_facade.ConfigSignalToXml(_defaultConfig));
                    }
                }
                else
                {
                    var path = Path.Combine("mcdata", _defaultConfigFile);
                    using (var stream = new MemoryStream())
                    {
                        var sw = new StreamWriter(stream);
                        sw.Write(_facade.ConfigSignalToXml(_defaultConfig));
                        // Flush is needed so the XML is in the memory stream before the replica
                        // saves it.
                        sw.Flush();
                        Machine.Controller.Replica.Save(path, stream);
                    }
                }
            }));
        }

        /// <summary>
        /// Returns _tagList itself, which OnTagSearchComplete rewrites after each browse.
        /// </summary>
        private IEnumerable<string> GetControllerSignals()
        {
            return _tagList;
        }

        /// <summary>
        /// A missing file leaves _defaultConfig unchanged; any failure is logged internally with an
        /// operator warning instead of being thrown.
        /// </summary>
        private void LoadDefaultConfig()
        {
            try
            {
                if (Machine == null)
                {
                    var path = Path.Combine(PluginPath, _defaultConfigFile);
                    if (File.Exists(path))
                    {
                        using (StreamReader sr = new StreamReader(File.OpenRead(path)))
                        {
                            _defaultConfig = _facade.XmlToConfigSignal(sr.ReadToEnd());
                        }
                    }
                }
                else
                {
                    var path = System.IO.Path.Combine("mcdata", _defaultConfigFile);
                    if (Machine.Controller.Replica.FileExists(path))
                    {
                        var file = Machine.Controller.Replica.GetFile(path);
                        _defaultConfig = _facade.XmlToConfigSignal(file.ReadToEnd());
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Internal.LogException(exception);
                Logger.Operator.LogWarningMessage("Color Change Editor", Translation.GetString("textId3", "Could not load default config file, see internal log for details"));
            }
        }

        private void OnTagSearchComplete(IDataServer server, IEnumerable<TagMetadata> tags, SearchResult result)
        {
            // Results from a server other than the current machine's are ignored, such as a browse
            // started before a machine change.
            if (Machine == null || Machine.Controller == null || Machine.Controller.DataServer != server)
                return;

            lock (_tagList)
            {
                _tagList.Clear();
                foreach (TagMetadata tag in tags)
                {
                    // Keeps only tags starting with "io", taking the part after the last dot
                    // without duplicates. Example: "IO.Unit1.doValve" gives "doValve"; a name
                    // without a dot stays whole, because LastIndexOf returns -1 and the substring
                    // starts at 0.
                    if (tag.TagName.StartsWith("io", StringComparison.OrdinalIgnoreCase))
                    {
                        string sigName = tag.TagName.Substring(tag.TagName.LastIndexOf(".") + 1);
                        if (!_tagList.Contains(sigName))
                        {
                            _tagList.Add(sigName);
                        }
                    }
                }
            }
        }

        protected override void OnPluginInit()
        {
            base.OnPluginInit();

            // The toolbar is handed to the host as this plugin's menu.
            this.Plugin.Menu = this.toolStrip1;

            // Access flags are read now and again on every login change.
            API.UAS.OnUserLoginChanged += UpdateScreenWithUAS;
            UpdateScreenWithUAS();

            LoadDefaultConfig();
        }

        void UpdateScreenWithUAS()
        {
            // Each function is allowed only at FullAccess; buttons are refreshed only when the
            // plugin is not hidden.
            UAS_AddRoutine = API.UAS.GetAccessLevel(Plugin, "AddRoutine") == AccessLevel.FullAccess;
            UAS_FileModifications = API.UAS.GetAccessLevel(Plugin, "FileModifications") == AccessLevel.FullAccess;
            UAS_TextMode = API.UAS.GetAccessLevel(Plugin, "TextMode") == AccessLevel.FullAccess;
            UAS_FileNew = API.UAS.GetAccessLevel(Plugin, "FileNew") == AccessLevel.FullAccess;
            UAS_ChangeSettings = API.UAS.GetAccessLevel(Plugin, "ChangeSettings") == AccessLevel.FullAccess;
            if (!Plugin.HiddenByUAS)
            {
                SetButtonState();
            }
        }

        protected override void BeforeMachineChanged()
        {
            // Runs while the old machine is still set, so a save can still target its controller
            // before the file is closed.
            if (Machine != null)
            {
                CheckCurrentFileToSaveChanges();
                CloseFile();
            }
        }

        protected override void MachineChanged()
        {
            // The button refresh is queued through BeginInvokeCheckDisposed rather than run
            // directly.
            this.BeginInvokeCheckDisposed(new Action(() =>
            {
                SetButtonState();
            }));

            // Cleared so signals from the previous machine are not offered; a new browse refills
            // it when a controller is present.
            _tagList.Clear();

            if (Machine != null && Machine.Controller != null)
            {
                LoadDefaultConfig();

                Machine.Controller.DataServer.BrowseTags(null, OnTagSearchComplete);
            }
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            // Asked before the dialog, so the prompt appears even if the dialog is then canceled.
            CheckCurrentFileToSaveChanges();

            OpenMcDataDialog dlg = new OpenMcDataDialog();
            dlg.Databind(Machine);

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                IFile file = dlg.SelectedFile;
                OpenFileFromRobot(file);
            }
        }

        private void btnNew_Click(object sender, EventArgs e)
        {
            // Cancels settings mode and clears both file sources, so a later plain Save acts as
            // Save As; the new module comes from the facade with the current default config.
            if (UAS_FileNew)
            {
                CheckCurrentFileToSaveChanges();
                if (_ccControl.InSettingsMode)
                {
                    _ccControl.CancelSettingsMode();
                }

                _file = null;
                _fileName = null;

                HideTextView();

                ModuleVm = _facade.GetNewModule(_defaultConfig);

                SetButtonState();
            }
        }

        private void btnUndo_Click(object sender, EventArgs e)
        {
            // Undoes the selected routine's last change; buttons are recomputed because CanUndo
            // may have become false.
            _currentRoutine.Undo();
            SetButtonState();
        }

        private void cmbProcs_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 while the list is cleared, and that event is ignored.
            if (cmbProcs.SelectedIndex > -1)
            {
                RemoveModelChangedEvent();
                // The routine is taken by index, which matches because UpdateComboBox adds
                // routines in the module's order.
                var routine = ModuleVm.Routines.Skip(cmbProcs.SelectedIndex).Take(1).FirstOrDefault();
                _ccControl.DataContext = routine;
                CurrentRoutine = routine;
                // Calling the handler directly refreshes undo and save buttons for the newly
                // selected routine, then the compare view follows the selection.
                _currentRoutine_ModelChanged(this, null);
                AddModelChangedEvent();
                SetCompareRoutine();
            }
        }

        private void btnAddRoutine_Click(object sender, EventArgs e)
        {
            // The dialog receives the existing routines; the combo box is refreshed even when the
            // dialog is canceled.
            if (UAS_AddRoutine)
            {
                RoutineNameDialog dlg = new RoutineNameDialog();
                dlg.Databind(ModuleVm.Routines);

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    _facade.AddNewRoutine(ModuleVm, dlg.RoutineName);
                }

                UpdateComboBox();
            }
        }

        private void btnDeleteRoutine_Click(object sender, EventArgs e)
        {
        }

        private void btnCheckCode_Click(object sender, EventArgs e)
        {
            // In error text mode the box text is reparsed and the outcome listed, but the text is
            // not reloaded as a module; otherwise the control compiles its own text.
            if (_inErrorTextMode)
            {
                try
                {
                    listBoxErrors.Items.Clear();
                    _facade.ParseModuleText(textBoxCode.Text);
                    listBoxErrors.Items.Add(Translation.GetString("textid7", "No syntax error"));
                }
                catch (ParserException pe)
                {
                    listBoxErrors.Items.Add(pe.Message);
                }
            }
            else
            {
                _ccControl.CompileTextAndBuildModel();
            }
        }

        private void tsNumUpDown_ValueChanged(object sender, EventArgs e)
        {
            // Both controls get the same grid value so the two views line up when toggled.
            _ccControl.BlockSize = tsNumUpDown.Value;
            _ccControlCompare.BlockSize = tsNumUpDown.Value;
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the main control and unsubscribes from login changes before the designer
            // components are disposed.
            if (_ccControl != null)
            {
                _ccControl.Dispose();
            }
            this.API.UAS.OnUserLoginChanged -= UpdateScreenWithUAS;
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
