/*
 * Editor plug-in view that lists the files of the selected machine in a tree, loads one into a
 * text editor, and writes it back to the machine or to the PC through GenericEditorController. The
 * fields m_currentFile, m_localFilePath, _fileLoadedState and originalText together record what is
 * open and where it saves, and the prompts, save paths and button states are derived from them.
 * File work mostly runs on thread-pool threads, and most control updates are sent back to the UI
 * thread with BeginInvokeCheckDisposed, which queues them rather than waiting. A file is usually
 * opened by clearing the old one with ClearCurrentFile and then filling the editor through
 * SetText, which resets the text, the modified flag and the syntax-check mode.
 */
using Dravevio.Robotics.Parsers;
using Dravevio.Robotics.Parsers.ips;
using Dravevio.Robotics.Parsers.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS.Attributes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using MessageBox = System.Windows.Forms.MessageBox;
using Severity = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor
{
    /// <summary>
    /// Main view.
    /// </summary>
    [UASFunction("FileModifications", "Allow user to do file modifications.")]
    [PluginInfo("Generic Editor", "Editors", "document_edit24.png")]
    [PluginIcon("Generic Editor", "Generic file editor", "document_edit32.png")]
    public class MainForm : PluginBase
    {
        /// <summary>
        /// The order of these members is relied on: AllowToCloseFile treats anything at or past
        /// RobotFile (robot or local) as savable, and SetSaveButtonsState treats anything past
        /// NoFile as loaded, so inserting a member changes both checks.
        /// </summary>
        enum FileLoadedState { NoFile, NewFile,  RobotFile, LocalFile}
        /// <summary>
        /// Chosen by SetText from the file extension; it decides which parser
        /// tsbTextEditorParse_Click runs, and Text runs none.
        /// </summary>
        enum TextType { Text, Rapid, IpsCfg};
        TextType _textType;
        /// <summary>
        /// Folder of the plug-in assembly; InitTextEditorPanel reads settings.xml from here, so the
        /// settings file must sit beside the DLL.
        /// </summary>
        private string PluginDllPath { get { return Path.GetDirectoryName(GetType().Assembly.ManifestModule.FullyQualifiedName); } }
        private DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors.IMachineSelector m_MachineSelector;
        /// <summary>
        /// Set by the machine selector handler on a background task and null when no machine is
        /// chosen; Save As to robot and the folder and paste buttons check it.
        /// </summary>
        private IMachine m_ActiveMachine;
        /// <summary>
        /// Does the actual reading, writing, renaming, copying and deleting; this form only
        /// collects the arguments and refreshes the view.
        /// </summary>
        GenericEditorController m_controller;
        ScintillaTextEditor m_scintillaTextEditor;
        /// <summary>
        /// Source of a pending paste, set by copy and read by paste together with m_replicaCopy; it
        /// is cleared when that file is deleted or renamed, and EnablePaste keeps paste disabled
        /// while it is null.
        /// </summary>
        IFile m_fileCopy;
        IReplica m_replicaCopy;
        /// <summary>
        /// Robot file shown in the editor, null for a new or local file. While it is current its
        /// FileChanged event is subscribed, and ClearCurrentFile must run before it is replaced so
        /// the old file's handler is removed.
        /// </summary>
        IFile m_currentFile;
        /// <summary>
        /// Disk path of a file opened from the PC; SaveFileLocal writes back to it, and the save
        /// prompts take their file name from it when no robot file is current.
        /// </summary>
        string m_localFilePath;
        
        /// <summary>
        /// Replaced on every machine change, with the previous one cancelled first.
        /// </summary>
        CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Name shown in the header for an unsaved new file and offered by Save As when neither a
        /// robot nor a local file is open.
        /// </summary>
        const string _newFilename = "New file.txt";
        ErrorListUserControl _errorList;
        FileLoadedState _fileLoadedState;
        /// <summary>
        /// Text as last loaded or saved. scintillaTextEditor_ModifiedChanged clears the modified
        /// flag whenever the editor text matches it again, and m_currentFile_FileChanged compares
        /// it with a fresh read of the file to decide whether to offer a reload; while it is null
        /// any modification is cleared at once and no reload is offered.
        /// </summary>
        string originalText;
        /// <summary>
        /// Path passed in as activation data; OpenStartupFileLocal opens it once and sets it back
        /// to null.
        /// </summary>
        string _startupFile;
        /// <summary>
        /// One-shot timer that delays opening _startupFile; its own callback disposes it.
        /// </summary>
        System.Threading.Timer _startupTimer;
        private System.ComponentModel.IContainer components;
        
        /// <summary>
        /// Everything starts hidden and disabled; buttons and panels come on as a machine is
        /// selected and a file is opened.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            // Created before InitTextEditorPanel, which places it in the lower pane.
            _errorList = new ErrorListUserControl(); 
            _errorList.ErrorSelected += _errorList_ErrorSelected;
                        
            InitTextEditorPanel();
            ShowHideOpenFileLocalInNewWindowButton();

            EnableAllRobotButtons(false);
            EnableAllTextEditorButtons(false);
            HideTextEditorPanel();
            HideErrorList();

            m_controller = new GenericEditorController(this);
            // Called once by hand so the separator is placed before the user ever moves the
            // splitter.
            splitContainer1_SplitterMoved(this, null);
            FormClosing += MainForm_FormClosing;
        }

        /// <summary>
        /// Builds the editor in code rather than in the designer and wires its events. The editor
        /// is added to the upper pane before pnlRightTop; WinForms docks the later-added control
        /// first, so the header keeps the top strip and the editor fills what is left.
        /// </summary>
        void InitTextEditorPanel()
        {
            m_scintillaTextEditor = new ScintillaTextEditor();
            m_scintillaTextEditor.AcceptsTab = true;
            m_scintillaTextEditor.Dock = DockStyle.Fill;
            m_scintillaTextEditor.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            m_scintillaTextEditor.Location = new System.Drawing.Point(0, 99);
            m_scintillaTextEditor.Margin = new System.Windows.Forms.Padding(4);
            m_scintillaTextEditor.Name = "txtFileText";
            m_scintillaTextEditor.Size = new System.Drawing.Size(721, 594);
            m_scintillaTextEditor.TabIndex = 0;
            m_scintillaTextEditor.TextChanged += scintillaTextEditor_TextChanged;
            m_scintillaTextEditor.ModifiedChanged += scintillaTextEditor_ModifiedChanged;
            m_scintillaTextEditor.FormatChanged += scintillaTextEditor_FormatChanged;
            splitMainView.Panel1.Controls.Add(m_scintillaTextEditor);
            splitMainView.Panel1.Controls.Add(pnlRightTop);
            
            // ElementHost.Child takes a WPF element, so the error list is hosted here in the lower
            // pane.
            elementHost1.Child = _errorList;
            
            // Formatting settings come from settings.xml beside the plug-in assembly.
            m_scintillaTextEditor.LoadSettings(PluginDllPath, "settings.xml");
        }
        IFile CurrentFile { get { return m_currentFile; } }

        void ShowHideOpenFileLocalInNewWindowButton()
        {
            // In integration mode the open-in-new-window button is hidden, and ProcessCommandKey
            // then also ignores Ctrl+Alt+O because it checks this visibility.
            tsbTextEditorOpenFileLocalNewWindow.Visible = !DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView.API.Config.IntegrationMode;
        }

        /// <summary>
        /// Callers on worker threads are re-posted to the UI thread and return at once, so the
        /// panel may appear only after the caller has moved on; the other show, hide and enable
        /// helpers use the same pattern.
        /// </summary>
        void ShowTextEditorPanel()
        {
            if (splitContainer1.InvokeRequired)
            {
                splitContainer1.BeginInvokeCheckDisposed(() => { ShowTextEditorPanel(); });
                return;
            }
            splitContainer1.Panel2.Show();
        }

        void HideTextEditorPanel()
        {
            if (splitContainer1.InvokeRequired)
            {
              splitContainer1.BeginInvokeCheckDisposed(() => { HideTextEditorPanel(); });
                return;
            }
      
            splitContainer1.Panel2.Hide();
        }

        void HideErrorList()
        {
            if (splitMainView.InvokeRequired)
            {
                splitMainView.BeginInvokeCheckDisposed(() => { HideErrorList(); });
                return;
            }
            
            // The lower pane holds the error list; collapsing it also hides the syntax check
            // button, so a check is only offered for types that show the list.
            splitMainView.Panel2Collapsed = true;
            tsbTextEditorParse.Visible = false;
        }

        void ShowErrorList()
        {
            if (splitMainView.InvokeRequired)
            {
               splitMainView.BeginInvokeCheckDisposed(() => { ShowErrorList(); });
                return;
            }

            splitMainView.Panel2Collapsed = false;
            tsbTextEditorParse.Visible = true;
        }

        /// <summary>
        /// Activation data may carry a local file path as a string or a robot file as an IFile;
        /// anything else, or null, is ignored.
        /// </summary>
        protected override void OnPluginActivate(object sender, ActivationData activationdata)
        {
            if (activationdata == null)
            {
                return;
            }

            var userDataString = activationdata.UserData as string;
            if (string.IsNullOrWhiteSpace(userDataString) == false)
            {
                _startupFile = userDataString;
                // Timeout.Infinite as the period makes the timer fire once, 500 ms after
                // activation, on a timer thread.
                _startupTimer = new System.Threading.Timer(OpenStartupFileLocal, null, 500, Timeout.Infinite);
            }

            var userDataFile = activationdata.UserData as DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator.IFile;
            if (userDataFile != null)
            {
                // A robot file handed in is loaded with save and reload enabled at once, after the
                // usual unsaved-changes prompt.
                if(AllowToCloseFile())
                    LoadFile(userDataFile,true);
            }
        }

        /// <summary>
        /// Runs on the timer thread, so the open is posted to the UI thread. _startupFile is
        /// cleared after the attempt whether or not the user allowed the current file to close, so
        /// a refused open is not retried.
        /// </summary>
        void OpenStartupFileLocal(object state)
        {
            if (_startupFile != null)
            {
                this.BeginInvokeCheckDisposed(() =>
                {
                    if (AllowToCloseFile()) // For each activate OpenInNewWindow
                        OpenLocal(_startupFile);
                    _startupFile = null;
                });
            }

            // Disposed as soon as the work is posted; the timer has no further ticks.
            _startupTimer.Dispose();
        }

        /// <summary>
        /// Closing is cancelled when the user picks Cancel in the save prompt, answers No to
        /// discarding a new file, or the save leaves the modified flag set.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (AllowToCloseFile() == false) //Handle AloowToCloseFile when closing subWindows
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Here SaveChanges offers only Yes and No, so a close requested by the access system
        /// cannot be refused, only saved or discarded.
        /// </summary>
        protected override void WillBeClosedByUAS()
        {
            SaveChanges();
        }

        /// <summary>
        /// Returns true when nothing would be lost. A modified new file has nowhere to save, so the
        /// user may only discard it; a modified robot or local file gets Yes/No/Cancel. An
        /// unmodified editor, or state NoFile, passes without a prompt.
        /// </summary>
        bool AllowToCloseFile()
        {
            if (m_scintillaTextEditor.Modified)
            {
                if (_fileLoadedState == FileLoadedState.NewFile)
                {
                    return AskToDiscardChanges();
                }
                // >= covers RobotFile and LocalFile by the enum order.
                if (_fileLoadedState >= FileLoadedState.RobotFile)
                {
                    return AskToSaveChanges();
                }
            }
            return true;

        }

        /// <summary>
        /// Cancel keeps the current file. No clears the modified flag so later checks do not ask
        /// again. Yes saves through SaveFile and then rechecks the flag.
        /// </summary>
        bool AskToSaveChanges()
        {
            // A robot file's name wins; otherwise the file name of the local path, so a path
            // ending in main.mod gives main.mod.
            var filename = CurrentFile == null ? Path.GetFileName(m_localFilePath) : CurrentFile.Name;
            switch (ShowSaveChangesDialogue(filename, MessageBoxButtons.YesNoCancel))
            {
                case DialogResult.Cancel:
                    return false;
                
                case DialogResult.No:
                    SetModifiedFalse();
                    break;
                
                case DialogResult.Yes:
                    SaveFile();
                    // The save did not complete, so the current file is kept.
                    if (m_scintillaTextEditor.Modified)
                        return false;
                    break;
            }
            return true;
        }

        /// <summary>
        /// Like AskToSaveChanges but without Cancel and without a result; used where the caller
        /// goes on regardless, such as on a machine change or a close by the access system.
        /// </summary>
        void SaveChanges()
        {
            if (m_scintillaTextEditor.Modified)
            {
                var filename = CurrentFile == null ? Path.GetFileName(m_localFilePath) : CurrentFile.Name;
                switch (ShowSaveChangesDialogue(filename, MessageBoxButtons.YesNo))
                {
                    case DialogResult.No:
                        SetModifiedFalse();
                        break;

                    case DialogResult.Yes:
                        SaveFile();
                        break;
                }
            }
        }

        /// <summary>
        /// Texts come from the translation table with English fallbacks; the file name fills the
        /// message and the plug-in name fills the caption.
        /// </summary>
        DialogResult ShowSaveChangesDialogue(string filename, MessageBoxButtons msgBoxButtons)
        {
            var msg = Translation.GetString("SaveChangesText", "Save changes to {0}?");
            var caption = Translation.GetString("UnsavedDataText", "Unsaved data in {0}");
            
            return MessageBox.Show(string.Format(msg, filename), 
                                                string.Format(caption, Plugin.Name), 
                                                msgBoxButtons);
        }

        /// <summary>
        /// Yes (discard) clears the modified flag and allows the change; No keeps the new file. Any
        /// other result also allows it.
        /// </summary>
        bool AskToDiscardChanges()
        {
            var msg = Translation.GetString("UnsavedNewFileText", "You have new file with unsaved data, are you sure you want to continue?");
            var caption = Translation.GetString("UnsavedDataText", "Unsaved data in {0}");
            var dialog = MessageBox.Show(msg, 
                string.Format(caption, 
                Plugin.Name),
                MessageBoxButtons.YesNo);
            if (dialog == DialogResult.Yes)
            {
                SetModifiedFalse();
                return true;
            }
            if (dialog == DialogResult.No)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Hands the toolbar to the host as the plug-in menu, then opens the machine selector. If a
        /// machine is already selected, the change handler is called directly so the tree fills
        /// without waiting for a selection event.
        /// </summary>
        protected override void OnPluginInit()
        {
            base.Plugin.Menu = toolStrip1;

            if (API.PlantStructure != null)
            {
                m_MachineSelector = API.PlantStructure.Selector.ShowMachineSelector(this);
                m_MachineSelector.SelectedChangedEvent += m_MachineSelector_SelectedMachineChangedEvent;
                if (m_MachineSelector.Selected != null)
                    m_MachineSelector_SelectedMachineChangedEvent(this, new MachineSelectorEventArgs(m_MachineSelector.Selected));
          
            }
            // Access rights are applied last, once the toolbar is in place.
            UpdatePluginUAS();
        }

        /// <summary>
        /// The WPF error list translates its own texts; the call is posted to the UI thread.
        /// </summary>
        public override void OnTranslation(string language)
        {
            base.OnTranslation(language);
            this.BeginInvokeCheckDisposed(() => { _errorList.Translate(); });
        }

        /// <summary>
        /// The whole toolbar, and with it the shortcut keys in ProcessCommandKey, is enabled only
        /// with full access to the FileModifications function declared on this class. Nothing
        /// happens before the window handle exists, since BeginInvoke needs one.
        /// </summary>
        protected override void UpdatePluginUAS()
        {
            if (!IsDisposed && IsHandleCreated)
            {
                this.BeginInvokeCheckDisposed(() =>
                {
                    toolStrip1.Enabled = (API.UAS.GetAccessLevel(Plugin, "FileModifications") == AccessLevel.FullAccess);
                });
            }
        }

        /// <summary>
        /// Robot buttons and paste are turned off at once on the UI thread; the rest runs on a pool
        /// task. An open robot file belongs to the old machine, so it is offered for saving and
        /// unloaded on the UI thread; local and new files stay open.
        /// </summary>
        void m_MachineSelector_SelectedMachineChangedEvent(object sender, MachineSelectorEventArgs e)
        {
            EnableAllRobotButtons(false);
            EnablePaste(false);
             Task.Run(() =>
            {
                //Cancel all previous operations (Load File)
                if (_cancellationTokenSource != null)
                {
                    _cancellationTokenSource.Cancel();
                }
                _cancellationTokenSource = new CancellationTokenSource();

                if (_fileLoadedState == FileLoadedState.RobotFile)
                {
                    this.BeginInvokeCheckDisposed(() =>
                    {
                        SaveChanges();
                        UnloadFile();
                    });
                }

                if (e.Machine != null)
                {
                    // Assigned on the background task; the button refresh that reads it is posted
                    // afterwards.
                    m_ActiveMachine = e.Machine;

                    this.BeginInvokeCheckDisposed(() =>
                    {
                        SetSaveButtonsState();
                        SetUndoRedoButtonsState();
                        // EnablePaste stays off here unless a file has been copied.
                        EnablePaste(true);
                    });
                }
                else
                {
                    m_ActiveMachine = null;
                }
                // Receives null when no machine is selected.
                fileExplorerControl.SetMachine(m_ActiveMachine);

            });
                      
        }

        /// <summary>
        /// ClearCurrentFile runs first so the state is NoFile when the button helpers recompute,
        /// which turns off every save button through SetSaveButtonsState.
        /// </summary>
        void UnloadFile()
        {
            ClearCurrentFile();
            SetModifiedFalse();
            EnableAllTextEditorButtons(false);
            HideTextEditorPanel();
            HideErrorList();
        }

        /// <summary>
        /// Only robot and local files have a place to save to; for a new file or no file nothing is
        /// written and the modified flag stays set.
        /// </summary>
        void SaveFile()
        {
            if (_fileLoadedState == FileLoadedState.RobotFile)
            {
                SaveFileRobot(); 
            }
            else if (_fileLoadedState == FileLoadedState.LocalFile)
            {
                SaveFileLocal();
            }
        }
        /// <summary>
        /// Runs the robot save on a pool thread; SaveFileRobot reads the text and updates the
        /// controls through the UI thread.
        /// </summary>
        private void tsbTextEditorSave_Click(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(obj => { SaveFileRobot();});      
        }

        /// <summary>
        /// Writes the editor text to CurrentFile through the controller, clears the modified flag
        /// and, if a temporary-storage copy was in play, deletes it from the selected replica's
        /// temporary storage. On any exception the error is logged to the operator and the modified
        /// flag stays set, which AskToSaveChanges uses to keep the file open.
        /// </summary>
        void SaveFileRobot()
        {
            try
            {
                SetBusyCursor(true);
                // originalText takes the saved text first, so a later change notice whose content
                // equals it does not offer a reload.
                originalText = GetFileText();
                m_controller.SaveFile(CurrentFile, GetFileText());
                SetModifiedFalse();

                // Removed only after the machine copy is written, so a failed save leaves the
                // temporary copy in place.
                if (_temporaryStorageFile != null)
                {
                    fileExplorerControl.GetSelectedReplica().TempStorage.DeleteFile(_temporaryStorageFile.Path);
                    Logger.Internal.LogMessage(Severity.Info, m_ActiveMachine.Name, "File named: {0} has been saved to the machine and deleted from temporary storage", _temporaryStorageFile.Name);
                    _temporaryStorageFile = null;
                }
               this.BeginInvokeCheckDisposed(() =>
                {
                    EnableTextEditorSaveAndReload(false);
                    SetBusyCursor(false);
                });
            }
            catch (Exception)
            {
                // If the save fails the wait cursor is reset and the error is logged to the
                // operator.
                Logger.Operator.LogErrorMessage(true, Plugin.Name, "Failed to save file - {0}", CurrentFile != null ? CurrentFile.Name : "null");
                SetBusyCursor(false);
            }
        }

        /// <summary>
        /// From a worker thread this uses Invoke, which waits for the UI thread to read the text,
        /// so the caller gets the current text rather than a queued result.
        /// </summary>
        string GetFileText()
        {
            if (this.InvokeRequired)
            {
                return Invoke(new GetFileTextDelegate(GetFileText)) as string;
            }
            return m_scintillaTextEditor.Text;
        }

        /// <summary>
        /// From a worker thread the reset is queued, so Modified may still read true just after
        /// this returns there.
        /// </summary>
        void SetModifiedFalse()
        {
            if (m_scintillaTextEditor.InvokeRequired)
            {
                m_scintillaTextEditor.BeginInvokeCheckDisposed(() => SetModifiedFalse());
                return;
            }
            m_scintillaTextEditor.Modified = false;
        }

        /// <summary>
        /// Save As to robot. The dialog and its inputs are taken on the UI thread; the write and
        /// reload run on a pool thread. A machine and a selected folder are required, otherwise
        /// only a message is shown.
        /// </summary>
        private void tsbTextEditorSaveAs_Click(object sender, EventArgs e)
        {
            // Default name: the robot file's name, else the local file's name, else New file.txt.
            var filename = CurrentFile == null ? (m_localFilePath == null ? _newFilename : Path.GetFileName(m_localFilePath)) : CurrentFile.Name;
            var directory = fileExplorerControl.GetSelectedDirectoryPath();
            var replica = fileExplorerControl.GetSelectedReplica();
            var saveAsDialog = new SaveAsDialog(directory);
            Translation.TranslateGUI(GetType().Assembly, saveAsDialog, null);
            if (m_ActiveMachine != null && fileExplorerControl.GetSelectedDirectoryPath() != null)
            {
                saveAsDialog.Databind(replica, filename);
                saveAsDialog.Location = DialogLocation();
                if (saveAsDialog.ShowDialog(this) == DialogResult.OK)
                {
                    ThreadPool.QueueUserWorkItem(obj =>
                    {
                      try
                        {
                            SetBusyCursor(true);
                            m_controller.SaveFileAs(saveAsDialog.FilenameFullPath, GetFileText(), replica);
                            // The dialog may return an existing file object; otherwise one is
                            // built from the chosen full path.
                            DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator.IFile newFile = saveAsDialog.File;
                            if (newFile == null)
                            {
                                newFile = replica.CreateFileObject(saveAsDialog.FilenameFullPath);
                            }
                            // The old file is cleared, unsubscribing its change handler, and the
                            // new one is loaded as a robot file, so further saves go to the new
                            // path.
                            ClearCurrentFile();
                            LoadFile(newFile);
                            fileExplorerControl.ReloadSelected();
                            // Subscribed after LoadFile because LoadFile is what sets
                            // m_currentFile to the new file.
                            m_currentFile.FileChanged += m_currentFile_FileChanged;
                            SetBusyCursor(false);
                        }
                        catch (Exception)
                        {
                            Logger.Operator.LogErrorMessage(true, Plugin.Name, "Failed to save file - {0}", CurrentFile != null ? CurrentFile.Name : "null");
                        }
                    });
                }
            }
            else
            {
                MessageBox.Show(Translation.GetString("Please select folder"), Translation.GetString("Could not save file"));
            }
        }

        /// <summary>
        /// Asks about unsaved changes first; if the user keeps the current file nothing changes.
        /// </summary>
        private void tsbTextEditorNewFile_Click(object sender, EventArgs e)
        {
            if (AllowToCloseFile())
            {
                CreateNewFile();
            }
        }

        /// <summary>
        /// State NewFile is set before SetText, and SetText leaves the panel as it is for empty
        /// text, so the panel is shown here. EnableTextEditorSaveAndReload(false) then recomputes
        /// the save buttons: with state NewFile only Save As to PC, plus Save As to robot when the
        /// machine allows it, are enabled.
        /// </summary>
        private void CreateNewFile()
        {
            ClearCurrentFile();
            SetPanelVisible(false);
            _fileLoadedState = FileLoadedState.NewFile;
            SetText(string.Empty, null);
            lblFileName.Text = _newFilename;
            ShowTextEditorPanel();
            EnableAllTextEditorButtons(true);
            EnableTextEditorSaveAndReload(false);
        }

        /// <summary>
        /// Resets the editor to new content: type back to Text, error list hidden and emptied,
        /// originalText and the editor text replaced, modified flag cleared. The change handlers
        /// are detached meanwhile so the replacement neither refreshes undo/redo nor enables
        /// saving.
        /// </summary>
        void SetText(string text, string fileName)
        {
            _textType = TextType.Text;
            HideErrorList();
            _errorList.SetDataSource(null);
            m_scintillaTextEditor.TextChanged -= scintillaTextEditor_TextChanged;
            m_scintillaTextEditor.ModifiedChanged -= scintillaTextEditor_ModifiedChanged;
            originalText = text;
            m_scintillaTextEditor.SetText(text);
            SetModifiedFalse();
            if (string.IsNullOrWhiteSpace(fileName) == false)
            {
                m_scintillaTextEditor.SetLanguageByFileName(fileName);

                // Extension checks ignore case: main.MOD and user.sys select Rapid and a.CFG
                // selects IpsCfg, and both show the error list and the check syntax button. Other
                // extensions keep Text with the list hidden.
                if (Path.GetExtension(fileName).Equals(".cfg", StringComparison.OrdinalIgnoreCase))
                {
                    ShowErrorList();
                    _textType = TextType.IpsCfg; 
                }
                else if(Path.GetExtension(fileName).Equals(".mod", StringComparison.OrdinalIgnoreCase) 
                     || Path.GetExtension(fileName).Equals(".sys", StringComparison.OrdinalIgnoreCase))
                {
                    ShowErrorList();
                    _textType = TextType.Rapid;   
                }
            }

            // For empty text the panel and buttons are left as they are; CreateNewFile shows them
            // itself.
            if (string.IsNullOrWhiteSpace(text) == false)
            {
                ShowTextEditorPanel();
                EnableAllTextEditorButtons(true);
            }
            // Re-attached last, after the modified flag was cleared, so only later edits reach
            // these handlers.
            m_scintillaTextEditor.TextChanged += scintillaTextEditor_TextChanged;
            m_scintillaTextEditor.ModifiedChanged += scintillaTextEditor_ModifiedChanged;
        }

        /// <summary>
        /// New folder: the target folder is read on the pool thread, the dialog runs on the UI
        /// thread through InvokeIfNeeded, and its result and path are copied into locals for the
        /// pool thread to act on. Cancel creates nothing.
        /// </summary>
        private void tsbNewFolder_Click(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(obj =>
                    {
                        SetBusyCursor(true); 
                        string folder = fileExplorerControl.GetSelectedDirectoryPath();
                        DialogResult result = DialogResult.Cancel;
                        string fullPath = null;
                        this.InvokeIfNeeded(() =>
                        {
                            SetBusyCursor(false); 
                            var dialog = new NewFolderForm(fileExplorerControl.GetSelectedReplica(), folder);
                            Translation.TranslateGUI(this.GetType().Assembly, dialog, null);
                            result = dialog.ShowDialog(this);
                            fullPath = dialog.GetFullPath();
                        });
                        
                        if(result == DialogResult.OK)
                        {
                            SetBusyCursor(true); 
                            // Created in the currently selected replica, then the tree is reloaded
                            // to show it.
                            m_controller.NewFolder(fileExplorerControl.GetSelectedReplica(), fullPath);
                            fileExplorerControl.ReloadSelected();
                            SetBusyCursor(false); 
                        }
                    });  

        }

        /// <summary>
        /// The confirmation names the open file, or nothing when none is open; the delete itself
        /// acts on the tree selection, on a pool thread.
        /// </summary>
        private void tsbDelete_Click(object sender, EventArgs e)
        {
            string msg = string.Format("{0}: {1}\r\n{2}", Translation.GetString("panel1.btnDelete"), m_currentFile != null ? m_currentFile.Name : "", Translation.GetString("Are you sure?"));
            string caption = Translation.GetString("You are about to delete a file/folder");

            if (MessageBox.Show(msg, caption, MessageBoxButtons.YesNo) == DialogResult.No)
            {
                return;
            }

            SetBusyCursor(true); 

            ThreadPool.QueueUserWorkItem(obj =>
            {
                IFile file = null;
                try
                {
                    // A failure to read the selection is logged and leaves file null, which skips
                    // the delete.
                    file = fileExplorerControl.GetSelectedFile();
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                }

                // Paths are compared case-insensitively by lowering both, so a copied /HOME/A.MOD
                // matches a selected /home/a.mod; the pending paste is dropped so it cannot refer
                // to a deleted file.
                if (file != null && m_fileCopy != null && file.Path.ToLower() == m_fileCopy.Path.ToLower())
                {
                    m_fileCopy = null;
                    m_replicaCopy = null;
                }
                if (file != null)
                {
                    m_controller.Delete(fileExplorerControl.GetSelectedIFileServiceInfo(), fileExplorerControl.GetSelectedReplica());
                }

                // Back on the UI thread: paste is disabled if the copy source was cleared, the
                // selection moves up to the parent, the tree is reloaded and the editor is
                // emptied.
                this.BeginInvokeCheckDisposed(() =>
                {
                    if (m_fileCopy == null)
                        EnablePaste(false);
                    fileExplorerControl.SelectedNode = fileExplorerControl.SelectedNode.Parent;
                    fileExplorerControl.ReloadSelected();
                    UnloadFile();
                    SetBusyCursor(false); 
                });
            });

           
        }

        /// <summary>
        /// Reloads on the UI thread and replaces any edits without a prompt.
        /// </summary>
        private void tsbTextEditorReloadFile_Click(object sender, EventArgs e)
        {
            LoadFile(CurrentFile);
        }
        
        /// <summary>
        /// Copy only remembers the selected file and replica; nothing is transferred until paste.
        /// If reading the selection throws, the previous copy source is kept.
        /// </summary>
        private void tsbCopyFile_Click(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(obj =>
            {
                SetBusyCursor(true); 
                try
                {
                    m_fileCopy = fileExplorerControl.GetSelectedFile();
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                }

                m_replicaCopy = fileExplorerControl.GetSelectedReplica();
                this.BeginInvokeCheckDisposed(() => { EnablePaste(true); SetBusyCursor(false); });
            });
            
        }

        /// <summary>
        /// Paste hands the remembered source and the current target replica and folder to the
        /// controller, then reloads the tree.
        /// </summary>
        private void tsbPasteFile_Click(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(obj =>
            { SetBusyCursor(true);  
              m_controller.Paste(m_fileCopy, m_replicaCopy, fileExplorerControl.GetSelectedReplica(), fileExplorerControl.GetSelectedDirectoryPath());
              fileExplorerControl.ReloadSelected();
              SetBusyCursor(false);  });     
        }
        
        /// <summary>
        /// Rename: the dialog runs on the UI thread and nothing happens if the full path is
        /// unchanged. Unsaved changes are settled before the rename, which runs on a pool thread;
        /// on failure the operator is told and the open file is left as it was.
        /// </summary>
        private void tsbRename_Click(object sender, EventArgs e)
        {
            var oldFile = fileExplorerControl.GetSelectedFile();
            if (oldFile == null)
            {
                return;
            }

            var filename = oldFile.Name;
            var directory = fileExplorerControl.GetSelectedDirectoryPath();
            var replica = fileExplorerControl.GetSelectedReplica();
            var dialog = new RenameDialog(replica, directory, filename);
            Translation.TranslateGUI(GetType().Assembly, dialog, null);

            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                if (dialog.GetFullPath() != oldFile.Path)
                {
                    if (AllowToCloseFile() == false)
                        return;
                    ThreadPool.QueueUserWorkItem(obj =>
                    {
                        SetBusyCursor(true); 
                        try
                        {
                            m_controller.Rename(oldFile, dialog.GetFullPath(), replica);
                        }
                        catch (Exception ex)
                        {
                            Logger.Operator.LogErrorMessage(Translation.GetString("PluginName.Generic Editor"), Translation.GetString("RenameFail"));
                            Logger.Internal.LogException(ex);
                            SetBusyCursor(false);
                            return;
                        }

                        // A pending paste of the old path is dropped, comparing paths
                        // case-insensitively.
                        if (oldFile != null && m_fileCopy != null && oldFile.Path.ToLower() == m_fileCopy.Path.ToLower())
                        {
                            m_fileCopy = null;
                            m_replicaCopy = null;
                        }
                        ClearCurrentFile();

                        // The renamed file is opened from its new path, and its change handler is
                        // subscribed after LoadFile makes it current.
                        IFile file = replica.CreateFileObject(dialog.GetFullPath());
                        LoadFile(file);
                        m_currentFile.FileChanged += m_currentFile_FileChanged;

                        this.BeginInvokeCheckDisposed(() =>
                        {
                            if (m_fileCopy == null)
                                EnablePaste(false);
                            // The renamed file has a node only once its folder is reloaded.
                            fileExplorerControl.ReloadSelected(() => fileExplorerControl.SetSelectedNode(m_currentFile));
                            EnableAllRobotButtons(false);
                            SetBusyCursor(false); 
                        });
                    });

                }

            }

        }


        /// <summary>
        /// Folder and machine nodes only enable new folder and paste, when a machine and a folder
        /// path exist. A file node first settles unsaved changes; if the user keeps the current
        /// file the selection is put back on its node, otherwise the old file is cleared and the
        /// new one read and loaded, possibly from temporary storage.
        /// </summary>
        void fileExplorerControl_AfterSelect(object sender, TreeViewEventArgs e)        
        {
            if (FileExplorerControl.IsFolderNode(fileExplorerControl.SelectedNode) || FileExplorerControl.IsMachineNode(fileExplorerControl.SelectedNode))
            {
                EnableAllRobotButtons(false);
                if (m_ActiveMachine != null && fileExplorerControl.GetSelectedDirectoryPath() != null)
                {
                    EnableNewFolderButtons(true);
                    EnablePaste(true);
                }
            }
            else
            {
                if (AllowToCloseFile())    //File will be reselected if File is not saved or user dont want to close file.
                {
                    EnableAllRobotButtons(false);
                    EnableDeleteButtons(true);
                    EnableNewFolderButtons(true);
                    ClearCurrentFile();
                    // May leave m_currentFile null when nothing is selected or the read fails; the
                    // else branch then hides the editor.
                    GetCurrentFile();
                    if (m_currentFile != null)
                    {
                        EnableCopyAndRenameButtons(true);
                        ShowTextEditorPanel();
                        EnableAllTextEditorButtons(true);
                        m_currentFile.FileChanged += m_currentFile_FileChanged;
                        
                        //Ask if temporaryFile should to be use
                        AskAndLoadFromTemporaryStorageFile();
                    }
                    else
                    {
                        EnableCopyAndRenameButtons(false);
                        HideTextEditorPanel();
                        EnableAllTextEditorButtons(false);
                    }
                }
                else
                    fileExplorerControl.SetSelectedNode(CurrentFile);
            }
        }

        /// <summary>
        /// Returns null unless the selected replica has a temporary-storage file at exactly the
        /// same path as the given file.
        /// </summary>
        ITempStorageFile FindTemporaryStorageFile(IFile file)
        {
            ITempStorageFile temporaryStorageFile = null;
            IReplica replica = fileExplorerControl.GetSelectedReplica();

            if (replica != null && file != null && replica.TempStorage.FileExists(file.Path))
            {
                temporaryStorageFile = replica.TempStorage.GetFile(file.Path);
            }
            
            return temporaryStorageFile;
        }

        /// <summary>
        /// Temporary-storage copy found for the current file; SaveFileRobot deletes it and sets
        /// this back to null after a successful save.
        /// </summary>
        ITempStorageFile _temporaryStorageFile;

        /// <summary>
        /// If the selected replica keeps a temporary copy at the current file's path, the user
        /// chooses between it and the machine copy; otherwise the machine copy loads.
        /// _temporaryStorageFile stays set after either answer, so a later robot save also deletes
        /// the temporary copy.
        /// </summary>
        void AskAndLoadFromTemporaryStorageFile()
        {
            _temporaryStorageFile = FindTemporaryStorageFile(m_currentFile);
            IReplica replica = fileExplorerControl.GetSelectedReplica();

            if (replica != null && replica.TempStorage.FileExists(m_currentFile.Path))
            {
                _temporaryStorageFile = replica.TempStorage.GetFile(m_currentFile.Path);
                
                if (_temporaryStorageFile != null)
                {
                    string msg = Translation.GetString("OfflineVersionExists_msg", "File named {0} has previously been edited locally while being offline (Temporary Storage), but was not saved to the machine.\n\nDescription for local file:\n\n{1}\n\nDo you want to use the local version ?");
                    string caption = Translation.GetString("OfflineVersionExists_caption", "A local unsaved version exist");

                    if (MessageBox.Show(string.Format(msg, m_currentFile, _temporaryStorageFile.Description), caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    {
                        // Loaded with save and reload enabled at once, so the local version can be
                        // written to the machine without editing it first.
                        LoadFile(_temporaryStorageFile, true);
                        Logger.Internal.LogMessage(Severity.Info, m_ActiveMachine.Name, "Loaded temporary storage file named: {0}",_temporaryStorageFile.Path);
                    }
                    else
                    {
                        LoadFile(m_currentFile);
                    }
                }
            }
            else
            {
                LoadFile(m_currentFile);
            }
        }

        /// <summary>
        /// Removes the change handler before dropping the reference, so a notice from the old file
        /// cannot reach the form, and resets the state to NoFile. The editor text and modified flag
        /// are not touched.
        /// </summary>
        void ClearCurrentFile()
        {
            if (m_currentFile != null)
                m_currentFile.FileChanged -= m_currentFile_FileChanged;
            m_currentFile = null;
            m_localFilePath = null;
            _fileLoadedState = FileLoadedState.NoFile;
        }

        /// <summary>
        /// Exceptions from reading the selection are logged and leave m_currentFile as it was;
        /// callers clear it first.
        /// </summary>
        void GetCurrentFile()
        {
            try
            {
                if (fileExplorerControl.SelectedNode != null)
                {
                    m_currentFile = fileExplorerControl.GetSelectedFile();
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// May be raised off the UI thread, so the banner is updated by posting. A deletion offers
        /// Close; any other change rereads the file through the controller and offers Reload only
        /// if the content differs from originalText.
        /// </summary>
        void m_currentFile_FileChanged(object sender, FileChangedEventArgs e)
        {
            if (e.FileChangeType == FileChangedType.Deleted)
            {
                this.BeginInvokeCheckDisposed(() =>
                {
                    SetPanelVisible(true);
                    string msg = string.Format(Translation.GetString("Current file named {0} has been deleted or renamed, do you want to close file?"), CurrentFile != null ? CurrentFile.Name : "");
                    btnReload.Visible = false;
                    btnClose.Visible = true;
                    lblReloadFile.Text = msg;
                });
            }
            else if (originalText != null && originalText.Equals(m_controller.LoadFile(CurrentFile)) == false)
            {
                this.BeginInvokeCheckDisposed(() =>
                {
                    SetPanelVisible(true);
                    btnReload.Visible = true;
                    btnClose.Visible = false;
                    string msg = string.Format(Translation.GetString("Current file named {0} has changed.Do you want to reload the file ?", 
                                                               "Current file named {0} has changed.\nDo you want to reload the file?"), 
                                                                CurrentFile != null ? CurrentFile.Name : "");
                    lblReloadFile.Text = msg;
                });
            }
        }

        /// <summary>
        /// Loads a robot file: sets it as current and the state to RobotFile at once, reads its
        /// text on the calling thread (a pool thread for reload, rename and Save As), then posts
        /// the display update. enableSave true turns save and reload on straight away, as for a
        /// temporary copy or an activated file. A null file is only logged.
        /// </summary>
        void LoadFile(IFile file, bool enableSave = false)
        {
            if (file == null)
            {
                Logger.Internal.LogInformationMessage("Generic editor", "File was null on load File");
            }
            if (file != null)
            {
                SetBusyCursor(true);
                m_currentFile = file;
                _fileLoadedState = FileLoadedState.RobotFile;
                var fileText = m_controller.LoadFile(file);
 
                this.BeginInvokeCheckDisposed(() =>
                {
                    // Collapses the change banner before showing the fresh text.
                    SetPanelVisible(false);
                    SetFileText(fileText, file.Name);
                    EnableTextEditorSaveAndReload(enableSave);
                    SetBusyCursor(false);
                });
            }
        }

        /// <summary>
        /// From a worker thread the text and header are posted together to the UI thread. For a
        /// local file the header shows the path as given.
        /// </summary>
        void SetFileText(string fileText, string fileName)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvokeCheckDisposed(() =>
                {
                    SetText(fileText, fileName);
                    lblFileName.Text = fileName;
                });
            }
            else
            {
                SetText(fileText, fileName);
                lblFileName.Text = fileName;
            }
        }
        

        /// <summary>
        /// Pushes the separator right so the text editor buttons start near the splitter: splitter
        /// distance minus five robot button widths plus 5. With the designer's distance of 275 and
        /// 23-pixel buttons the left margin is 275 - 115 + 5 = 165.
        /// </summary>
        private void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            separator.Margin = new Padding(splitContainer1.SplitterDistance
                                           - 5 * tsbRobotCopyFile.Width 
                                           + 5, 0, 0, 0);
        }

        /// <summary>
        /// Runs for every text change, keeping undo and redo in step with the editor's history.
        /// </summary>
        void scintillaTextEditor_TextChanged(object sender, EventArgs e)
        {
            SetUndoRedoButtonsState();
        }

        /// <summary>
        /// Modified is forced back to false when the text matches originalText again, so loading
        /// "A", typing to "AX" and undoing leaves the file unmodified. Otherwise save and reload
        /// are enabled only when a robot file is current; local files rely on the state-based save
        /// buttons.
        /// </summary>
        void scintillaTextEditor_ModifiedChanged(object sender, EventArgs e)
        {
            if (originalText == null || originalText.Equals(m_scintillaTextEditor.Text))
            {
                m_scintillaTextEditor.Modified = false;
            }
            else
            {
                EnableTextEditorSaveAndReload(CurrentFile != null);
            }
        }

        /// <summary>
        /// Reflects the editor's own tab setting in the menu check marks by calling the menu
        /// handlers, which also set UseTabs again to the same value.
        /// </summary>
        void scintillaTextEditor_FormatChanged(object sender, EventArgs e)
        {
            if (m_scintillaTextEditor.UseTabs)
            {
                tsbTextEditorUseTabs_Clicked(this, null);
            }
            else
            {
                tsbTextEditorUseSpace_Clicked(this, null);
            }
        }

        /// <summary>
        /// Off the UI thread the change is queued, so a worker's busy-on and busy-off calls run on
        /// the UI thread in the order they were made.
        /// </summary>
        void SetBusyCursor(bool busy)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvokeCheckDisposed(() => { SetBusyCursor(busy); });
                return;
            }
            if (busy)
            {
                this.Cursor = Cursors.WaitCursor;
            }
            else
            {
                this.Cursor = Cursors.Default;
            }
        }
        void SetSaveButtonsState()
        {
            // Available when
            //  A file is loaded.
            //  Current machine
            tsbTextEditorSave.Enabled = false;
            tsbTextEditorSaveLocal.Enabled = false;
            tsbTextEditorSaveAs.Enabled = false;
            tsbTextEditorSaveAsLocal.Enabled = false;

            // Save As to robot needs a machine with a controller, an IPS or any IMC server, and
            // something loaded. Save to robot follows a robot file and Save to PC a local file. A
            // new file on a machine with a controller thus enables both Save As buttons and
            // neither Save.
            if (m_ActiveMachine != null)
            {
                if (m_ActiveMachine.Controller != null ||
                    m_ActiveMachine.IPS != null ||
                    (m_ActiveMachine.Servers != null 
                      && m_ActiveMachine.Servers.Where(x => x.ServerType == DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.ServerTypes.IMC).Any()))
                {
                    if (_fileLoadedState > FileLoadedState.NoFile)
                        tsbTextEditorSaveAs.Enabled = true;
                }
            }

            if (_fileLoadedState > FileLoadedState.NoFile)
                tsbTextEditorSaveAsLocal.Enabled = true;
            
            if (_fileLoadedState == FileLoadedState.RobotFile)
                tsbTextEditorSave.Enabled = true;
            else if (_fileLoadedState == FileLoadedState.LocalFile)
                tsbTextEditorSaveLocal.Enabled = true;
        }

        void SetUndoRedoButtonsState()
        {
            // With nothing loaded, undo and redo stay off even if the editor still holds history.
            if (_fileLoadedState == FileLoadedState.NoFile)
            {
                tsbTextEditorUndo.Enabled = false;
                tsbTextEditorRedo.Enabled = false;
            }
            else
            {
                tsbTextEditorUndo.Enabled = m_scintillaTextEditor.UndoRedo.CanUndo;
                tsbTextEditorRedo.Enabled = m_scintillaTextEditor.UndoRedo.CanRedo;
            }
        }

        /// <summary>
        /// Delegate shapes for the Invoke and BeginInvoke calls that do not use lambdas.
        /// </summary>
        delegate string GetFileTextDelegate();
        delegate void InvokeMethodDelegate();
        delegate void UpdateToolstripDelegate(bool value);
        /// <summary>
        /// Toolbar buttons and context menu items are kept in step; called from a worker thread,
        /// the method queues itself on the toolbar.
        /// </summary>
        void EnableCopyAndRenameButtons(bool enable)
        {
            if (toolStrip1.InvokeRequired)
            {
                toolStrip1.BeginInvoke(new UpdateToolstripDelegate(EnableCopyAndRenameButtons), new object[] { enable });
                return;
            }
            tsbRobotCopyFile.Enabled = enable;
            tsbRobotRename.Enabled = enable;
            mnuCopy.Enabled = enable;
            mnuRename.Enabled = enable;
        }

        void EnableNewFolderButtons(bool enable)
        {
            if (toolStrip1.InvokeRequired)
            {
                toolStrip1.BeginInvokeCheckDisposed(() => { EnableNewFolderButtons(enable); });
                return;
            }
            tsbRobotNewFolder.Enabled = enable;
            mnuNewFolder.Enabled = enable;
        }

        void EnableDeleteButtons(bool enable)
        {
            if (toolStrip1.InvokeRequired)
            {
                toolStrip1.BeginInvokeCheckDisposed(() => { EnableDeleteButtons(enable); });
                return;
            }
            tsbRobotDelete.Enabled = enable;
            mnuDelete.Enabled = enable;
        }

        /// <summary>
        /// The argument drives only the reload button and the tree's auto refresh, which is
        /// switched off while save and reload are enabled; the save buttons are recomputed from the
        /// state instead.
        /// </summary>
        void EnableTextEditorSaveAndReload(bool enable)
        {
            if (toolStrip1.InvokeRequired)
            {
                toolStrip1.BeginInvoke(new UpdateToolstripDelegate(EnableTextEditorSaveAndReload), new object[] { enable });
                return;
            }
            SetSaveButtonsState();
            SetUndoRedoButtonsState();
            tsbTextEditorReloadFile.Enabled = enable;
            fileExplorerControl.AutoRefreshTree = !enable;
        }

        void EnableTextEditorDocumentButtons(bool enable)
        {
            if (toolStrip1.InvokeRequired)
            {
                toolStrip1.BeginInvokeCheckDisposed(() => { EnableTextEditorDocumentButtons(enable); });
                return;
            }
            tsbTextEditorFormatSettings.Enabled = enable;
            tsbTextEditorFormat.Enabled = enable;
            tsbTextEditorFind.Enabled = enable;
        }

        /// <summary>
        /// Used when a file is opened or closed; through EnableTextEditorSaveAndReload it also
        /// recomputes save and undo state.
        /// </summary>
        void EnableAllTextEditorButtons(bool enable)
        {
            EnableTextEditorSaveAndReload(enable);
            EnableTextEditorDocumentButtons(enable);
        }

        /// <summary>
        /// Paste is handled separately by EnablePaste, because it depends on a copied file rather
        /// than on the selection.
        /// </summary>
        void EnableAllRobotButtons(bool enable)
        {
            EnableDeleteButtons(enable);
            EnableNewFolderButtons(enable);
            EnableCopyAndRenameButtons(enable);
        }

        void EnablePaste(bool value)
        {
            if (toolStrip1.InvokeRequired)
            {
                toolStrip1.BeginInvokeCheckDisposed(() => { EnablePaste(value); });
                return;
            }
            // Paste is forced off while nothing has been copied, so callers may pass true whenever
            // the location allows it.
            if (m_fileCopy == null)
                value = false;
            tsbRobotPasteFile.Enabled = value;
            mnuPast.Enabled = value;
        }

        /// <summary>
        /// Reloads on a pool thread; LoadFile reads the file there and collapses the banner on the
        /// UI thread.
        /// </summary>
        private void btnReload_Click(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(obj => { LoadFile(m_currentFile);});   
        }

        /// <summary>
        /// Only collapses the banner; the editor keeps its text and the file stays open.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            SetPanelVisible(false);
        }

        private void tsbTextEditorSaveLocal_Click(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(obj => { SaveFileLocal();});
        }

        /// <summary>
        /// File is saved to local disk, if file have been loaded local.
        /// </summary>
        void SaveFileLocal()
        {
            // originalText is set to the text being written; the modified flag is cleared only if
            // the controller reports success.
            SetBusyCursor(true);
            originalText = GetFileText();
            if (m_controller.SaveFileToLocalDisk(m_localFilePath, GetFileText()))
            {
                SetModifiedFalse();
            }
            SetBusyCursor(false); 
        }

        /// <summary>
        /// Save As to PC: the filter is built from the header's extension and, after a successful
        /// write, the new file is reopened as the local file so later saves go there. For a header
        /// of main.mod the filter is MOD (*.mod)|*.mod|(*.*)|*.*.
        /// </summary>
        private void tsbTextEditorSaveAsLocal_Click(object sender, EventArgs e)
        {
            string fileExtension = null; ;
            try
            {
                fileExtension = Path.GetExtension(lblFileName.Text);
                if(fileExtension.Length>0)
                    fileExtension = fileExtension.Substring(1);
            }
            catch { }

            string filter = fileExtension != null ? string.Format("{0} (*.{1})|*.{1}|(*.*)|*.*", fileExtension.ToUpper(), fileExtension.ToLower()) : "(*.*)|*.*";
            var saveDialog = new SaveFileDialog();
            saveDialog.FileName = lblFileName.Text;
            saveDialog.Filter = filter;
            
            if (saveDialog.ShowDialog(this) == DialogResult.OK)
            {
                // Read on the UI thread before queuing, so the worker does not touch the editor.
                var text = m_scintillaTextEditor.Text;
                ThreadPool.QueueUserWorkItem(obj => {

                    SetBusyCursor(true); 
                    bool saved = m_controller.SaveFileToLocalDisk(saveDialog.FileName, text);
                    SetBusyCursor(false); 
                    if (saved)
                    {
                        // OpenLocal runs on the pool thread here; SetFileText posts the display
                        // part.
                        OpenLocal(saveDialog.FileName);
                    }
                });
            }
        }

        /// <summary>
        /// Ctrl+O also lands here. The file dialog opens only once unsaved changes are settled.
        /// </summary>
        private void tsbTextEditorOpenFileLocal_Click(object sender, EventArgs e)
        {
            if (AllowToCloseFile())
            {
                OpenFileDialog fileDialog = new OpenFileDialog();
                if (fileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    OpenLocal(fileDialog.FileName);
                }
            }
        }

        /// <summary>
        /// Clears the old file, reads the new one through the controller and shows it, then records
        /// the path and state LocalFile. The state must be set before
        /// EnableTextEditorSaveAndReload, which recomputes the buttons so Save to PC and Save As to
        /// PC come on and the robot Save goes off.
        /// </summary>
        void OpenLocal(string filePath)
        {
            SetBusyCursor(true); 
            ClearCurrentFile();
            var fileText = m_controller.LoadFileFromLocalDisk(filePath);
            SetFileText(fileText, filePath);
            m_localFilePath = filePath;
            _fileLoadedState = FileLoadedState.LocalFile;
            EnableTextEditorSaveAndReload(false);
            SetBusyCursor(false); 
        }

        /// <summary>
        /// Opens the local file in an editor window of its own beside the plug-in; closing it asks
        /// about unsaved changes as the plug-in does (FormClosing).
        /// </summary>
        void OpenInNewWindow(string filePath)
        {
            // Each window is a separate MainForm sharing only the Plugin, so its file and state
            // are independent of this one.
            var window = new MainForm { Plugin = Plugin, Text = Path.GetFileName(filePath) };
            window.Show();
            window.OpenLocal(filePath);
        }

        /// <summary>
        /// Where a dialog of the editor opens: a quarter in from the top left of the plug-in.
        /// </summary>
        System.Drawing.Point DialogLocation()
        {
            // Width and Height are the plug-in's outer size, used as client coordinates; for 1000
            // by 700 the dialog opens at client point (250, 175), converted to screen.
            return PointToScreen(new System.Drawing.Point(Width / 4, Height / 4));
        }

        private void tsbTextEditorOpenFileLocalNewWindow_Click(object sender, EventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Title = Translation.GetString("OpenFileDialogInNewWindowTitle", "Open file in new window");
            if (fileDialog.ShowDialog(this) == DialogResult.OK)
            {
               OpenInNewWindow(fileDialog.FileName);
            }
        }

        /// <summary>
        /// Keys reaching the plug-in through the host are handled without falling back to the base
        /// class, so an unhandled key returns false to the host.
        /// </summary>
        protected override bool OnProcessCommandKey(ref Message msg, Keys keyData)
        {
            return ProcessCommandKey(ref msg, keyData, false);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return ProcessCommandKey(ref msg, keyData, true);
        }

        bool ProcessCommandKey(ref Message msg, Keys keyData, bool callBase )
        {
            switch (keyData)
            {
                // Ctrl+O, Ctrl+Alt+O and Ctrl+S are always consumed, even when the toolbar is
                // disabled, so the editor never receives them; the action itself runs only if the
                // toolbar is enabled.
                case Keys.Control | Keys.O:
                    if (toolStrip1.Enabled)
                        tsbTextEditorOpenFileLocal_Click(this, null);
                    return true;

                case Keys.Control | Keys.Alt | Keys.O:
                    if (toolStrip1.Enabled && tsbTextEditorOpenFileLocalNewWindow.Visible)
                        tsbTextEditorOpenFileLocalNewWindow_Click(this, null);
                    return true;

                // Ctrl+S saves the way the state allows: a robot file to the machine, a local file
                // to disk; a new file is not saved.
                case Keys.Control | Keys.S:
                    if (toolStrip1.Enabled && _fileLoadedState == FileLoadedState.RobotFile)
                    {
                        tsbTextEditorSave_Click(this, null);
                    }
                    else if (toolStrip1.Enabled && _fileLoadedState == FileLoadedState.LocalFile)
                    {
                        tsbTextEditorSaveLocal_Click(this, null);
                    }
                    return true;

                    default:
                    if (callBase == false)
                        return false; 
                    return base.ProcessCmdKey(ref msg, keyData);
            }
        }

        private void tsbTextEditorUndo_Click(object sender, EventArgs e)
        {
            m_scintillaTextEditor.UndoRedo.Undo();
        }

        private void tsbTextEditorRedo_Click(object sender, EventArgs e)
        {
            m_scintillaTextEditor.UndoRedo.Redo();
        }

        /// <summary>
        /// Close in the deleted-file banner turns the editor buttons off and collapses the banner;
        /// the text stays on screen.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            EnableAllTextEditorButtons(false);
            SetPanelVisible(false);
        }
        
        /// <summary>
        /// 32 pixels shows only the file name header, which is 31 high; 99 also uncovers the
        /// message at 35 and the buttons at 69.
        /// </summary>
        void SetPanelVisible(bool show)
        {
            if (show)
            {
                pnlRightTop.Height = 99;
            }
            else
            {
                pnlRightTop.Height = 32;
            }
        }

        private void tsbTextEditorFormat_Click(object sender, EventArgs e)
        {
            m_scintillaTextEditor.AutoFormat();
        }

        private void tsbTextEditorFind_Click(object sender, EventArgs e)
        {
            m_scintillaTextEditor.ShowFindAndReplaceDialog();
        }

        private void tsbTextEditorUseTabs_Clicked(object sender, EventArgs e)
        {
            tsbTextEditorUseTabs.Image = Resources.Check48;
            tsbTextEditorUseSpace.Image = null;
            m_scintillaTextEditor.UseTabs = true;
        }

        private void tsbTextEditorUseSpace_Clicked(object sender, EventArgs e)
        {
            tsbTextEditorUseSpace.Image = Resources.Check48;
            tsbTextEditorUseTabs.Image = null;
            m_scintillaTextEditor.UseTabs = false;
        }

        /// <summary>
        /// Check syntax: earlier marks are cleared, then the parser chosen by _textType runs on the
        /// editor text. Rapid text first awaits loading the default definitions and configures
        /// messages for an offline symbol table. Each result becomes a row in the error list, and
        /// rows with severity 1 also mark their line in the editor.
        /// </summary>
        private async void tsbTextEditorParse_Click(object sender, EventArgs e)
        {
            m_scintillaTextEditor.ClearErrors();

            IEnumerable<ErrorMessage> errorMessages = null;

            if (_textType == TextType.IpsCfg)
            {
                errorMessages = AntlrIpsParser.Parse(m_scintillaTextEditor.Text);
            }
            else if (_textType == TextType.Rapid)
            {
              await Dravevio.Robotics.Parsers.Rapid.AntlrRapidParser.LoadDefault();

               AntlrRapidParser.ConfigureErrorMessagesForOfflineSymbolTable();
               errorMessages = AntlrRapidParser.Parse(m_scintillaTextEditor.Text, "N/a", null);
            }

            var errors = new ObservableCollection<ErrorMessageVm>();
            // No messages, or a type with no parser, gives a single row carrying the translated
            // success text.
            if (errorMessages == null || errorMessages.Count() == 0)
            {
                //Syntax ok
                errors.Add(new ErrorMessageVm(new ErrorMessage("", "", Translation.GetString("textId1"), 1, 1, 5)));
            }
            else
            {
                //Syntax error
                foreach (var msg in errorMessages.Select(d => new ErrorMessageVm(d)))
                {
                    errors.Add(msg);
                    if (msg.Severity == 1)
                    {
                        m_scintillaTextEditor.SyntaxError(msg.Line);
                    }
                }
            }
            // Replaces the list's rows; SetText empties it again when another file is loaded.
            _errorList.SetDataSource(errors);
        }

        /// <summary>
        /// Only positive line numbers are navigated; other rows leave the caret where it is.
        /// </summary>
        void _errorList_ErrorSelected(object sender, ErrorListClickEventArgs e)
        {
            if (e.Error != null && e.Error.Line > 0)
            {
                m_scintillaTextEditor.GoToLine(e.Error.Line);
            }
        }

        /// <summary>
        /// Besides the designer components, the toolbar given to the host as the plug-in menu is
        /// disposed here, and the selector and error list handlers are removed so those objects
        /// stop calling into this form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (toolStrip1 != null)
                {
                    toolStrip1.Dispose();
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }

            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Dispose();
            }

            if(m_MachineSelector != null)
            {
                m_MachineSelector.SelectedChangedEvent -= m_MachineSelector_SelectedMachineChangedEvent;
            }

            if (_errorList != null)
            {
                _errorList.ErrorSelected -= _errorList_ErrorSelected;
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.fileExplorerControl = new DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileExplorerControl();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.splitMainView = new System.Windows.Forms.SplitContainer();
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.pnlRightTop = new System.Windows.Forms.Panel();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnReload = new System.Windows.Forms.Button();
            this.lblReloadFile = new System.Windows.Forms.Label();
            this.lblFileName = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.separator = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.lblRobot = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.lblPc = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuNewFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuRename = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuPast = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbRobotNewFolder = new System.Windows.Forms.ToolStripButton();
            this.tsbRobotDelete = new System.Windows.Forms.ToolStripButton();
            this.tsbRobotRename = new System.Windows.Forms.ToolStripButton();
            this.tsbRobotCopyFile = new System.Windows.Forms.ToolStripButton();
            this.tsbRobotPasteFile = new System.Windows.Forms.ToolStripButton();
            this.tsbTextEditorNewFile = new System.Windows.Forms.ToolStripButton();
            this.tsbTextEditorSave = new System.Windows.Forms.ToolStripButton();
            this.tsbTextEditorSaveAs = new System.Windows.Forms.ToolStripButton();
            this.tsbTextEditorOpenFileLocal = new System.Windows.Forms.ToolStripButton();
            this.tsbTextEditorOpenFileLocalNewWindow = new System.Windows.Forms.ToolStripButton();
            this.tsbTextEditorSaveLocal = new System.Windows.Forms.ToolStripButton();
            this.tsbTextEditorSaveAsLocal = new System.Windows.Forms.ToolStripButton();
            this.tsbTextEditorUndo = new System.Windows.Forms.ToolStripButton();
            this.tsbTextEditorRedo = new System.Windows.Forms.ToolStripButton();
            this.tsbTextEditorFind = new System.Windows.Forms.ToolStripButton();
            this.tsbTextEditorFormatSettings = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsbTextEditorUseTabs = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbTextEditorUseSpace = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbTextEditorFormat = new System.Windows.Forms.ToolStripButton();
            this.tsbTextEditorParse = new System.Windows.Forms.ToolStripButton();
            this.tsbTextEditorReloadFile = new System.Windows.Forms.ToolStripButton();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.contextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitMainView)).BeginInit();
            this.splitMainView.Panel2.SuspendLayout();
            this.splitMainView.SuspendLayout();
            this.pnlRightTop.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(8, 33);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.fileExplorerControl);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.splitMainView);
            this.splitContainer1.Size = new System.Drawing.Size(1000, 693);
            this.splitContainer1.SplitterDistance = 275;
            this.splitContainer1.TabIndex = 0;
            this.splitContainer1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer1_SplitterMoved);
            // 
            // fileExplorerControl
            // 
            this.fileExplorerControl.AutoRefreshTree = true;
            this.fileExplorerControl.ContextMenuStrip = this.contextMenuStrip;
            this.fileExplorerControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fileExplorerControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F);
            this.fileExplorerControl.ImageIndex = 0;
            this.fileExplorerControl.Location = new System.Drawing.Point(0, 0);
            this.fileExplorerControl.Name = "fileExplorerControl";
            this.fileExplorerControl.SelectedImageIndex = 0;
            this.fileExplorerControl.Size = new System.Drawing.Size(275, 693);
            this.fileExplorerControl.TabIndex = 0;
            this.fileExplorerControl.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.fileExplorerControl_AfterSelect);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuNewFolder,
            this.mnuDelete,
            this.mnuRename,
            this.mnuCopy,
            this.mnuPast});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(139, 114);
            // 
            // splitMainView
            // 
            this.splitMainView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitMainView.Location = new System.Drawing.Point(0, 0);
            this.splitMainView.Name = "splitMainView";
            this.splitMainView.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitMainView.Panel2
            // 
            this.splitMainView.Panel2.Controls.Add(this.elementHost1);
            this.splitMainView.Size = new System.Drawing.Size(721, 693);
            this.splitMainView.SplitterDistance = 550;
            this.splitMainView.TabIndex = 0;
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(721, 139);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "errorListHost";
            this.elementHost1.Child = null;
            // 
            // pnlRightTop
            // 
            this.pnlRightTop.Controls.Add(this.btnClose);
            this.pnlRightTop.Controls.Add(this.btnCancel);
            this.pnlRightTop.Controls.Add(this.btnReload);
            this.pnlRightTop.Controls.Add(this.lblReloadFile);
            this.pnlRightTop.Controls.Add(this.lblFileName);
            this.pnlRightTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlRightTop.Location = new System.Drawing.Point(0, 0);
            this.pnlRightTop.Name = "pnlRightTop";
            this.pnlRightTop.Size = new System.Drawing.Size(721, 32);
            this.pnlRightTop.TabIndex = 1;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Location = new System.Drawing.Point(550, 69);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 8;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Visible = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(631, 69);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnReload
            // 
            this.btnReload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnReload.Location = new System.Drawing.Point(550, 69);
            this.btnReload.Name = "btnReload";
            this.btnReload.Size = new System.Drawing.Size(75, 23);
            this.btnReload.TabIndex = 6;
            this.btnReload.Text = "Reload";
            this.btnReload.UseVisualStyleBackColor = true;
            this.btnReload.Click += new System.EventHandler(this.btnReload_Click);
            // 
            // lblReloadFile
            // 
            this.lblReloadFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F);
            this.lblReloadFile.Location = new System.Drawing.Point(4, 35);
            this.lblReloadFile.Name = "lblReloadFile";
            this.lblReloadFile.Size = new System.Drawing.Size(712, 32);
            this.lblReloadFile.TabIndex = 5;
            this.lblReloadFile.Text = "There should be some informative text in this box\\n ggg";
            // 
            // lblFileName
            // 
            this.lblFileName.BackColor = System.Drawing.SystemColors.ControlDark;
            this.lblFileName.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblFileName.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFileName.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.lblFileName.Location = new System.Drawing.Point(0, 0);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new System.Drawing.Size(721, 31);
            this.lblFileName.TabIndex = 4;
            this.lblFileName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "FileServer");
            this.imageList1.Images.SetKeyName(1, "Folder");
            this.imageList1.Images.SetKeyName(2, "Cell");
            this.imageList1.Images.SetKeyName(3, "File");
            this.imageList1.Images.SetKeyName(4, "Ips");
            this.imageList1.Images.SetKeyName(5, "Controller");
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbRobotNewFolder,
            this.tsbRobotDelete,
            this.tsbRobotRename,
            this.tsbRobotCopyFile,
            this.tsbRobotPasteFile,
            this.toolStripSeparator4,
            this.separator,
            this.tsbTextEditorNewFile,
            this.toolStripSeparator5,
            this.lblRobot,
            this.tsbTextEditorSave,
            this.tsbTextEditorSaveAs,
            this.toolStripSeparator6,
            this.lblPc,
            this.tsbTextEditorOpenFileLocal,
            this.tsbTextEditorOpenFileLocalNewWindow,
            this.tsbTextEditorSaveLocal,
            this.tsbTextEditorSaveAsLocal,
            this.toolStripSeparator7,
            this.tsbTextEditorUndo,
            this.tsbTextEditorRedo,
            this.toolStripSeparator1,
            this.tsbTextEditorFind,
            this.toolStripSeparator2,
            this.tsbTextEditorFormatSettings,
            this.tsbTextEditorFormat,
            this.toolStripSeparator3,
            this.tsbTextEditorParse,
            this.tsbTextEditorReloadFile});
            this.toolStrip1.Location = new System.Drawing.Point(8, 8);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1000, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // separator
            // 
            this.separator.Name = "separator";
            this.separator.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
            // 
            // lblRobot
            // 
            this.lblRobot.Name = "lblRobot";
            this.lblRobot.Size = new System.Drawing.Size(42, 22);
            this.lblRobot.Text = "Robot:";
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
            // 
            // lblPc
            // 
            this.lblPc.Name = "lblPc";
            this.lblPc.Size = new System.Drawing.Size(25, 22);
            this.lblPc.Text = "PC:";
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Padding = new System.Windows.Forms.Padding(25, 0, 0, 0);
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // mnuNewFolder
            // 
            this.mnuNewFolder.Image = ((System.Drawing.Image)(resources.GetObject("mnuNewFolder.Image")));
            this.mnuNewFolder.Name = "mnuNewFolder";
            this.mnuNewFolder.Size = new System.Drawing.Size(138, 22);
            this.mnuNewFolder.Text = "New folder";
            this.mnuNewFolder.Click += new System.EventHandler(this.tsbNewFolder_Click);
            // 
            // mnuDelete
            // 
            this.mnuDelete.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.delete;
            this.mnuDelete.Name = "mnuDelete";
            this.mnuDelete.Size = new System.Drawing.Size(138, 22);
            this.mnuDelete.Text = "Delete File";
            this.mnuDelete.Click += new System.EventHandler(this.tsbDelete_Click);
            // 
            // mnuRename
            // 
            this.mnuRename.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.rename;
            this.mnuRename.Name = "mnuRename";
            this.mnuRename.Size = new System.Drawing.Size(138, 22);
            this.mnuRename.Text = "Rename File";
            this.mnuRename.Click += new System.EventHandler(this.tsbRename_Click);
            // 
            // mnuCopy
            // 
            this.mnuCopy.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.copy;
            this.mnuCopy.Name = "mnuCopy";
            this.mnuCopy.Size = new System.Drawing.Size(138, 22);
            this.mnuCopy.Text = "Copy File";
            this.mnuCopy.Click += new System.EventHandler(this.tsbCopyFile_Click);
            // 
            // mnuPast
            // 
            this.mnuPast.Enabled = false;
            this.mnuPast.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.paste;
            this.mnuPast.Name = "mnuPast";
            this.mnuPast.Size = new System.Drawing.Size(138, 22);
            this.mnuPast.Text = "Paste File";
            this.mnuPast.Click += new System.EventHandler(this.tsbPasteFile_Click);
            // 
            // tsbRobotNewFolder
            // 
            this.tsbRobotNewFolder.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRobotNewFolder.Enabled = false;
            this.tsbRobotNewFolder.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.folder_new;
            this.tsbRobotNewFolder.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbRobotNewFolder.Name = "tsbRobotNewFolder";
            this.tsbRobotNewFolder.Size = new System.Drawing.Size(23, 22);
            this.tsbRobotNewFolder.Text = "New folder...";
            this.tsbRobotNewFolder.ToolTipText = "New Folder...";
            this.tsbRobotNewFolder.Click += new System.EventHandler(this.tsbNewFolder_Click);
            // 
            // tsbRobotDelete
            // 
            this.tsbRobotDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRobotDelete.Enabled = false;
            this.tsbRobotDelete.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.delete;
            this.tsbRobotDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbRobotDelete.Name = "tsbRobotDelete";
            this.tsbRobotDelete.Size = new System.Drawing.Size(23, 22);
            this.tsbRobotDelete.Text = "Delete...";
            this.tsbRobotDelete.ToolTipText = "Delete...";
            this.tsbRobotDelete.Click += new System.EventHandler(this.tsbDelete_Click);
            // 
            // tsbRobotRename
            // 
            this.tsbRobotRename.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRobotRename.Enabled = false;
            this.tsbRobotRename.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.rename;
            this.tsbRobotRename.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbRobotRename.Name = "tsbRobotRename";
            this.tsbRobotRename.Size = new System.Drawing.Size(23, 22);
            this.tsbRobotRename.Text = "Rename...";
            this.tsbRobotRename.Click += new System.EventHandler(this.tsbRename_Click);
            // 
            // tsbRobotCopyFile
            // 
            this.tsbRobotCopyFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRobotCopyFile.Enabled = false;
            this.tsbRobotCopyFile.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.copy;
            this.tsbRobotCopyFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbRobotCopyFile.Name = "tsbRobotCopyFile";
            this.tsbRobotCopyFile.Size = new System.Drawing.Size(23, 22);
            this.tsbRobotCopyFile.Text = "Copy file";
            this.tsbRobotCopyFile.Click += new System.EventHandler(this.tsbCopyFile_Click);
            // 
            // tsbRobotPasteFile
            // 
            this.tsbRobotPasteFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRobotPasteFile.Enabled = false;
            this.tsbRobotPasteFile.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.paste;
            this.tsbRobotPasteFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbRobotPasteFile.Name = "tsbRobotPasteFile";
            this.tsbRobotPasteFile.Size = new System.Drawing.Size(23, 22);
            this.tsbRobotPasteFile.Text = "Paste file";
            this.tsbRobotPasteFile.Click += new System.EventHandler(this.tsbPasteFile_Click);
            // 
            // tsbTextEditorNewFile
            // 
            this.tsbTextEditorNewFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbTextEditorNewFile.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.document_new;
            this.tsbTextEditorNewFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbTextEditorNewFile.Name = "tsbTextEditorNewFile";
            this.tsbTextEditorNewFile.Size = new System.Drawing.Size(23, 22);
            this.tsbTextEditorNewFile.Text = "New file";
            this.tsbTextEditorNewFile.Click += new System.EventHandler(this.tsbTextEditorNewFile_Click);
            // 
            // tsbTextEditorSave
            // 
            this.tsbTextEditorSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbTextEditorSave.Enabled = false;
            this.tsbTextEditorSave.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.saveRobot;
            this.tsbTextEditorSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbTextEditorSave.Name = "tsbTextEditorSave";
            this.tsbTextEditorSave.Size = new System.Drawing.Size(23, 22);
            this.tsbTextEditorSave.Text = "Save to robot";
            this.tsbTextEditorSave.Click += new System.EventHandler(this.tsbTextEditorSave_Click);
            // 
            // tsbTextEditorSaveAs
            // 
            this.tsbTextEditorSaveAs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbTextEditorSaveAs.Enabled = false;
            this.tsbTextEditorSaveAs.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.saveAsRobot;
            this.tsbTextEditorSaveAs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbTextEditorSaveAs.Name = "tsbTextEditorSaveAs";
            this.tsbTextEditorSaveAs.Size = new System.Drawing.Size(23, 22);
            this.tsbTextEditorSaveAs.Text = "Save As to robot";
            this.tsbTextEditorSaveAs.Click += new System.EventHandler(this.tsbTextEditorSaveAs_Click);
            // 
            // tsbTextEditorOpenFileLocal
            // 
            this.tsbTextEditorOpenFileLocal.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbTextEditorOpenFileLocal.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.open;
            this.tsbTextEditorOpenFileLocal.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbTextEditorOpenFileLocal.Name = "tsbTextEditorOpenFileLocal";
            this.tsbTextEditorOpenFileLocal.Size = new System.Drawing.Size(23, 22);
            this.tsbTextEditorOpenFileLocal.Text = "Open from PC";
            this.tsbTextEditorOpenFileLocal.Click += new System.EventHandler(this.tsbTextEditorOpenFileLocal_Click);
            // 
            // tsbTextEditorOpenFileLocalNewWindow
            // 
            this.tsbTextEditorOpenFileLocalNewWindow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbTextEditorOpenFileLocalNewWindow.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.openNewWindow;
            this.tsbTextEditorOpenFileLocalNewWindow.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbTextEditorOpenFileLocalNewWindow.Name = "tsbTextEditorOpenFileLocalNewWindow";
            this.tsbTextEditorOpenFileLocalNewWindow.Size = new System.Drawing.Size(23, 22);
            this.tsbTextEditorOpenFileLocalNewWindow.Text = "Open from PC in new window";
            this.tsbTextEditorOpenFileLocalNewWindow.Click += new System.EventHandler(this.tsbTextEditorOpenFileLocalNewWindow_Click);
            // 
            // tsbTextEditorSaveLocal
            // 
            this.tsbTextEditorSaveLocal.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbTextEditorSaveLocal.Enabled = false;
            this.tsbTextEditorSaveLocal.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.floppy_disk;
            this.tsbTextEditorSaveLocal.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbTextEditorSaveLocal.Name = "tsbTextEditorSaveLocal";
            this.tsbTextEditorSaveLocal.Size = new System.Drawing.Size(23, 22);
            this.tsbTextEditorSaveLocal.Text = "Save to PC";
            this.tsbTextEditorSaveLocal.Click += new System.EventHandler(this.tsbTextEditorSaveLocal_Click);
            // 
            // tsbTextEditorSaveAsLocal
            // 
            this.tsbTextEditorSaveAsLocal.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbTextEditorSaveAsLocal.Enabled = false;
            this.tsbTextEditorSaveAsLocal.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.SaveAs48;
            this.tsbTextEditorSaveAsLocal.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbTextEditorSaveAsLocal.Name = "tsbTextEditorSaveAsLocal";
            this.tsbTextEditorSaveAsLocal.Size = new System.Drawing.Size(23, 22);
            this.tsbTextEditorSaveAsLocal.Text = "Save As to PC";
            this.tsbTextEditorSaveAsLocal.Click += new System.EventHandler(this.tsbTextEditorSaveAsLocal_Click);
            // 
            // tsbTextEditorUndo
            // 
            this.tsbTextEditorUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbTextEditorUndo.Enabled = false;
            this.tsbTextEditorUndo.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.undo48;
            this.tsbTextEditorUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbTextEditorUndo.Name = "tsbTextEditorUndo";
            this.tsbTextEditorUndo.Size = new System.Drawing.Size(23, 22);
            this.tsbTextEditorUndo.Text = "Undo";
            this.tsbTextEditorUndo.Click += new System.EventHandler(this.tsbTextEditorUndo_Click);
            // 
            // tsbTextEditorRedo
            // 
            this.tsbTextEditorRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbTextEditorRedo.Enabled = false;
            this.tsbTextEditorRedo.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.redo48;
            this.tsbTextEditorRedo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbTextEditorRedo.Name = "tsbTextEditorRedo";
            this.tsbTextEditorRedo.Size = new System.Drawing.Size(23, 22);
            this.tsbTextEditorRedo.Text = "Redo";
            this.tsbTextEditorRedo.Click += new System.EventHandler(this.tsbTextEditorRedo_Click);
            // 
            // tsbTextEditorFind
            // 
            this.tsbTextEditorFind.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbTextEditorFind.Enabled = false;
            this.tsbTextEditorFind.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.text_find;
            this.tsbTextEditorFind.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbTextEditorFind.Name = "tsbTextEditorFind";
            this.tsbTextEditorFind.Size = new System.Drawing.Size(23, 22);
            this.tsbTextEditorFind.Text = "Find and replace";
            this.tsbTextEditorFind.Click += new System.EventHandler(this.tsbTextEditorFind_Click);
            // 
            // tsbTextEditorFormatSettings
            // 
            this.tsbTextEditorFormatSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbTextEditorFormatSettings.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbTextEditorUseTabs,
            this.tsbTextEditorUseSpace});
            this.tsbTextEditorFormatSettings.Enabled = false;
            this.tsbTextEditorFormatSettings.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.formatSettings;
            this.tsbTextEditorFormatSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbTextEditorFormatSettings.Name = "tsbTextEditorFormatSettings";
            this.tsbTextEditorFormatSettings.Size = new System.Drawing.Size(29, 22);
            this.tsbTextEditorFormatSettings.Text = "Formatting settings";
            // 
            // tsbTextEditorUseTabs
            // 
            this.tsbTextEditorUseTabs.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.Check48;
            this.tsbTextEditorUseTabs.Name = "tsbTextEditorUseTabs";
            this.tsbTextEditorUseTabs.Size = new System.Drawing.Size(127, 22);
            this.tsbTextEditorUseTabs.Text = "Use Tabs";
            this.tsbTextEditorUseTabs.Click += new System.EventHandler(this.tsbTextEditorUseTabs_Clicked);
            // 
            // tsbTextEditorUseSpace
            // 
            this.tsbTextEditorUseSpace.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.Check48;
            this.tsbTextEditorUseSpace.Name = "tsbTextEditorUseSpace";
            this.tsbTextEditorUseSpace.Size = new System.Drawing.Size(127, 22);
            this.tsbTextEditorUseSpace.Text = "Use Space";
            this.tsbTextEditorUseSpace.Click += new System.EventHandler(this.tsbTextEditorUseSpace_Clicked);
            // 
            // tsbTextEditorFormat
            // 
            this.tsbTextEditorFormat.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbTextEditorFormat.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.format2;
            this.tsbTextEditorFormat.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbTextEditorFormat.Name = "tsbTextEditorFormat";
            this.tsbTextEditorFormat.Size = new System.Drawing.Size(23, 22);
            this.tsbTextEditorFormat.Text = "Format document";
            this.tsbTextEditorFormat.Click += new System.EventHandler(this.tsbTextEditorFormat_Click);
            // 
            // tsbTextEditorParse
            // 
            this.tsbTextEditorParse.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbTextEditorParse.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.document_ok;
            this.tsbTextEditorParse.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbTextEditorParse.Name = "tsbTextEditorParse";
            this.tsbTextEditorParse.Size = new System.Drawing.Size(23, 22);
            this.tsbTextEditorParse.Text = "Check syntax";
            this.tsbTextEditorParse.Visible = false;
            this.tsbTextEditorParse.Click += new System.EventHandler(this.tsbTextEditorParse_Click);
            // 
            // tsbTextEditorReloadFile
            // 
            this.tsbTextEditorReloadFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbTextEditorReloadFile.Enabled = false;
            this.tsbTextEditorReloadFile.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor.Properties.Resources.refresh;
            this.tsbTextEditorReloadFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbTextEditorReloadFile.Name = "tsbTextEditorReloadFile";
            this.tsbTextEditorReloadFile.Size = new System.Drawing.Size(23, 22);
            this.tsbTextEditorReloadFile.Text = "Reload file";
            this.tsbTextEditorReloadFile.Visible = false;
            this.tsbTextEditorReloadFile.Click += new System.EventHandler(this.tsbTextEditorReloadFile_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1016, 734);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "MainForm";
            this.Padding = new System.Windows.Forms.Padding(8);
            this.Text = "Form1";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.contextMenuStrip.ResumeLayout(false);
            this.splitMainView.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitMainView)).EndInit();
            this.splitMainView.ResumeLayout(false);
            this.pnlRightTop.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Left pane holds the file tree; the right pane, with the editor and error list, is hidden
        /// while no file is open.
        /// </summary>
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Label lblFileName;
        private System.Windows.Forms.ImageList imageList1;
        /// <summary>
        /// Also given to the host as the plug-in menu; its Enabled flag, set from access rights,
        /// gates the shortcut keys.
        /// </summary>
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton tsbTextEditorSave;
        private System.Windows.Forms.ToolStripButton tsbTextEditorSaveAs;
        private System.Windows.Forms.ToolStripButton tsbTextEditorNewFile;
        private System.Windows.Forms.ToolStripButton tsbRobotNewFolder;
        private System.Windows.Forms.ToolStripButton tsbRobotDelete;
        /// <summary>
        /// Its Visible flag is false from the designer, and the code here changes only Enabled.
        /// </summary>
        private System.Windows.Forms.ToolStripButton tsbTextEditorReloadFile;
        private System.Windows.Forms.ToolStripButton tsbRobotCopyFile;
        private System.Windows.Forms.ToolStripButton tsbRobotPasteFile;
        /// <summary>
        /// Tree of machine files; its AfterSelect drives loading, and its selection supplies the
        /// replica and folder for the file operations.
        /// </summary>
        private FileExplorerControl fileExplorerControl;
        /// <summary>
        /// Its left margin is set by splitContainer1_SplitterMoved.
        /// </summary>
        private System.Windows.Forms.ToolStripSeparator separator;
        private System.Windows.Forms.ToolStripButton tsbRobotRename;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem mnuNewFolder;
        private System.Windows.Forms.ToolStripMenuItem mnuDelete;
        private System.Windows.Forms.ToolStripMenuItem mnuRename;
        private System.Windows.Forms.ToolStripMenuItem mnuCopy;
        /// <summary>
        /// Context menu twin of tsbRobotPasteFile; EnablePaste sets both.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem mnuPast;
        /// <summary>
        /// Header strip whose height SetPanelVisible toggles to reveal the change banner.
        /// </summary>
        private System.Windows.Forms.Panel pnlRightTop;
        private System.Windows.Forms.Label lblReloadFile;
        private System.Windows.Forms.Button btnCancel;
        /// <summary>
        /// Shares its spot with btnClose; the change handler shows one or the other.
        /// </summary>
        private System.Windows.Forms.Button btnReload;
        private System.Windows.Forms.ToolStripButton tsbTextEditorOpenFileLocal;
        private System.Windows.Forms.ToolStripButton tsbTextEditorSaveLocal;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.ToolStripMenuItem tsbTextEditorUseTabs;
        private System.Windows.Forms.ToolStripMenuItem tsbTextEditorUseSpace;
        private System.Windows.Forms.ToolStripDropDownButton tsbTextEditorFormatSettings;
        private System.Windows.Forms.ToolStripButton tsbTextEditorFind;
        private System.Windows.Forms.ToolStripLabel lblRobot;
        private System.Windows.Forms.ToolStripLabel lblPc;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton tsbTextEditorFormat;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        /// <summary>
        /// Panel1 holds the editor and header, Panel2 the error list, which stays collapsed unless
        /// the file type can be checked.
        /// </summary>
        private System.Windows.Forms.SplitContainer splitMainView;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        /// <summary>
        /// Visible only while the error list is, as set by ShowErrorList and HideErrorList.
        /// </summary>
        private System.Windows.Forms.ToolStripButton tsbTextEditorParse;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton tsbTextEditorSaveAsLocal;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripButton tsbTextEditorUndo;
        private System.Windows.Forms.ToolStripButton tsbTextEditorRedo;
        /// <summary>
        /// Hidden in integration mode by ShowHideOpenFileLocalInNewWindowButton.
        /// </summary>
        private System.Windows.Forms.ToolStripButton tsbTextEditorOpenFileLocalNewWindow;
    }
}
