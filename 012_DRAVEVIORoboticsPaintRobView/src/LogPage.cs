/*
 * A built-in plugin window that shows log messages in an owner-drawn list box with a message
 * counter. Messages arriving while the page is hidden wait in a capped, lock-guarded queue; they
 * are added when the page is shown or activated. Visible additions are marshalled to the UI
 * thread, and the list is cleared whenever it reaches the display cap. Save and export run on the
 * thread pool: they write a header, the loaded plugins and database log rows to a text file, and
 * fall back to SaveLog whenever the database export returns false.
 */
using DRAVEVIO.Robotics.Paint.IO;
using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens;

namespace DRAVEVIO.Robotics.Paint.RobView
{
    /// <summary>
    /// Summary description for LogPage.
    /// </summary>
    [PluginInfo("Internal Log", "System Tools", "Resources.Bitmap.note24.png", "Resources.Bitmap.control_panel32.png", Vendors.DRAVEVIO, CreationData.BuiltIn)]
    public partial class LogPage : PluginBase
    {
        /// <summary>
        /// Pairs a display name with a severity; ToString returns the name so list controls can
        /// show the entry directly.
        /// </summary>
        private class LOGFILTER
        {
            public string mName;
            public Log.Severity mSeverity;
            public LOGFILTER(string strFilterName, Log.Severity filterSeverity)
            {
                mName = strFilterName;
                mSeverity = filterSeverity;
            }

            public override string ToString()
            {
                return mName;
            }
        }

        /// <summary>
        /// The pixel height given to each text line of a message in OnMeasureItem.
        /// </summary>
        private const int ITEM_HEIGHT = 16;
        /// <summary>
        /// The cap both for items in the list box and for the hidden-page queue.
        /// </summary>
        private const int MAX_MESSAGES_DISPLAYED = 2000;
        
        internal System.Windows.Forms.ListBox lstLogView;
        private System.Windows.Forms.GroupBox grpFilter;
        private System.Windows.Forms.Button btnSaveLog;
        private System.ComponentModel.Container components = null;
        private Button btnClearLog;
        private CheckBox chkShowLastMsg;
        private Button btnExportLog;
        private Label txtMessageCount;

        private delegate void AddLogViewItemCallback(MsgType msg);

        /// <summary>
        /// Written by logging threads and drained on the UI thread; every access locks on the queue
        /// itself.
        /// </summary>
        private readonly Queue<MsgType> _notShownMessages = new Queue<MsgType>();
        public static MessageList mMessageList = new MessageList();
        /// Default constructor 
        public LogPage()
        {
            InitializeComponent();
        }

