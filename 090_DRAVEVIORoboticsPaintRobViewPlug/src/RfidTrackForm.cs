/*
 * Plugin window that hosts a WPF RfidUserControl inside a WinForms ElementHost and installs its
 * toolbar as the plugin menu. The control and the toolbar share one RfidTableVm, whose Updated
 * event enables or disables the tracking buttons. On init, settings are loaded from the plugin
 * data folder, then pushed to the download timer and the view model, and they decide which debug
 * buttons show. Each activation refreshes the data. The buttons hand work to the view model or to
 * FileDownload, and export writes the raw data to an xlsx file.
 */
using DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid.GUI;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid.Properties;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Extensions;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Interop;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid
{
    [PluginInfo("Smart Atomizer Tracking", "Production", "applicator48.png", "factory32.png", Vendors.DRAVEVIO, CreationData.V6)]
    public class RfidTrackForm : PluginBase
    {
        private RfidUserControl _rfidUserControl;
        /// <summary>
        /// The read interval is set from ReadDataTimerMin in ReadSettings. The read-from-robot
        /// button also starts a read by hand.
        /// </summary>
        private FileDownload _fileDownload = new FileDownload();

        private RfidTableVm _tableVm = new RfidTableVm();
        /// <summary>
        /// Defaults apply until ReadSettings runs, and they stay if the file is missing or fails to
        /// load.
        /// </summary>
        private RfidSettings _rfidSettings = new RfidSettings();

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Integration.ElementHost wpfHost;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnGetData;
        private System.Windows.Forms.ToolStripButton btnTrackPart;
        private System.Windows.Forms.ToolStripButton btnTrackUsage;
        private System.Windows.Forms.ToolStripButton btnExport;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnReadFromRobot;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripLabel lblDebug;
        private System.Windows.Forms.ToolStripButton btnRaw;
        private System.Windows.Forms.ToolStripLabel lblSelected;
        private System.Windows.Forms.ToolStripButton btnRfidSettings;
        private System.Windows.Forms.ToolStripSeparator debugStrip;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;

        /// <summary>
        /// InitializeComponent must run first so that wpfHost exists before the control is placed
        /// in it.
        /// </summary>
        public RfidTrackForm()
        {
            InitializeComponent();
            _tableVm.Updated += _tableVm_Updated;
            _rfidUserControl = new RfidUserControl(_tableVm);
            wpfHost.Child = _rfidUserControl;
        }

        /// <summary>
        /// The handler queues the change through BeginInvokeCheckDisposed. Both tracking buttons
        /// are enabled only while an item is selected.
        /// </summary>
        private void _tableVm_Updated(object sender, RfidTableVmUpdatedEventArgs e)
        {
            this.BeginInvokeCheckDisposed(() =>
            {
                if (_tableVm.SelectedItem != null)
                {
                    btnTrackPart.Enabled = true;
                    btnTrackUsage.Enabled = true;
                }
                else
                {
                    btnTrackPart.Enabled = false;
                    btnTrackUsage.Enabled = false;
                }
            });
        }

        /// <summary>
        /// Each key has an English default, used when no translation exists. The hosted WPF control
        /// is translated separately.
        /// </summary>
        public override void OnTranslation(string language)
        {
            base.OnTranslation(language);
            btnRaw.Text = Translation.GetString("toolStrip1.btnRaw.ToolTipTex", "Raw");
            btnTrackUsage.Text = Translation.GetString("toolStrip1.btnTrackUsage.ToolTipTex", "Part usage");
            btnTrackPart.Text = Translation.GetString("toolStrip1.btnTrackPart.ToolTipTex", "Track selected");
            _rfidUserControl.Translate();
        }

        /// <summary>
        /// The menu is assigned before base.OnPluginInit. The settings are read only after it.
        /// </summary>
        protected override void OnPluginInit()
        {
            Plugin.Menu = toolStrip1;

            base.OnPluginInit();
            ReadSettings();
        }

        /// <summary>
        /// Every activation reloads the data through the refresh button's handler, with null event
        /// args.
        /// </summary>
        protected override void OnPluginActivate(object sender, ActivationData activationdata)
        {
            btnGetData_Click(this, null);
        }

        /// <summary>
        /// A load failure is only logged. The defaults then still reach the timer and the view
        /// model below.
        /// </summary>
        private void ReadSettings()
        {
            try
            {
                var path = Path.Combine(this.PluginDataPath, "RfidSettigns.xml");
                if (File.Exists(path))
                    _rfidSettings = new GenericXmlSerializer<RfidSettings>().Load(path);
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }

            // The debug label, the raw and read buttons and their separator show only when
            // ShowDebug is true.
            this.BeginInvokeCheckDisposed(() =>
            {
                lblDebug.Visible = _rfidSettings.ShowDebug;
                btnRaw.Visible = _rfidSettings.ShowDebug;
                btnReadFromRobot.Visible = _rfidSettings.ShowDebug;
                debugStrip.Visible = _rfidSettings.ShowDebug;
            });

            _fileDownload.SetTimer(_rfidSettings.ReadDataTimerMin);
            _tableVm.Settings = _rfidSettings;
        }

        private async void btnTrackPart_Click(object sender, EventArgs e)
        {
            await _tableVm.TrackSelectedOnRobots();
        }

        private async void btnGetData_Click(object sender, EventArgs e)
        {
            await _tableVm.GetData();
        }
        
        private async void btnTrackUsage_Click(object sender, EventArgs e)
        {
            await _tableVm.TrackPartUsage();
        }

        /// <summary>
        /// Nothing is exported unless the user confirms a file name.
        /// </summary>
        private async void btnExport_Click(object sender, EventArgs e)
        {
            var saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Excel Files (*.xlsx) | *.xlsx ";
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                await ExportRawData(saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// The columns are added without a type, so each holds string values. The rows keep the
        /// order that GetRawData returns.
        /// </summary>
        public async Task ExportRawData(string filepath)
        {
            DataTable dataTable = new DataTable("RFID Data");

            dataTable.Columns.Add("Timestamp");
            dataTable.Columns.Add("RobotSerial");
            dataTable.Columns.Add("ModuleArticle");
            dataTable.Columns.Add("DrawingNumber");
            dataTable.Columns.Add("ManufacturingNumber");
            dataTable.Columns.Add("RfidTag");

            var tableVm = await _tableVm.GetRawData();

            foreach (var entry in tableVm)
            {
                DataRow dataRow = dataTable.NewRow();
                dataRow[0] = entry.Timestamp;
                dataRow[1] = entry.RobotSerialNumber;
                dataRow[2] = entry.ModuleArticle;
                dataRow[3] = entry.DrawingNumber;
                dataRow[4] = entry.ManufacturingNumber;
                dataRow[5] = entry.RfidTag;

                dataTable.Rows.Add(dataRow);
            }

            // Errors writing the workbook are logged and not rethrown, so the caller gets no
            // failure signal. Errors from GetRawData are not caught here.
            try
            {
                CreateExcelFile.CreateExcelDocument(dataTable, filepath);
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Starts a download at once instead of waiting for the timer. The button is visible only
        /// in debug mode.
        /// </summary>
        private async void btnReadFromRobot_Click(object sender, EventArgs e)
        {
            await _fileDownload.StartRead();
        }

        private async void btnRaw_Click(object sender, EventArgs e)
        {
            await _tableVm.GetRaw();
        }
        
        /// <summary>
        /// Setting the interop owner to this form's Handle makes the modal WPF window stay over the
        /// plugin form.
        /// </summary>
        private void btnRfidSettings_Click(object sender, EventArgs e)
        {
            RfidSettingsWindow settingsWindow = new RfidSettingsWindow();
            settingsWindow.LoadData();
            settingsWindow.Translate();
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(settingsWindow);
            windowInteropHelper.Owner = Handle;
            settingsWindow.ShowDialog();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Debug items start hidden until ReadSettings applies ShowDebug. The tracking buttons
        /// start disabled until a selection exists.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RfidTrackForm));
            this.wpfHost = new System.Windows.Forms.Integration.ElementHost();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.lblDebug = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.lblSelected = new System.Windows.Forms.ToolStripLabel();
            this.debugStrip = new System.Windows.Forms.ToolStripSeparator();
            this.btnGetData = new System.Windows.Forms.ToolStripButton();
            this.btnReadFromRobot = new System.Windows.Forms.ToolStripButton();
            this.btnRaw = new System.Windows.Forms.ToolStripButton();
            this.btnExport = new System.Windows.Forms.ToolStripButton();
            this.btnTrackPart = new System.Windows.Forms.ToolStripButton();
            this.btnTrackUsage = new System.Windows.Forms.ToolStripButton();
            this.btnRfidSettings = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // wpfHost
            // 
            this.wpfHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wpfHost.Location = new System.Drawing.Point(0, 25);
            this.wpfHost.Name = "wpfHost";
            this.wpfHost.Size = new System.Drawing.Size(999, 425);
            this.wpfHost.TabIndex = 0;
            this.wpfHost.Text = "wpfHost";
            this.wpfHost.Child = null;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnGetData,
            this.toolStripSeparator4,
            this.btnRfidSettings,
            this.toolStripSeparator2,
            this.lblDebug,
            this.btnReadFromRobot,
            this.btnRaw,
            this.btnExport,
            this.toolStripSeparator1,
            this.btnTrackPart,
            this.btnTrackUsage,
            this.lblSelected,
            this.debugStrip});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(999, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // lblDebug
            // 
            this.lblDebug.Name = "lblDebug";
            this.lblDebug.Size = new System.Drawing.Size(45, 22);
            this.lblDebug.Text = "Debug:";
            this.lblDebug.Visible = false;
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // lblSelected
            // 
            this.lblSelected.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.lblSelected.Name = "lblSelected";
            this.lblSelected.Size = new System.Drawing.Size(78, 22);
            this.lblSelected.Text = "Selected Part:";
            // 
            // debugStrip
            // 
            this.debugStrip.Name = "debugStrip";
            this.debugStrip.Size = new System.Drawing.Size(6, 25);
            this.debugStrip.Visible = false;
            // 
            // btnGetData
            // 
            this.btnGetData.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnGetData.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid.Properties.Resources.refresh24;
            this.btnGetData.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnGetData.Name = "btnGetData";
            this.btnGetData.Size = new System.Drawing.Size(23, 22);
            this.btnGetData.Text = "Get tracking data";
            this.btnGetData.Click += new System.EventHandler(this.btnGetData_Click);
            // 
            // btnReadFromRobot
            // 
            this.btnReadFromRobot.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnReadFromRobot.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid.Properties.Resources.robotRefresh32;
            this.btnReadFromRobot.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnReadFromRobot.Name = "btnReadFromRobot";
            this.btnReadFromRobot.Size = new System.Drawing.Size(23, 22);
            this.btnReadFromRobot.Text = "Read log from Robot";
            this.btnReadFromRobot.Visible = false;
            this.btnReadFromRobot.Click += new System.EventHandler(this.btnReadFromRobot_Click);
            // 
            // btnRaw
            // 
            this.btnRaw.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnRaw.Image = ((System.Drawing.Image)(resources.GetObject("btnRaw.Image")));
            this.btnRaw.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRaw.Name = "btnRaw";
            this.btnRaw.Size = new System.Drawing.Size(33, 22);
            this.btnRaw.Text = "Raw";
            this.btnRaw.Visible = false;
            this.btnRaw.Click += new System.EventHandler(this.btnRaw_Click);
            // 
            // btnExport
            // 
            this.btnExport.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnExport.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid.Properties.Resources.floppy_disk;
            this.btnExport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(23, 22);
            this.btnExport.Text = "Export";
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // btnTrackPart
            // 
            this.btnTrackPart.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnTrackPart.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnTrackPart.Enabled = false;
            this.btnTrackPart.Image = ((System.Drawing.Image)(resources.GetObject("btnTrackPart.Image")));
            this.btnTrackPart.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnTrackPart.Name = "btnTrackPart";
            this.btnTrackPart.Size = new System.Drawing.Size(86, 22);
            this.btnTrackPart.Text = "Track selected";
            this.btnTrackPart.Click += new System.EventHandler(this.btnTrackPart_Click);
            // 
            // btnTrackUsage
            // 
            this.btnTrackUsage.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnTrackUsage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnTrackUsage.Enabled = false;
            this.btnTrackUsage.Image = ((System.Drawing.Image)(resources.GetObject("btnTrackUsage.Image")));
            this.btnTrackUsage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnTrackUsage.Name = "btnTrackUsage";
            this.btnTrackUsage.Size = new System.Drawing.Size(66, 22);
            this.btnTrackUsage.Text = "Part usage";
            this.btnTrackUsage.Click += new System.EventHandler(this.btnTrackUsage_Click);
            // 
            // btnRfidSettings
            // 
            this.btnRfidSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnRfidSettings.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid.Properties.Resources.preferences;
            this.btnRfidSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRfidSettings.Name = "btnRfidSettings";
            this.btnRfidSettings.Size = new System.Drawing.Size(23, 22);
            this.btnRfidSettings.Text = "Rfid Settings";
            this.btnRfidSettings.Click += new System.EventHandler(this.btnRfidSettings_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // RfidTrackForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(999, 450);
            this.Controls.Add(this.wpfHost);
            this.Controls.Add(this.toolStrip1);
            this.Name = "RfidTrackForm";
            this.Text = "RfidTrackForm";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
