/*
 * Shows the state of the application's database inside a plugin page and lets only fully
 * privileged users use the page's controls. Two pie charts split event log rows and signal log
 * samples into used and free against fixed capacities. Table status controls are bound to the
 * error, event and change log brokers. The total database size is queried on a thread-pool thread
 * and written back to a colour-coded label. OnPluginInit binds the tables, queries the size and
 * subscribes to login changes, and Dispose removes that subscription.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Threading;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using DRAVEVIO.Robotics.Paint.RobView.Database;
using DRAVEVIO.Robotics.Paint.RobView.Database.ErrorLog;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;
using DRAVEVIO.Robotics.Paint.RobView.Database.ChangeLog;

using ZedGraph;
using Label = System.Windows.Forms.Label;

using DRAVEVIO.Robotics.Paint.RobView.InternalPlugins.DatabaseAdmin;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;

namespace DRAVEVIO.Robotics.Paint.RobView.InternalPlugins
{
    /// <summary>
    /// The "DatabaseAdmin" function key registered here is the same key UpdateUASAccess passes to
    /// GetAccessLevel, so the two strings must stay equal.
    /// </summary>
    [PluginInfo("Database Admin", "System Tools", "Resources.Bitmap.data24.png")]
    [UASFunction("DatabaseAdmin", "Allow user to change database settings.")]
    public class DatabaseAdminForm : PluginBase
    {
        /// <summary>
        /// Thresholds for SetBackColor, compared against the database SizeKb; the warning value
        /// must stay below the error value, because red is applied after yellow and overrides it.
        /// </summary>
        const int WARNING_SIZE_KB = 2500000; //2.5 Gb
        const int ERROR_SIZE_KB = 3800000; //3.8 Gb

        public DatabaseAdminForm()
        {
            InitializeComponent();

            // Captions are set after InitializeComponent, which creates these controls but gives
            // them no text.
            tscErrorLog.Text = "Error Log";
            tscEventLog.Text = "Event log";
            tscReplicatorLog.Text = "Replicator log";
            tscChangeLog.Text = "Change log";
        }

        protected override void OnLoad(EventArgs e)
        {
            // The charts are sized from the client area before being filled; their data is read
            // synchronously from the log brokers here, while only the size query runs in the
            // background.
            ResizeCharts();
            CreateEventLogDBChart();
            CreateSignalLogDBChart();
            //Get database size in a thread - so we won't block the gui.
            GetDatabaseSize();
            base.OnLoad(e);
        }

        private void ResizeCharts()
        {
            // With the designer's 963x677 client area, each chart is 963/2-10 = 471 wide and
            // max(100, 677-320) = 357 high, so the height floor of 100 applies only below a client
            // height of 420.
            zedEventLog.Width = zedSignalLog.Width = ClientRectangle.Width / 2 - 10;
            zedEventLog.Height = zedSignalLog.Height = Math.Max(100, ClientRectangle.Height - 320);

            zedEventLog.Location = new Point(10, 10);
            // The second chart starts 10 pixels right of the first: 10 + 471 + 10 = 491 at the
            // default size.
            zedSignalLog.Location = new Point(zedEventLog.Right + 10, 10);
        }

        public void CreateEventLogDBChart()
        {
            // Get a reference to the GraphPane
            GraphPane myPane = zedEventLog.GraphPane;

            // Set the Titles
            myPane.Title.Text = "EventLog";
            myPane.Title.FontSpec.IsItalic = true;
            myPane.Title.FontSpec.Size = 24;
            myPane.Title.FontSpec.Family = "Times New Roman";

            myPane.Fill = new Fill(Color.White, Color.WhiteSmoke, 45.0f);
            myPane.Chart.Fill.Type = FillType.None;
            myPane.Legend.Position = LegendPos.Float;
            myPane.Legend.Location = new Location(0.95f,0.15f,CoordType.PaneFraction,AlignH.Right,AlignV.Top);
            myPane.Legend.FontSpec.Size = 18;
            myPane.Legend.IsHStack = false;

            int usedEventlogDbRows = EventLogBrokerFactory.Current.GetEventLogStatus().RowCount;
            // Free is the remainder of a fixed 2,000,000-row capacity; for example, 500,000 used
            // rows leave 1,500,000 free.
            int freeEventlogDbRows = 2000000 - usedEventlogDbRows;


            // Arguments are value, the two gradient colours, a 45 degree fill angle, no slice
            // displacement, and the legend label.
            myPane.AddPieSlice(usedEventlogDbRows, Color.Purple, Color.WhiteSmoke, 45f, 0, "Rows");
            myPane.AddPieSlice(freeEventlogDbRows, Color.Navy, Color.WhiteSmoke, 45f, 0, "Free");

            zedEventLog.AxisChange();
        }

        public void CreateSignalLogDBChart()
        {
            // Get a reference to the GraphPane
            GraphPane myPane = zedSignalLog.GraphPane;

            // Set the Titles
            myPane.Title.Text = "SignalLog";
            myPane.Title.FontSpec.IsItalic = true;
            myPane.Title.FontSpec.Size = 24;
            myPane.Title.FontSpec.Family = "Times New Roman";


            myPane.Fill = new Fill(Color.White, Color.WhiteSmoke, 45.0f);
            myPane.Chart.Fill.Type = FillType.None;
            myPane.Legend.Position = LegendPos.Float;
            myPane.Legend.Location = new Location(0.95f, 0.15f, CoordType.PaneFraction, AlignH.Right, AlignV.Top);
            myPane.Legend.FontSpec.Size = 18;
            myPane.Legend.IsHStack = false;

            int usedSignalDbRows = SignalLogBrokerFactory.Current.GetBroker().GetSampleCount();
            // Same scheme as the event log, with a capacity of 100,000,000 samples; 40,000,000
            // used leaves 60,000,000 free.
            int freeSignalDbRows = 100000000 - usedSignalDbRows;


            myPane.AddPieSlice(usedSignalDbRows, Color.Purple, Color.WhiteSmoke, 45f, 0, "Samples");
            myPane.AddPieSlice(freeSignalDbRows, Color.Navy, Color.WhiteSmoke, 45f, 0, "Free");

            zedSignalLog.AxisChange();
        }

        protected override void OnPluginInit()
        {
            Databind();
            GetDatabaseSize();

            API.UAS.OnUserLoginChanged += new UserLoginChanged(UAS_OnUserLoginChanged);
            // Applied once right away so the controls match the current login without waiting for
            // the first change event.
            UpdateUASAccess();
        }

        void UAS_OnUserLoginChanged()
        {
            UpdateUASAccess();
        }

        private void UpdateUASAccess()
        {
            // The check and the enabling run through BeginInvokeCheckDisposed, so they are queued
            // rather than run inline.
            this.BeginInvokeCheckDisposed(() =>
            {
                // Only an exact match with AccessLevel.FullAccess enables the controls. Every other
                // level disables them.
                bool allowed = API.UAS.GetAccessLevel(Plugin, "DatabaseAdmin") == AccessLevel.FullAccess;
                
                // Disable controls
                foreach (Control ctrl in Controls)
                    ctrl.Enabled = allowed;
            });
        }


        private void Databind()
        {
            try
            {
                // Each broker is bound only when its factory reports no error, so one unavailable
                // log leaves the others usable; an exception from an earlier bind skips the later
                // ones and is only logged.
                if (!ErrorLogBrokerFactory.Current.Error)
                {
                    tscErrorLog.Databind(ErrorLogBrokerFactory.Current.GetErrorLogBroker());
                }
                if (!EventLogBrokerFactory.Current.Error)
                {
                    tscEventLog.Databind(EventLogBrokerFactory.Current.GetEventLogMessageBroker());
                }
                if (!ChangeLogBrokerFactory.Error)
                {
                    tscChangeLog.Databind(ChangeLogBrokerFactory.GetBroker());
                }

            }
            catch (Exception e)
            {
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(e);
            }
        }
        private void SetLoadingScreen(bool visible)
        {
            if (visible) 
            { 
                // The progress indicator is placed over the database status group box, where the
                // size result appears.
                PluginAPI.RobView.API.GUI.ShowProgress("Loading...", Plugin, grpDatabaseStatus, -1); 
            }
            else 
            { 
                PluginAPI.RobView.API.GUI.HideProgress(Plugin); 
            }
        }

        /// <summary>
        /// Called from both OnLoad and OnPluginInit; each call starts its own background query and
        /// shows its own progress indicator.
        /// </summary>
        private void GetDatabaseSize()
        {
            // Show loading screen
            SetLoadingScreen(true);

            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    PluginAPI.Database.IStatus databaseStatus = DatabaseBrokerFactory.Current.RobView.GetDatabaseStatus();
                    // A null status leaves the label unchanged, either the designer's placeholder
                    // text or an earlier result.
                    if (databaseStatus != null)
                    {
                        // Ensure valid form handle - dont touch the controls if user close the plugin while this 
                        // method is running.
                        this.BeginInvokeCheckDisposed(() =>
                        {
                            // For example, a SizeKb of 3000000 shows "3000000 Kb" on a yellow
                            // background.
                            lblDatabaseSize.Text = databaseStatus.SizeKb.ToString() + " Kb";
                            SetBackColor(databaseStatus.SizeKb, lblDatabaseSize);
                        });
                    }
                }
                catch (Exception ex)
                {
                    DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(ex);
                }
                finally
                {
                    // Runs in finally, so the progress indicator is hidden whether the query
                    // succeeds, returns null or throws.
                    SetLoadingScreen(false);
                }
            });
        }

        private void SetBackColor(decimal sizeKb, Label label)
        {
            // Reset first so that a database that has shrunk below the warning level loses its
            // earlier colour.
            label.BackColor = Color.Transparent;

            if (sizeKb >= WARNING_SIZE_KB)
                label.BackColor = Color.Yellow;
            // 2,499,999 stays transparent, 2,500,000 turns yellow, and 3,800,000 passes both
            // checks and ends red.
            if (sizeKb >= ERROR_SIZE_KB)
                label.BackColor = Color.Red;
        }

        private void btnDropReplicatorLog_Click(object sender, EventArgs e)
        {
            DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogInformationMessage("Robview", "Dropping ReplicatorLog Table");
            DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Operator.LogInformationMessage("Database admin", "Replicator log table have been droped");
        }


        private void DatabaseAdminForm_Resize(object sender, EventArgs e)
        {
            // Keeps the side-by-side chart layout in step with the form's size.
            ResizeCharts();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // A new delegate removes the earlier subscription because delegate equality compares
            // target and method.
            API.UAS.OnUserLoginChanged -= new UserLoginChanged(UAS_OnUserLoginChanged);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;

        private GroupBox grpDatabaseStatus;
        private Label lblDatabaseSizeText;
        private Label lblDatabaseSize;
        private TableStatusControl tscErrorLog;
        private TableStatusControl tscEventLog;
        private TableStatusControl tscReplicatorLog;
        private TableStatusControl tscChangeLog;
        private UpdateEventLogControl updateEventLogControl;
        private ZedGraphControl zedEventLog;
        private ZedGraphControl zedSignalLog;


        /// <summary>
        /// Controls are placed for a 963x677 client area; the charts are moved again by
        /// ResizeCharts at load and on each resize, and most status controls are anchored
        /// bottom-left so they follow the bottom edge.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.grpDatabaseStatus = new System.Windows.Forms.GroupBox();
            this.lblDatabaseSize = new System.Windows.Forms.Label();
            this.lblDatabaseSizeText = new System.Windows.Forms.Label();
            this.zedEventLog = new ZedGraph.ZedGraphControl();
            this.zedSignalLog = new ZedGraph.ZedGraphControl();
            this.updateEventLogControl = new DRAVEVIO.Robotics.Paint.RobView.InternalPlugins.DatabaseAdmin.UpdateEventLogControl();
            this.tscChangeLog = new DRAVEVIO.Robotics.Paint.RobView.InternalPlugins.DatabaseAdmin.TableStatusControl();
            this.tscEventLog = new DRAVEVIO.Robotics.Paint.RobView.InternalPlugins.DatabaseAdmin.TableStatusControl();
            this.tscErrorLog = new DRAVEVIO.Robotics.Paint.RobView.InternalPlugins.DatabaseAdmin.TableStatusControl();
            this.tscReplicatorLog = new DRAVEVIO.Robotics.Paint.RobView.InternalPlugins.DatabaseAdmin.TableStatusControl();
            this.grpDatabaseStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpDatabaseStatus
            // 
            this.grpDatabaseStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.grpDatabaseStatus.BackColor = System.Drawing.Color.Transparent;
            this.grpDatabaseStatus.Controls.Add(this.lblDatabaseSize);
            this.grpDatabaseStatus.Controls.Add(this.lblDatabaseSizeText);
            this.grpDatabaseStatus.Location = new System.Drawing.Point(635, 386);
            this.grpDatabaseStatus.Name = "grpDatabaseStatus";
            this.grpDatabaseStatus.Size = new System.Drawing.Size(200, 140);
            this.grpDatabaseStatus.TabIndex = 1;
            this.grpDatabaseStatus.TabStop = false;
            this.grpDatabaseStatus.Text = "Database Status";
            // 
            // lblDatabaseSize
            // 
            this.lblDatabaseSize.AutoSize = true;
            this.lblDatabaseSize.Location = new System.Drawing.Point(89, 19);
            this.lblDatabaseSize.Name = "lblDatabaseSize";
            this.lblDatabaseSize.Size = new System.Drawing.Size(45, 13);
            this.lblDatabaseSize.TabIndex = 1;
            this.lblDatabaseSize.Text = "unkown";
            // 
            // lblDatabaseSizeText
            // 
            this.lblDatabaseSizeText.AutoSize = true;
            this.lblDatabaseSizeText.Location = new System.Drawing.Point(6, 19);
            this.lblDatabaseSizeText.Name = "lblDatabaseSizeText";
            this.lblDatabaseSizeText.Size = new System.Drawing.Size(30, 13);
            this.lblDatabaseSizeText.TabIndex = 0;
            this.lblDatabaseSizeText.Text = "Size:";
            // 
            // zedEventLog
            // 
            this.zedEventLog.IsEnableHPan = false;
            this.zedEventLog.IsEnableHZoom = false;
            this.zedEventLog.IsEnableVPan = false;
            this.zedEventLog.IsEnableVZoom = false;
            this.zedEventLog.IsPrintFillPage = false;
            this.zedEventLog.IsPrintKeepAspectRatio = false;
            this.zedEventLog.IsPrintScaleAll = false;
            this.zedEventLog.IsShowContextMenu = false;
            this.zedEventLog.IsShowCopyMessage = false;
            this.zedEventLog.Location = new System.Drawing.Point(9, 12);
            this.zedEventLog.Name = "zedEventLog";
            this.zedEventLog.ScrollGrace = 0D;
            this.zedEventLog.ScrollMaxX = 0D;
            this.zedEventLog.ScrollMaxY = double.NaN;
            this.zedEventLog.ScrollMaxY2 = double.NaN;
            this.zedEventLog.ScrollMinX = 0D;
            this.zedEventLog.ScrollMinY = double.NaN;
            this.zedEventLog.ScrollMinY2 = double.NaN;
            this.zedEventLog.Size = new System.Drawing.Size(458, 368);
            this.zedEventLog.TabIndex = 10;
            // 
            // zedSignalLog
            // 
            this.zedSignalLog.IsEnableHPan = false;
            this.zedSignalLog.IsEnableHZoom = false;
            this.zedSignalLog.IsEnableVPan = false;
            this.zedSignalLog.IsEnableVZoom = false;
            this.zedSignalLog.IsPrintFillPage = false;
            this.zedSignalLog.IsPrintKeepAspectRatio = false;
            this.zedSignalLog.IsPrintScaleAll = false;
            this.zedSignalLog.IsShowContextMenu = false;
            this.zedSignalLog.IsShowCopyMessage = false;
            this.zedSignalLog.Location = new System.Drawing.Point(485, 12);
            this.zedSignalLog.Name = "zedSignalLog";
            this.zedSignalLog.ScrollGrace = 0D;
            this.zedSignalLog.ScrollMaxX = 0D;
            this.zedSignalLog.ScrollMaxY = double.NaN;
            this.zedSignalLog.ScrollMaxY2 = double.NaN;
            this.zedSignalLog.ScrollMinX = 0D;
            this.zedSignalLog.ScrollMinY = double.NaN;
            this.zedSignalLog.ScrollMinY2 = double.NaN;
            this.zedSignalLog.Size = new System.Drawing.Size(458, 368);
            this.zedSignalLog.TabIndex = 11;
            // 
            // updateEventLogControl
            // 
            this.updateEventLogControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
            this.updateEventLogControl.BackColor = System.Drawing.Color.Transparent;
            this.updateEventLogControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.updateEventLogControl.Location = new System.Drawing.Point(12, 541);
            this.updateEventLogControl.Name = "updateEventLogControl";
            this.updateEventLogControl.Size = new System.Drawing.Size(406, 127);
            this.updateEventLogControl.TabIndex = 9;
            // 
            // tscChangeLog
            // 
            this.tscChangeLog.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
            this.tscChangeLog.BackColor = System.Drawing.Color.Transparent;
            this.tscChangeLog.Location = new System.Drawing.Point(429, 386);
            this.tscChangeLog.Name = "tscChangeLog";
            this.tscChangeLog.Size = new System.Drawing.Size(200, 140);
            this.tscChangeLog.TabIndex = 8;
            // 
            // tscEventLog
            // 
            this.tscEventLog.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
            this.tscEventLog.BackColor = System.Drawing.Color.Transparent;
            this.tscEventLog.Location = new System.Drawing.Point(9, 386);
            this.tscEventLog.Name = "tscEventLog";
            this.tscEventLog.Size = new System.Drawing.Size(200, 140);
            this.tscEventLog.TabIndex = 6;
            // 
            // tscErrorLog
            // 
            this.tscErrorLog.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
            this.tscErrorLog.BackColor = System.Drawing.Color.Transparent;
            this.tscErrorLog.Location = new System.Drawing.Point(218, 386);
            this.tscErrorLog.Name = "tscErrorLog";
            this.tscErrorLog.Size = new System.Drawing.Size(200, 140);
            this.tscErrorLog.TabIndex = 5;
            // 
            // tscReplicatorLog
            // 
            this.tscReplicatorLog.BackColor = System.Drawing.Color.Transparent;
            this.tscReplicatorLog.Location = new System.Drawing.Point(429, 12);
            this.tscReplicatorLog.Name = "tscReplicatorLog";
            this.tscReplicatorLog.Size = new System.Drawing.Size(200, 140);
            this.tscReplicatorLog.TabIndex = 7;
            // 
            // DatabaseAdminForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(963, 677);
            this.Controls.Add(this.zedSignalLog);
            this.Controls.Add(this.zedEventLog);
            this.Controls.Add(this.updateEventLogControl);
            this.Controls.Add(this.tscChangeLog);
            this.Controls.Add(this.tscEventLog);
            this.Controls.Add(this.tscErrorLog);
            this.Controls.Add(this.grpDatabaseStatus);
            this.Name = "DatabaseAdminForm";
            this.Text = "DatabaseAdminForm";
            this.Resize += new System.EventHandler(this.DatabaseAdminForm_Resize);
            this.grpDatabaseStatus.ResumeLayout(false);
            this.grpDatabaseStatus.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