        // Font for list box
        private Font m_Font = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Regular);
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Queued messages appear as soon as the page is first shown.
            AddNotShownMessages();
        }

        private void AddNotShownMessages()
        {
            // The lock keeps AddLogViewItem from enqueuing while the queue is being drained and
            // cleared.
            lock (_notShownMessages)
            {
                foreach (var msg in _notShownMessages)
                {
                    // checkVisable is false so that drained messages go to the list instead of
                    // straight back into the queue.
                    AddLogViewItem(msg,false);
                }
                _notShownMessages.Clear();
            }
        }

        protected override void OnPluginInit()
        {
        }

        protected override void OnPluginActivate(object sender, ActivationData activationdata)
        {
            base.OnPluginActivate(sender, activationdata);
            // Activation drains the queue as well, for a page that was already shown earlier.
            AddNotShownMessages();
        }
        
        internal void AddMessage(MsgType msg)
        {
            AddLogViewItem(msg);
        }

        private void AddLogViewItem(MsgType msg, bool checkVisable = true)
        {
            try 
            {
                // A hidden page queues the message instead of adding it, unless the caller has
                // disabled the check.
                if (checkVisable && !this.Visible)
                {
                    lock (_notShownMessages)
                    {
                        // The check comes before the enqueue, so the queue holds at most 2001: at
                        // 2001 entries the oldest is dropped and the new one takes its place.
                        if (_notShownMessages.Count > MAX_MESSAGES_DISPLAYED)
                            _notShownMessages.Dequeue();
                        _notShownMessages.Enqueue(msg);
                        return;
                    }
                }

                if (lstLogView.InvokeRequired)
                {
                    // Re-posts the call to the UI thread with the default checkVisable, so
                    // visibility is checked again there.
                    this.BeginInvokeCheckDisposed(() => AddLogViewItem(msg));
                }
                else
                {
                    // The list is emptied rather than trimmed, so the 2001st message appears as
                    // the only item with "# Messages = 1".
                    if (this.lstLogView.Items.Count >= MAX_MESSAGES_DISPLAYED)
                    {
                        this.lstLogView.Items.Clear();
                    }
                
                    // Add data item
                    int index = this.lstLogView.Items.Add(msg);
                
                    // Items.Add returns a zero-based index, so index + 1 is the current item
                    // count.
                    DisplayMessageCounter(index + 1);
                    if (chkShowLastMsg.Checked)
                    {
                        // Select last item
                        this.lstLogView.SelectedIndex = index;
                    }
                }


            }
            catch (Exception ex)
            {
                // Any failure is reported in a message box rather than thrown to the logging
                // caller.
                MessageBox.Show(string.Format("GUILog.AddLogViewItem has thrown an exception - {0}", ex.Message));
            }
        }

        private void DisplayMessageCounter(int idx)
        {
            txtMessageCount.Text = "# Messages = " + idx;
        }

        /// Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void OnLoad(object sender, System.EventArgs e)
        {
        }

        private void OnSaveLogClick(object sender, System.EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultExt = "txt";
            saveFileDialog.Filter = "Text files (*.txt)|*.txt";
            saveFileDialog.AddExtension = true;
            // this folder should exist
            saveFileDialog.InitialDirectory = @"C:\Tmp";
            saveFileDialog.RestoreDirectory = true;
            
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // The thread pool keeps the UI responsive; the closure reads the chosen file name
                // from the dialog after it has closed.
                ThreadPool.QueueUserWorkItem((obj) =>                                            
                {                                                 
                    // do the work, start slow operation here                                                        
                    if (!ExtractFromDatabase(saveFileDialog.FileName))
                        SaveLog(saveFileDialog.FileName);
                });            
            }
        }

        private void btnClearLog_Click(object sender, System.EventArgs e)
        {
            lstLogView.Items.Clear();
            // Only the visible list and counter are reset; messages queued while hidden remain
            // queued.
            DisplayMessageCounter(0);
        }


        private void btnExportLog_Click(object sender, EventArgs e)
        {
            // Same steps as the Save Log handler; the button is hidden in the designer code.
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Text files (*.txt)|*.txt";
            saveFileDialog.DefaultExt = "txt";
            saveFileDialog.AddExtension = true;
            saveFileDialog.InitialDirectory = @"C:\Tmp";
            saveFileDialog.RestoreDirectory = true;

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                ThreadPool.QueueUserWorkItem((obj) =>
                {
                    // do the work, start slow operation here
                    if (!ExtractFromDatabase(saveFileDialog.FileName))
                        SaveLog(saveFileDialog.FileName);
                });
            }
        }

        /// <summary>
        /// Writes one line per loaded plugin with two times in minutes to one decimal, so a plugin
        /// loaded 90 seconds ago shows "1.5". Errors are logged and swallowed, so the export goes
        /// on without the list.
        /// </summary>
        private static void LogAllLoadedPlugins(StreamWriter writer)
        {
            try
            {
                writer.WriteLine("Loaded plugins:");
                var plugins = MainForm.theRobView.Plugins;
                foreach (var plugin in plugins)
                {
                    if (plugin.Loaded)
                    {
                        writer.WriteLine("- {0} \t(loaded {1:0.0} minutes ago, and has been active for {2:0.0} minutes)",
                            plugin.Name, DateTime.Now.Subtract(plugin.TimestampLoaded).TotalMinutes, plugin.ActiveMinutes);
                    }
                }
                writer.WriteLine("");
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }
        
        private static bool ExtractFromDatabase(string fileName)
        {
            // When the broker factory reports an error, an operator message is raised and false is
            // returned, making the caller use SaveLog instead.
            if (Database.ErrorLog.ErrorLogBrokerFactory.Current.Error == true)
            {
                Logger.Operator.LogErrorMessage(true, "Internal log", "#rv001");
                return false;
            }

            StreamWriter streamWriter = null;
            bool retVal = false;
            try
            {
                Logger.Operator.LogInformationMessage(true, "Internal log", "Export to file started......");
                // File.Create overwrites an existing file of the same name.
                streamWriter = new StreamWriter(File.Create(fileName));
                streamWriter.WriteLine("*********************** RobView version " + Configuration.Config.Version + " ***********************" + "\n");
                LogAllLoadedPlugins(streamWriter);
                var errorLogBroker = Database.ErrorLog.ErrorLogBrokerFactory.Current.GetErrorLogBroker();
                Logger.Internal.LogDebugMessage("Internal log", "ErrorLogBroker created");
                // At most 30000 of the latest messages are requested.
                var messageList = errorLogBroker.GetLatestMessages(30000);
                Logger.Internal.LogDebugMessage("Internal log", String.Format("ErrorLogBroker returned {0} messages from database", messageList == null ? 0 : messageList.Count));
                // Rows are written in the reverse of the order the broker returned them.
                for (int i = messageList.Count - 1; i >= 0; i--)
                {
                    var row1 = messageList[i];
                    streamWriter.WriteLine(row1.ToString());
                }

                // A second section lists up to 100 latest error messages, also reversed.
                var errMessageList = errorLogBroker.GetLatestErrorMessages(100);
                Logger.Internal.LogDebugMessage("Internal log", String.Format("ErrorLogBroker returned {0} error messages from database", errMessageList == null ? 0 : errMessageList.Count));
                streamWriter.WriteLine("\n\n*********************** SUMMARY OF THE LATEST ERRORS ***********************");
                for (int i = errMessageList.Count - 1; i >= 0; i--)                
                {
                    var row1 = errMessageList[i];
                    streamWriter.WriteLine(row1.ToString());
                }

                Logger.Operator.LogInformationMessage(true, "Internal log", "The Export to file was successful, " + messageList.Count + " rows was exported to file");
                // True is reached only after both sections are written; any exception leaves
                // false, which also triggers the SaveLog fallback.
                retVal = true;
            }
            catch (Exception ex)
            {                
                Logger.Internal.LogException(ex);
                Logger.Operator.LogWarningMessage(true, "Internal log", "Error while trying to export log, see internal log for more details");
            }
            finally
            {
                if (streamWriter != null)
                {
                    // Closing in finally releases the file on success and on failure alike.
                    streamWriter.Close();
                    Logger.Internal.LogDebugMessage("Internal log", "streamWriter was closed");
                }
            }
            return retVal;
        }
        #region Windows Form Designer generated code
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        private void InitializeComponent()
        {
            this.lstLogView = new System.Windows.Forms.ListBox();
            this.grpFilter = new System.Windows.Forms.GroupBox();
            this.btnExportLog = new System.Windows.Forms.Button();
            this.txtMessageCount = new System.Windows.Forms.Label();
            this.chkShowLastMsg = new System.Windows.Forms.CheckBox();
            this.btnClearLog = new System.Windows.Forms.Button();
            this.btnSaveLog = new System.Windows.Forms.Button();
            this.grpFilter.SuspendLayout();
            this.SuspendLayout();
            // 
            // lstLogView
            // 
            this.lstLogView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstLogView.BackColor = System.Drawing.SystemColors.Window;
            this.lstLogView.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.lstLogView.HorizontalScrollbar = true;
            this.lstLogView.Location = new System.Drawing.Point(8, 8);
            this.lstLogView.Name = "lstLogView";
            this.lstLogView.Size = new System.Drawing.Size(936, 524);
            this.lstLogView.TabIndex = 0;
            this.lstLogView.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.OnDrawItem);
            this.lstLogView.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.OnMeasureItem);
            // 
            // grpFilter
            // 
            this.grpFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpFilter.BackColor = System.Drawing.Color.Transparent;
            this.grpFilter.Controls.Add(this.btnExportLog);
            this.grpFilter.Controls.Add(this.txtMessageCount);
            this.grpFilter.Controls.Add(this.chkShowLastMsg);
            this.grpFilter.Controls.Add(this.btnClearLog);
            this.grpFilter.Controls.Add(this.btnSaveLog);
            this.grpFilter.Location = new System.Drawing.Point(8, 539);
            this.grpFilter.Name = "grpFilter";
            this.grpFilter.Size = new System.Drawing.Size(936, 61);
            this.grpFilter.TabIndex = 2;
            this.grpFilter.TabStop = false;
            // 
            // btnExportLog
            // 
            this.btnExportLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExportLog.Location = new System.Drawing.Point(651, 31);
            this.btnExportLog.Name = "btnExportLog";
            this.btnExportLog.Size = new System.Drawing.Size(75, 23);
            this.btnExportLog.TabIndex = 12;
            this.btnExportLog.Text = "Export log";
            this.btnExportLog.UseVisualStyleBackColor = true;
            this.btnExportLog.Visible = false;
            this.btnExportLog.Click += new System.EventHandler(this.btnExportLog_Click);
            // 
            // txtMessageCount
            // 
            this.txtMessageCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtMessageCount.AutoSize = true;
            this.txtMessageCount.Location = new System.Drawing.Point(6, 42);
            this.txtMessageCount.Name = "txtMessageCount";
            this.txtMessageCount.Size = new System.Drawing.Size(101, 13);
            this.txtMessageCount.TabIndex = 10;
            this.txtMessageCount.Text = "# Messages = 2000";
            // 
            // chkShowLastMsg
            // 
            this.chkShowLastMsg.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkShowLastMsg.AutoSize = true;
            this.chkShowLastMsg.Location = new System.Drawing.Point(9, 11);
            this.chkShowLastMsg.Name = "chkShowLastMsg";
            this.chkShowLastMsg.Size = new System.Drawing.Size(117, 17);
            this.chkShowLastMsg.TabIndex = 9;
            this.chkShowLastMsg.Text = "Show last message";
            this.chkShowLastMsg.UseVisualStyleBackColor = true;
            // 
            // btnClearLog
            // 
            this.btnClearLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClearLog.Location = new System.Drawing.Point(834, 31);
            this.btnClearLog.Name = "btnClearLog";
            this.btnClearLog.Size = new System.Drawing.Size(96, 24);
            this.btnClearLog.TabIndex = 8;
            this.btnClearLog.Text = "Clear Log";
            this.btnClearLog.Click += new System.EventHandler(this.btnClearLog_Click);
            // 
            // btnSaveLog
            // 
            this.btnSaveLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSaveLog.Location = new System.Drawing.Point(732, 31);
            this.btnSaveLog.Name = "btnSaveLog";
            this.btnSaveLog.Size = new System.Drawing.Size(96, 24);
            this.btnSaveLog.TabIndex = 5;
            this.btnSaveLog.Text = "Save Log...";
            this.btnSaveLog.Click += new System.EventHandler(this.OnSaveLogClick);
            // 
            // LogPage
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(960, 606);
            this.Controls.Add(this.grpFilter);
            this.Controls.Add(this.lstLogView);
            this.Name = "LogPage";
            this.Text = "LogPage";
            this.Load += new System.EventHandler(this.OnLoad);
            this.grpFilter.ResumeLayout(false);
            this.grpFilter.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        /// <summary>
        /// The list box is owner-drawn with variable heights: each item gets 16 pixels per
        /// '\n'-separated line, so "a\nb\nc" measures 48. A trailing newline adds an empty line,
        /// and a null message or a non-MsgType item gets a single 16-pixel row.
        /// </summary>
        private void OnMeasureItem(object sender, MeasureItemEventArgs e)
        {
            MsgType msg = lstLogView.Items[e.Index] as MsgType;
            if (msg != null && msg.message != null)
            {
                string[] lines = msg.message.Split('\n');
                e.ItemHeight = lines.Length * ITEM_HEIGHT;
            }
            else
            {
                e.ItemHeight = ITEM_HEIGHT;
            }
        }
    }
}
