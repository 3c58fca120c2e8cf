/*
 * Shows production log data for the machine picked in the plant selector, lets users switch
 * logging on the controller on or off, and exports the data. Selecting a machine or reconnecting
 * its controller calls UpdateLogView. On a pool thread, that copies the prefixed log files over
 * FTP into a temp folder for each controller, parses every cached file with ProductionDataParser,
 * merges the results and hands them to the WPF view. _lockObject makes each download and each
 * parse run one at a time on that shared folder. Toolbar state depends on the selected machine,
 * its job queue's logging flag and the user's access level, and every toggle of logging ends in a
 * controller warm start.
 */
using DRAVEVIO.Robotics.Paint.IO.FileSystem.FTP;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Local;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.JobQueue;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using FileSystemInfo = DRAVEVIO.Robotics.Paint.IO.FileSystem.FileSystemInfo;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl
{
    /// <summary>
    /// The function name in UASFunction is the same string that UAS_OnUserLoginChanged passes to
    /// GetAccessLevel, so the two must stay identical.
    /// </summary>
    [PluginInfo("Production Data", "Production", "factoryData24.png", null, Vendors.DRAVEVIO)]
    [UASFunction("Production Data", "Allow users to activate/deactivate production data logging")]
    public class ProductionDataForm : PluginBase
    {
        /// <summary>
        /// Only files whose names start with this prefix are downloaded and parsed; any other file
        /// in the log folder is ignored.
        /// </summary>
        private const string LogFilePrefix = "prodlog";
        /// <summary>
        /// Used both as the folder listed on the controller over FTP and as the last segment of the
        /// local cache path.
        /// </summary>
        private const string LogFolder = "logs";

        private IMachineSelector _machineSelector;
        /// <summary>
        /// Null when nothing is selected; every refresh and button update checks it first.
        /// </summary>
        private IMachine _machine;
        private IPaint _paintProcess;
        /// <summary>
        /// Stays null when the machine has no paint process, and that keeps the activate,
        /// deactivate and refresh buttons disabled.
        /// </summary>
        private IJobQueue _jobQueue;

        /// <summary>
        /// Rooted at the system temp folder, so the relative path from GetLocalPath resolves
        /// beneath it.
        /// </summary>
        private LocalFileService _localFileService;
        /// <summary>
        /// Created anew on every download and set to null by Clear when the machine changes.
        /// </summary>
        private FtpFileService _ftpFileService;

        /// <summary>
        /// Last merged result, read by export and by EnableExportButton.
        /// </summary>
        private ProductionData _productionData;

        /// <summary>
        /// Held separately by the download step and the parse step, so a refresh cannot parse the
        /// cache while another refresh is writing into it.
        /// </summary>
        private object _lockObject = new object();
        /// <summary>
        /// Only FullAccess enables the activate and deactivate buttons.
        /// </summary>
        private AccessLevel _activationAccess;

        private IContainer components;
        internal ElementHost elementHost1;
        private ProductionLogView productionLogView1;
        private ToolStrip toolStrip1;
        private ToolStripButton tsbDeactivateLogging;
        private ToolStripButton tsbRefreshData;
        private ToolStripButton tsbExportData;
        private ToolStripButton tsbActivateLogging;
        private ToolStripButton tsbProductionControlLink;

        
        public ProductionDataForm()
        {
            InitializeComponent();

            productionLogView1.ParentForm = this;

            _localFileService = new LocalFileService(Path.GetTempPath());
        }

        public override void OnTranslation(string language)
        {
            // Reapplies the view's column headers and translated strings for the new language
            // before the base handling runs.
            productionLogView1.SetGridHeaders();
            productionLogView1.GetTranslatedStrings();

            base.OnTranslation(language);
        }

        protected override void OnPluginInit()
        {
            Plugin.Menu = toolStrip1;

            API.UAS.OnUserLoginChanged += new UserLoginChanged(UAS_OnUserLoginChanged);
            // Called once directly so the access level is known before any button is enabled.
            UAS_OnUserLoginChanged();

            _machineSelector = API.PlantStructure.Selector.ShowMachineSelector(this);
            _machineSelector.SelectedChangedEvent += new EventHandler<MachineSelectorEventArgs>(_machineSelector_SelectedChangedEvent);
            // Invoked once with the current selection so that a machine already selected loads
            // without waiting for a change event.
            _machineSelector_SelectedChangedEvent(this, new MachineSelectorEventArgs(_machineSelector.Selected));

            base.OnPluginInit();
        }

        /// <summary>
        /// Shows the host's progress indicator over the log view area; UnsetBusy hides it again.
        /// </summary>
        internal void SetBusy(string message)
        {
            PluginAPI.RobView.API.GUI.ShowProgress(message, Plugin, elementHost1);
        }

        internal void UnsetBusy()
        {
            PluginAPI.RobView.API.GUI.HideProgress(Plugin);
        }

        /// <summary>
        /// The old machine's handler is detached before the field is replaced, then the cached job
        /// queue and FTP service are dropped and the view and buttons are reset. A non-null machine
        /// gets a background refresh, its job queue if it has a paint process, and its handler,
        /// details and buttons again. For null, only the data view is cleared.
        /// </summary>
        void _machineSelector_SelectedChangedEvent(object sender, MachineSelectorEventArgs e)
        {
            RemoveMachineEvents();
            _machine = e.Machine;

            Clear();
            ClearMachineDetails();
            DisableToolStripButtons();
            // Now acts on the new machine, so reselecting the same machine does not subscribe the
            // connection handler twice.
            RemoveMachineEvents();

            if (_machine != null)
            {
                // The refresh uses only _machine and its controller, so it can start before the
                // job queue is read.
                UpdateLogView();

                _paintProcess = _machine.GetProcess<IPaint>();

                if (_paintProcess != null)
                {
                    _jobQueue = _paintProcess.JobQueue;
                }

                SetupMachineEvents();
                SetupMachineDetails();
                EnableToolStripButtons();
            }
            else
            {
                ClearDataView();
            }
        }

        private void ClearMachineDetails()
        {
            productionLogView1.ClearMachineDetails();
        }

		/// <summary>
		/// Setups the machine details, eg Controller name and production log state.
		/// </summary>
		private void SetupMachineDetails()
        {
            // Empty strings are passed when there is no machine or job queue; the logging state is
            // the boolean's text, for example "True".
            var controllerName = "";
            var productionLogState = "";

            if (_machine != null)
            {
                controllerName = _machine.Name;
            }

            if (_jobQueue != null)
            {
                productionLogState = (_jobQueue.IsProductionLogRunning).ToString();
            }

            productionLogView1.SetupMachineDetails(controllerName, productionLogState);
        }

        /// <summary>
        /// Set up events for the machine and production log.
        /// </summary>
        private void SetupMachineEvents()
        {
            if (_machine != null)
            {
                _machine.ConnectionChanged += _machine_ConnectionChanged;
            }
        }

        /// <summary>
        /// Remove all events associated with machine.
        /// </summary>
        private void RemoveMachineEvents()
        {
            if (_machine != null)
            {
                _machine.ConnectionChanged -= new ConnectionChangedDelegate(_machine_ConnectionChanged);
            }
        }

        /// <summary>
        /// A connect event counts only when its content is this machine's current controller. Any
        /// disconnect clears the view and disables the buttons.
        /// </summary>
        private void _machine_ConnectionChanged(IMachine sender, object content, bool connected)
        {
            if (connected)
            {
                if (_machine.Controller != null && _machine.Controller == content)
                {
                    UpdateLogView();
                    SetupMachineDetails();
                    EnableToolStripButtons();
                }
            }
            else
            {
                ClearDataView();
                DisableToolStripButtons();
            }
        }

        /// <summary>
        /// Only the job queue and FTP service are dropped; _machine and _productionData stay as
        /// they are.
        /// </summary>
        private void Clear()
        {
            _jobQueue = null;
            _ftpFileService = null;
        }


        // Login changed, update activation state.
        private void UAS_OnUserLoginChanged()
        {
            _activationAccess = API.UAS.GetAccessLevel(Plugin, "Production Data");

            // Disabling first also turns export off, because EnableToolStripButtons never sets the
            // export button; it comes back on the next data load.
            DisableToolStripButtons();
            EnableToolStripButtons();

        }

        private void EnableToolStripButtons()
        {
            // Posted to the UI thread because this is also reached from pool threads, for example
            // after a failed restart. Deactivate needs a running log and full access. Activate
            // needs full access and deactivate not enabled. For example, a running log with
            // read-only access disables both. Refresh follows the logging flag alone.
            this.BeginInvokeCheckDisposed(() =>
            {
                if (_machine != null && _jobQueue != null)
                {
                    tsbDeactivateLogging.Enabled = _jobQueue.IsProductionLogRunning && ActivationAccess();
                    tsbActivateLogging.Enabled = !tsbDeactivateLogging.Enabled && ActivationAccess();
                    tsbRefreshData.Enabled = _jobQueue.IsProductionLogRunning;
                }

            });
        }

        private bool ActivationAccess()
        {
            return _activationAccess == AccessLevel.FullAccess;
        }

        private void DisableToolStripButtons()
        {
            // Disables all four data buttons; the link to Production Control is never touched.
            this.BeginInvokeCheckDisposed(() =>
            {
                tsbActivateLogging.Enabled = false;
                tsbDeactivateLogging.Enabled = false;
                tsbRefreshData.Enabled = false;
                tsbExportData.Enabled = false;
            });
        }

		/// <summary>
		/// Gets the production log files from the controller, and saves it in a local folder.
		/// </summary>
		private void GetProductionLogFiles()
        {
            // Runs on a pool thread from UpdateLogView; without a controller nothing is
            // downloaded.
            if (_machine != null && _machine.Controller != null)
            {
                lock (_lockObject)
                {
                    Collection<FileSystemInfo> logFiles = null;

                    // Connect through FTP to get the files.
                    try
                    {
                        // A new FTP connection to the controller's IP address is opened for each
                        // download. If it fails, the exception is logged and logFiles stays null,
                        // so the local cache is left unchanged.
                        _ftpFileService = new FtpFileService(_machine.Controller.IPAddress, "x", "x", "");
                        logFiles = _ftpFileService.GetDir(LogFolder);
                    }
                    catch (Exception ex)
                    {
                        Internal.LogException(ex);
                    }

                    // An empty listing also leaves the cache as it was, so files downloaded before
                    // are still parsed afterwards.
                    if (logFiles != null && logFiles.Count > 0)
                    {
                        var pathString = GetLocalPath();

                        if (!_localFileService.DirectoryExists(pathString))
                        {
                            _localFileService.CreateDirectory(pathString);
                        }

                        foreach (var logFile in logFiles)
                        {
                            if (logFile.Name.StartsWith(LogFilePrefix))
                            {
                                // Set before each matching file is fetched, so the label ends at
                                // the time the last download began.
                                UpdateTimeStampLabel(DateTime.Now);
                                using (var logFileStream = _ftpFileService.GetFile(logFile.Path))
                                {
                                    if (logFileStream != null)
                                    {
                                        // Save the file in local folder
                                        _localFileService.Put(System.IO.Path.Combine(pathString, logFile.Name), logFileStream);
                                    }
                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get the local path of where we store data for this particular controller.
        /// </summary>
        private string GetLocalPath()
        {
            // The folder name is a fixed prefix, the controller's IP address, an at sign and the
            // controller name, with the log folder under it. Two controllers with the same name
            // but different addresses therefore get separate caches.
            var path = Path.Combine("IRC5_" + _machine.Controller.IPAddress + "@" + _machine.Controller.Name, LogFolder);

            return path;
        }

        /// <summary>
        /// Rebuilds from every prefixed file in the local cache, not only those just downloaded,
        /// and merges all entries into one set. With no machine, controller or cache folder an
        /// empty set is published, which empties the view and disables export.
        /// </summary>
        private void BuildProductionDataFromFile()
        {
            var productionData = new ProductionData();

            if (_machine != null && _machine.Controller != null)
            {
                lock (_lockObject)
                {
                    var pathString = GetLocalPath();


                    if (_localFileService.DirectoryExists(pathString))
                    {
                        var files = _localFileService.GetDir(pathString);

                        foreach (var file in files)
                        {
                            if (file.Name.StartsWith(LogFilePrefix))
                            {
                                Stream logFileStream = null;
                                try
                                {
                                    logFileStream = _localFileService.GetFile(file.Path);
                                    // Disposing the StreamReader inside ReadLogFile already closes
                                    // this stream; the finally block covers the case where reading
                                    // throws first.
                                    ProductionData.Merge(productionData, ProductionDataParser.ReadLogFile(logFileStream));
                                }
                                finally
                                {
                                    if (logFileStream != null)
                                    {
                                        logFileStream.Close();
                                    }
                                }

                            }
                        }
                    }
                }
            }

            SetProductionData(productionData);
        }

        /// <summary>
        /// Called from a pool thread; only the export button update is posted to the UI thread
        /// here.
        /// </summary>
        private void SetProductionData(ProductionData data)
        {
            _productionData = data;

            productionLogView1.RefreshData(_productionData);
            EnableExportButton();

        }

        private void tsbRefreshData_Click(object sender, EventArgs e)
        {
            UpdateLogView();
        }

        private void UpdateTimeStampLabel(DateTime dateTime)
        {
            // Formatted with the current culture's default date and time pattern.
            productionLogView1.LogTimeStamp = dateTime.ToString();
        }

        private void EnableExportButton()
        {
            this.BeginInvokeCheckDisposed(() =>
            {
               // Export is enabled only when at least one entry was parsed.
               tsbExportData.Enabled = _productionData != null && _productionData.Count > 0; 
            });
        }

        /// <summary>
        /// The two steps have separate try blocks, so a failed download still rebuilds the view
        /// from files already cached.
        /// </summary>
        private void UpdateLogView()
        {
            productionLogView1.ShowLabel("Loading");

            ThreadPool.QueueUserWorkItem(x =>
            {
                try
                {
                    GetProductionLogFiles();
                }
                catch (Exception ex)
                {
                    Internal.LogException(ex);
                }

                try
                {
                    BuildProductionDataFromFile();
                }
                catch (Exception ex)
                {
                    Internal.LogException(ex);
                }
            });
        }

        private void ClearDataView()
        {
            productionLogView1.ClearAll();
        }
        

        private void tsbExportData_Click(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            // FilterIndex is 1-based, so 1 selects the Excel entry and 2 the CSV entry of this
            // filter.
            dialog.Filter = "Excel Files (*.xlsx) | *.xlsx |CSV Files (*.csv) |*.csv";

            if ((dialog.ShowDialog() == DialogResult.OK))
            {
                if (dialog.FilterIndex == 1)
                {
                    BuildExcel(dialog.FileName);
                }

                if (dialog.FilterIndex == 2)
                {
                    BuildCSV(dialog.FileName);
                }
            }
        }

        /// <summary>
        /// Writes a header line, then one line per entry from the entry's ToString. A write failure
        /// goes to the operator log instead of being thrown.
        /// </summary>
        private void BuildCSV(string filePath)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(GetDataHeaders());

            foreach (var entry in _productionData)
            {
                sb.AppendLine(entry.ToString());
            }

            try
            {
                File.WriteAllText(filePath, sb.ToString());

            }
            catch (Exception ex)
            {
                Operator.LogErrorMessage("Production Data", "Failed to export data to file: " + ex.Message);
            }
        }

        /// <summary>
        /// Columns are added in the same order as the row values below; changing one without the
        /// other would put data under the wrong headers.
        /// </summary>
        private void BuildExcel(string filepath)
        {
            DataTable dataTable = new DataTable("Production Data");
            SetProductionDataHeadersForExcel(dataTable);

            foreach (var entry in _productionData)
            {
                dataTable.Rows.Add(new object[] { entry.Date, entry.StartTime, entry.ProgramIndex, entry.ProgramSegments, entry.BrushTableIndex, entry.MaterialIndex, entry.MaterialUsage, entry.CycleTime });
            }

            try
            {
                CreateExcelFile.CreateExcelDocument(dataTable, filepath);
                Operator.LogInformationMessage("Production Data", "Successfully exported data to file: " + filepath);
            }
            catch (Exception ex)
            {
                Operator.LogErrorMessage("Production Data", "Failed to export data to file: " + ex.Message);
            }

        }

        /// <summary>
        /// Column names come from the view's header strings, so the export uses the current
        /// translation.
        /// </summary>
        public static void SetProductionDataHeadersForExcel(DataTable dataTable)
        {
            dataTable.Columns.Add(ProductionLogView.DateString);
            dataTable.Columns.Add(ProductionLogView.StartTimeString);
            dataTable.Columns.Add(ProductionLogView.ProgramString);
            dataTable.Columns.Add(ProductionLogView.ProgramSegmentsString);
            dataTable.Columns.Add(ProductionLogView.BrushTableString);
            dataTable.Columns.Add(ProductionLogView.MaterialString);
            dataTable.Columns.Add(ProductionLogView.MaterialUsageString);
            dataTable.Columns.Add(ProductionLogView.CycleTimeString);
        }

        /// <summary>
        /// Headers are joined with the export culture's list separator, and none follows the last
        /// header.
        /// </summary>
        public static string GetDataHeaders()
        {
            var listSeparator = PluginAPI.RobView.API.ExportCultureInfo.TextInfo.ListSeparator;

            StringBuilder sb = new StringBuilder();

            sb.Append(ProductionLogView.DateString + listSeparator);
            sb.Append(ProductionLogView.StartTimeString + listSeparator);
            sb.Append(ProductionLogView.ProgramString + listSeparator);
            sb.Append(ProductionLogView.ProgramSegmentsString + listSeparator);
            sb.Append(ProductionLogView.BrushTableString + listSeparator);
            sb.Append(ProductionLogView.MaterialString + listSeparator);
            sb.Append(ProductionLogView.MaterialUsageString + listSeparator);
            sb.Append(ProductionLogView.CycleTimeString);

            return sb.ToString();
        }

        /// <summary>
        /// The flag is set only after the user confirms the warm start. _paintProcess is set
        /// whenever this button can be enabled, since that requires a job queue taken from it.
        /// </summary>
        private void tsbActivateLogging_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(
                Translation.GetString("Continue with warm start?"),
                Translation.GetString("Warm start of controller is needed"),
                MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                _paintProcess.JobQueue.SetProductionLog(true);
                // Stays disabled on a successful restart; RestartController re-enables buttons
                // only on failure.
                tsbActivateLogging.Enabled = false;

                RestartController();
            }
        }

        private void tsbDeactivateLogging_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(
                Translation.GetString("Continue with warm start?"),
                Translation.GetString("Warm start of controller is needed"),
                MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // Same flow as activation, with the logging flag set to false.
                _paintProcess.JobQueue.SetProductionLog(false);
                tsbDeactivateLogging.Enabled = false;

                RestartController();
            }
        }

        private void RestartController()
        {

            // The restart runs on a pool thread, on the controller selected now. On success the
            // buttons are left as they are until the next connection change or selection.
            var controller = _machine.Controller;
            ThreadPool.QueueUserWorkItem(x =>
            {
                // Stays false when Restart throws, so an exception also takes the warning path and
                // re-enables the buttons.
                bool restarted = false;
                try
                {
                    restarted = controller.Restart();
                }
                catch (Exception ex)
                {
                    Internal.LogException(ex);
                }
                if (restarted)
                {
                    Operator.LogInformationMessage(Name, "Warmstart of controller " + controller.Name + " successful.");
                }
                else
                {
                    Operator.LogWarningMessage(Name, "Failed to warmstart the controller. See internal log for details.");
                    // Restores the buttons from the job queue's current logging flag and the
                    // user's access.
                    EnableToolStripButtons();
                }

            });
        }

        private void tsbProductionControlLink_Click(object sender, EventArgs e)
        {
            // Switches to the other plugin by its registered name.
            PluginAPI.RobView.API.Plugins.ActivatePlugin("Production Control", null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docks the WPF log view in the host and builds the toolbar; every data button starts
        /// disabled and only the link button is enabled from the start.
        /// </summary>
        private void InitializeComponent()
        {
            this.elementHost1 = new ElementHost();
            this.productionLogView1 = new ProductionLogView();
            this.toolStrip1 = new ToolStrip();
            this.tsbActivateLogging = new ToolStripButton();
            this.tsbDeactivateLogging = new ToolStripButton();
            this.tsbExportData = new ToolStripButton();
            this.tsbRefreshData = new ToolStripButton();
            this.tsbProductionControlLink = new ToolStripButton();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = DockStyle.Fill;
            this.elementHost1.Location = new Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new Size(284, 262);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.productionLogView1;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
                this.tsbActivateLogging,
                this.tsbDeactivateLogging,
                this.tsbExportData,
                this.tsbRefreshData,
                this.tsbProductionControlLink});
            this.toolStrip1.Location = new Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new Size(284, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tsbActivateLogging
            // 
            this.tsbActivateLogging.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbActivateLogging.Enabled = false;
            this.tsbActivateLogging.Image = Resources.data_start24;
            this.tsbActivateLogging.ImageTransparentColor = Color.Magenta;
            this.tsbActivateLogging.Name = "tsbActivateLogging";
            this.tsbActivateLogging.Size = new Size(23, 22);
            this.tsbActivateLogging.Text = "toolStripButton1";
            this.tsbActivateLogging.ToolTipText = "Activate production logging";
            this.tsbActivateLogging.Click += new EventHandler(this.tsbActivateLogging_Click);
            // 
            // tsbDeactivateLogging
            // 
            this.tsbDeactivateLogging.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbDeactivateLogging.Enabled = false;
            this.tsbDeactivateLogging.Image = Resources.data_stop24;
            this.tsbDeactivateLogging.ImageTransparentColor = Color.Magenta;
            this.tsbDeactivateLogging.Name = "tsbDeactivateLogging";
            this.tsbDeactivateLogging.Size = new Size(23, 22);
            this.tsbDeactivateLogging.Text = "Deactivated";
            this.tsbDeactivateLogging.ToolTipText = "Deactivate production logging";
            this.tsbDeactivateLogging.Click += new EventHandler(this.tsbDeactivateLogging_Click);
            // 
            // tsbExportData
            // 
            this.tsbExportData.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbExportData.Enabled = false;
            this.tsbExportData.Image = Resources.document_out24;
            this.tsbExportData.ImageTransparentColor = Color.Magenta;
            this.tsbExportData.Name = "tsbExportData";
            this.tsbExportData.Size = new Size(23, 22);
            this.tsbExportData.Text = "Export data to file";
            this.tsbExportData.Click += new EventHandler(this.tsbExportData_Click);
            // 
            // tsbRefreshData
            // 
            this.tsbRefreshData.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbRefreshData.Enabled = false;
            this.tsbRefreshData.Image = Resources.refresh24;
            this.tsbRefreshData.ImageTransparentColor = Color.Magenta;
            this.tsbRefreshData.Name = "tsbRefreshData";
            this.tsbRefreshData.Size = new Size(23, 22);
            this.tsbRefreshData.Text = "Get production data from controller";
            this.tsbRefreshData.Click += new EventHandler(this.tsbRefreshData_Click);
            // 
            // tsbProductionControlLink
            // 
            this.tsbProductionControlLink.Alignment = ToolStripItemAlignment.Right;
            this.tsbProductionControlLink.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbProductionControlLink.Image = Resources.factory24;
            this.tsbProductionControlLink.ImageTransparentColor = Color.Magenta;
            this.tsbProductionControlLink.Name = "tsbProductionControlLink";
            this.tsbProductionControlLink.Size = new Size(23, 22);
            this.tsbProductionControlLink.Text = "toolStripButton1";
            this.tsbProductionControlLink.ToolTipText = "Open Production Control";
            this.tsbProductionControlLink.Click += new EventHandler(this.tsbProductionControlLink_Click);
            // 
            // ProductionDataForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(284, 262);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.elementHost1);
            this.Name = "ProductionDataForm";
            this.Text = "ProductionDataForm";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
