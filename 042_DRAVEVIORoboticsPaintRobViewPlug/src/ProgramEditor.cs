using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.Settings;
using Microsoft.Win32;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProgramEditor
{
    [PluginInfo("Program Editor", "Editors", "code_edit24.png", null, Vendors.OEM)]
    [UASFunction("Edit Programs", "Allow user to edit programs.")] 
    public partial class ProgramEditor : PluginBase
    {
        #region Construction / Destruction
        public ProgramEditor()
        {
            InitializeComponent();
        }

        protected override void OnPluginInit()
        {
            this.Plugin.Menu = this.toolStrip1;

            // we need to know when user login changes
            API.UAS.OnUserLoginChanged += UAS_OnUserLoginChanged;               
            // Called once directly so the launch arguments match the user already logged in, not
            // just the field's read-only default.
            UAS_OnUserLoginChanged();

            // we need to know when current file on disk changes
            m_FileSystemWatcher = new FileSystemWatcher(API.PlantStructure.Path, "*.mod");
            m_FileSystemWatcher.IncludeSubdirectories = true;
            m_FileSystemWatcher.Changed += m_FileSystemWatcher_Changed;
            m_FileSystemWatcher.EnableRaisingEvents = true;
        }

        private void UAS_OnUserLoginChanged()
        {
            // Only FullAccess to "Edit Programs" opens the editor writable; any lower level adds
            // "-R " for read-only. The trailing space separates the flag from the quoted file
            // path.
            m_SFELaunchArguments = (API.UAS.GetAccessLevel(Plugin, "Edit Programs") == AccessLevel.FullAccess) ? "" : "-R ";
        }

        public override void OnTranslation(string language)
        {
            base.OnTranslation(language);
            // Translation may be raised off the UI thread, so the label update is marshalled to
            // it.
            this.BeginInvokeCheckDisposed(() =>
            {
                this.toolStripLabel1.Text = Translation.GetString("Select Program To Edit:", "Select Program To Edit:");
            });
        }
        #endregion

        #region Form Event Handlers
        private void ProgramEditor_Load(object sender, EventArgs e)
        {      
            // Without the hosted editor this plugin hands over to the generic editor and skips
            // machine selection entirely.
            if (!LaunchShopFloorEditor())
            {
                string message =  Translation.GetString("ShopFloorEditor is not installed on this PC.\nThe Generic File Editor will be used instead.", "ShopFloorEditor is not installed on this PC.\nThe Generic File Editor will be used instead.");
                string caption =  Translation.GetString("Failed to launch Generic Editor", "Failed to launch Generic Editor");
                MessageBox.Show(message,  "ShopFloorEditor - Not Installed", MessageBoxButtons.OK, MessageBoxIcon.Warning);               

                // With the introduction of Managed Zone, it is no longer defined that the Generic File Editor
                // has to be installed on all RobView systems. The ProgramEditor should therefore be announced as failed, if 
                // the Generic File Editor is not installed.
                //
                if (!LaunchGenericEditor())
                {
                    Logger.Operator.LogWarningMessage(this.Name, caption);
                }
                else
                {
                    // On success this plugin is closed or hidden so only the generic editor stays
                    // visible; on failure it stays open and a warning is logged.
                    Plugin.CloseOrHide();
                }
                return;
            }

            m_MachineSelector = API.PlantStructure.Selector.ShowMachineSelector(this);
            if (m_MachineSelector != null)
            {
                m_MachineSelector.SelectedChangedEvent += m_MachineSelector_SelectedMachineChangedEvent;
                // Fired once by hand so the program list fills for the machine already selected
                // when the selector appears.
                m_MachineSelector_SelectedMachineChangedEvent(this, new MachineSelectorEventArgs(m_MachineSelector.Selected));
            }                       
        }

        private void m_MachineSelector_SelectedMachineChangedEvent(object sender, MachineSelectorEventArgs e)
        {
            // The clear is queued to the UI thread before the refill queued below, so the list is
            // emptied first and then filled; this event may arrive off the UI thread.
            this.BeginInvokeCheckDisposed(() =>
            {
                this.cbPrograms.Items.Clear();
            });

            m_SelectedMachine = e.Machine;
            // With no machine or no controller the list stays empty.
            if (m_SelectedMachine != null && m_SelectedMachine.Controller != null)
            {
                // retrieve the program process
                MethodInvoker updateComboProgramsMethod = null;
                IPaint paint = e.Machine.GetProcess<IPaint>();
                if (paint != null && paint.Modules != null)
                {
                    updateComboProgramsMethod = new MethodInvoker(() =>
                    {
                        foreach (IModule module in paint.Modules)
                            this.cbPrograms.Items.Add(module);
                    });

                    BeginInvoke(updateComboProgramsMethod);
                }
            }
        }

        private void m_FileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            try
            {
                // Only plain content changes to the temp file of the module being edited count;
                // the path match ignores case, since Windows paths do. Other .mod files under the
                // watched folder are ignored.
                if (e.ChangeType == WatcherChangeTypes.Changed &&
                    m_SelectedMachine != null && m_SelectedMachine.Controller != null &&
                    m_CurrProgram != null &&
                    m_pathToCurrentfile.ToLower() == e.FullPath.ToLower())
                {
                    // [file change] detected of currently edited program!
                    IModule currProgram = m_CurrProgram;
                    // Locking on the module serialises overlapping watcher events for the same
                    // program, so two change events cannot both push the same save.
                    lock (currProgram)
                    {
                        // just to be early out, we prevent changes that just have been done by RobView/RPSForester replication
                        if (DateTime.Now.Subtract(m_LastSave).TotalSeconds < 3.0)
                            {return; }
                                                    
                        // [working around file system issue] sleep a while before do anything, because .mod file is file locked
                        Thread.Sleep(250);
                                   
                        // [do replication manually] as there are no others events available for this scenario like the ShopFloorEditor save event
                        Logger.Internal.LogDebugMessage(this.Name, @"Local file change detected ({0}). Forced file replication.", currProgram.File.Name);
                        currProgram.File.SaveTempFile();
                        // Stamped after the save so the echo from this write falls inside the
                        // 3-second window.
                        m_LastSave = DateTime.Now;
                    }
                }
            }
            catch (Exception exp)
            {
                Logger.Internal.LogException(exp);
            }
        }
        #endregion

        #region PluginBase overrides
        protected override void OnPluginActivate(object sender, ActivationData activationdata)
        {          
        }
        #endregion

        private bool LaunchGenericEditor()
        {
            return API.Plugins.ActivatePlugin("Generic Editor", null);
        }

        private bool LaunchShopFloorEditor()
        {
            // for some reason the ShopFloorEditor cannot be open in parallel from two different programs, 
            // so we need to use SFE hosting techology...
            try
            {
                string path = "";

                // Look for the file in the default path. This check also has to exist for cases where the SFE is
                // installed in the same PC client process, but there is no proper registry key mapping available.
                //
                if (File.Exists(DEFAULT_SFE_PATH))
                {
                    path = DEFAULT_SFE_PATH;
                }
                else
                {
                    // look for the registry entry
                    RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"Rapid Programs\Shell\open\command");
                    if (key != null)
                    {
                        // The shell command usually reads like "...\editor.exe" "%1"; trimming
                        // quotes and cutting after the last ".exe" leaves only the executable
                        // path. If ".exe" is missing, LastIndexOf gives -1 and Substring(0, 3)
                        // keeps the first three characters.
                        path = key.GetValue("").ToString();
                        path = path.Trim('"');
                        path = path.Substring(0, path.LastIndexOf(".exe") + 4);
                    }
                }
                
                // use key from RobView's settings as alternative
                if (path == "")
                {
                    // retrieve settings	
                    PluginSettings settings = GlobalSettings.Current[this.GetType()];
                    if (settings != null)
                    {
                        string path_replace = settings["PathShopFloorEditor"];
                        if (path_replace != null && path_replace != "" && File.Exists(path_replace))
                        {
                            path = path_replace;
                        }
                    }
                }

                // launch editor
                if (path != "")
                {                  
                    // Setting FileName only prepares the host; the editor starts when a program is
                    // picked in cbPrograms.
                    appHoster.FileName = path;
                    return true;
                }
            }
            catch (Exception exp)
            {
                Logger.Internal.LogException(exp);
            }

            return false;
        }

        private void cbPrograms_SelectedIndexChanged(object sender, EventArgs e)
        {
            IModule current = cbPrograms.SelectedItem as IModule;
            if (current != null)
            {
                // Choosing the same module again relaunches only if the hosted editor has exited;
                // otherwise the running instance is kept.
                if (current != m_CurrProgram || appHoster.HasExited)
                {
                    // close app, if open
                    appHoster.ExitApp();

                    // set new program
                    m_CurrProgram = current;

                    // update watching for current file
                    m_pathToCurrentfile = m_CurrProgram.File.CreateTempFile();
                    // The watcher follows the folder of the temp file, not the plant structure
                    // path set at init, so only edits to the current program are pushed back.
                    m_FileSystemWatcher.Path = System.IO.Path.GetDirectoryName(m_pathToCurrentfile);

                    // launch app with new program
                    appHoster.LaunchApp(m_SFELaunchArguments + "\"" + m_pathToCurrentfile + "\"");
                }
            }
        }
        
        #region Dispose control
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // kill all appCommunicator instances
            appHoster.ExitApp();

            // undo event registrations
            if (m_MachineSelector != null)
            {
                m_MachineSelector.SelectedChangedEvent -= m_MachineSelector_SelectedMachineChangedEvent;
            }
            API.UAS.OnUserLoginChanged -= UAS_OnUserLoginChanged;
            // Only the handler is removed; the watcher keeps its folder watch until it is
            // disposed.
            m_FileSystemWatcher.Changed -= m_FileSystemWatcher_Changed;
            
            base.Dispose(disposing);
        }
        #endregion

        #region Member Variables
        private const string DEFAULT_SFE_PATH = @"C:\Program Files\DRAVEVIO FactoryWare\ShopFloorEditor\ShopFloorEditor.exe";

        private IMachineSelector m_MachineSelector = null;
        private IModule m_CurrProgram = null;
        private IMachine m_SelectedMachine = null;
        private FileSystemWatcher m_FileSystemWatcher = null;
        private string m_SFELaunchArguments = "-R ";    // SFELaunchArguments argument: "" for full access mode, "-R " for read-only access mode
        private DateTime m_LastSave = DateTime.Now;
        private string m_pathToCurrentfile = "";
        #endregion       
    }
}
