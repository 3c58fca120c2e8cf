/*
 * Hosts the alarm plug-in inside the WinForms shell: a toolbar switches an ElementHost between a
 * WPF overview control bound to an AlarmManagerVm and a WPF history control bound to an
 * AlarmManagerHistoryVm that is created on first use. The _screenMode field is the single state
 * behind this switch, and UpdateScreen must run after each change to it so the toolbar items and
 * hosted control match. History data is loaded asynchronously when the history screen is opened or
 * reloaded. The export button writes that loaded history to a CSV file the user picks.
 */
using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Vm;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;

namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin
{
    /// <summary>
    /// Class <c>AlarmCenterPluginForm</c> This class handles all logic when it comes to activate and deactivate the AlarmCenter plug-in
    /// </summary>
    [PluginIcon("Alarm Center", "Alarm Center", "alarm.png")]
    [PluginInfo("Alarm Center", "Alarms", "alarm.png", "alarm.png", Vendors.None)]
    public partial class AlarmCenterPluginForm : PluginBase
    {
        /// <summary>
        /// Screens the form can show; Home is the enum's default value, so a new form starts on the
        /// overview.
        /// </summary>
        private enum ScreenMode
        {
            Home,
            History
        }

        private AlarmHistoryControl _alarmHistoryControl;
        /// <summary>
        /// Created on the first History click and reused after that; it stays null until then,
        /// which is why export checks it.
        /// </summary>
        private AlarmManagerHistoryVm _alarmManagerHistory;
        private AlarmManagerVm _alarmManagerVm;
        private AlarmOverviewControl _alarmOverviewControl;
        /// <summary>
        /// Only btnHistory_Click sets History, so the reload button, visible only in that mode,
        /// always finds _alarmManagerHistory already created.
        /// </summary>
        private ScreenMode _screenMode;

        #region Constructor

        public AlarmCenterPluginForm()
        {
            InitializeComponent();

            // Sets the Main Form delegate (executed on WPF Dispatcher Thread)
            // Must be set so the Binding inside the Controls gets Updated accordingly...
            BindableBase.SetDispatcher(Dispatcher.CurrentDispatcher);
            _alarmManagerVm = new AlarmManagerVm();
            _alarmOverviewControl = new AlarmOverviewControl();            
            _alarmHistoryControl = new AlarmHistoryControl();

            _alarmOverviewControl.DataContext = _alarmManagerVm;
            elementHost1.Child = _alarmOverviewControl;            
            // The designer leaves btnReloadHistory and btnAlarmList visible; this call hides them
            // to match the default Home mode.
            UpdateScreen();
        }

        /// <summary>
        /// Activation with data always returns to the overview; activation with null data leaves
        /// whichever screen was last shown.
        /// </summary>
        protected override void OnPluginActivate(object sender, ActivationData activationdata)
        {
            // If there is an activation data, it was signal based open
            if (activationdata != null)
            {
                _screenMode = ScreenMode.Home;
                UpdateScreen();
            }
        }

        #endregion Constructor

        public override void OnTranslation(string language)
        {
            // Only the two mode-switch buttons are retranslated here, and the labels keep their
            // designer text. Both WPF controls receive the language so their column headers
            // follow.
            base.OnTranslation(language);
            btnHistory.Text = Translation.GetString("toolStrip.btnHistory.ToolTipTex", "Alarm History");
            btnAlarmList.Text = Translation.GetString("toolStrip.btnAlarmList.ToolTipTex", "Alarm Center");
            _alarmHistoryControl.OnTranslation(language);
            _alarmOverviewControl.OnTranslation(language);
        }

        protected override void OnPluginInit()
        {
            // The toolbar is handed to the host as the plug-in menu before base initialisation
            // runs.
            Plugin.Menu = toolStrip;
            base.OnPluginInit();
        }

        #region Overview

        private void btnAlarmList_Click(object sender, EventArgs e)
        {
            _screenMode = ScreenMode.Home;
            UpdateScreen();
        }

        private async void btnExport_Click(object sender, EventArgs e)
        {
            // Does nothing until the history screen has been opened once, because the exported
            // data comes from the history view model.
            if (_alarmManagerHistory != null)
            {
                // Open a save file dialog to get files to be export to
                var saveDialog = new System.Windows.Forms.SaveFileDialog();
                saveDialog.Filter = "Comma-separated|*.csv";

                var desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                saveDialog.InitialDirectory = desktopPath;

                if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        // The wait cursor is restored in finally whether the export succeeds, hits
                        // a full disk or fails in some other way.
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                        await _alarmManagerHistory.ExportToFileAsync(saveDialog.FileName); //Export data to given file                    
                        Logger.Operator.LogInformationMessage("Alarm Center", string.Format("Export of history completed to file {0}", saveDialog.FileName));
                    }
                    catch (IOException exc) when ((exc.HResult & 0xFFFF) == 0x27 || (exc.HResult & 0xFFFF) == 0x70) // ERROR_DISK_FULL || ERROR_HANDLE_DISK_FULL http://msdn.microsoft.com/en-us/library/cc231199.aspx
                    {
                        // Win32 errors arrive in HResult with the error code in the low 16 bits;
                        // for example, 0x80070070 & 0xFFFF gives 0x70. Only those two codes show
                        // this message box, and any other failure falls to the generic handler
                        // below.
                        string title = Translation.GetString("DiskFullCaption", "Disk is full");
                        string text = Translation.GetString("DiskFullText", "The file {0} cannot be saved. There is not enough space on the disk.");

                        System.Windows.Forms.MessageBox.Show(this,string.Format(text, Path.GetFileName(saveDialog.FileName)), title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                    catch (Exception exc)
                    {
                        // Other failures go to the internal log with full details, while the
                        // operator log gets a short translated warning.
                        Logger.Internal.LogException(exc);
                        Logger.Operator.LogWarningMessage(true, Translation.GetString("PluginName.Alarm Center"), Translation.GetString("SaveErrorOccurred", "Error occurred while trying to save file. See internal log for more details"));
                    }
                    finally
                    {
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                    }
                }
            }
        }

        #endregion Overview

        #region History

        private async void btnHistory_Click(object sender, EventArgs e)
        {
            if (_alarmManagerHistory == null)
            {
                // Uses the overview's AlarmManager, so the history is drawn from the same manager
                // as the live list.
                _alarmManagerHistory = new AlarmManagerHistoryVm(_alarmManagerVm.AlarmManager);
            }

            _screenMode = ScreenMode.History;
            // The screen is switched before the await, so the history control appears at once and
            // fills in when loading finishes.
            UpdateScreen();

            _alarmHistoryControl.DataContext = _alarmManagerHistory;
            await _alarmManagerHistory.UpdateAlarmHistoryListAsync();
        }

        private async void btnReloadHistory_Click(object sender, EventArgs e)
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                // DataContext is reassigned before reloading, as in btnHistory_Click, so the grid
                // stays bound to the view model being refreshed.
                _alarmHistoryControl.DataContext = _alarmManagerHistory; await _alarmManagerHistory.UpdateAlarmHistoryListAsync();
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        #endregion History

        /// <summary>
        /// Applies _screenMode: each mode shows its own label and hosted control, plus the button
        /// that leads to the other mode. Export and reload appear only in History.
        /// </summary>
        private void UpdateScreen()
        {
            switch (_screenMode)
            {
                case ScreenMode.Home:
                    lblOverview.Visible = true;
                    lblHistory.Visible = false;
                    btnReloadHistory.Visible = false;
                    btnExport.Visible = false;
                    btnHistory.Visible = true;
                    btnAlarmList.Visible = false;
                    elementHost1.Child = _alarmOverviewControl;
                    break;

                case ScreenMode.History:
                    lblOverview.Visible = false;
                    lblHistory.Visible = true;
                    btnExport.Visible = true;
                    btnReloadHistory.Visible = true;
                    btnHistory.Visible = false;
                    btnAlarmList.Visible = true;
                    elementHost1.Child = _alarmHistoryControl;
                    break;
            }
        }
    }
}
