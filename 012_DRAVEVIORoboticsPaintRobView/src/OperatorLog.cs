/*
 * Operator log plugin window that records messages from any thread, shows them newest-first in a
 * grid of at most 100 rows, and keeps an acknowledge panel visible while unacknowledged messages
 * exist. LogMessage hands each message to a thread-pool worker. The worker writes it to the
 * internal logger, appends it to _allMessages, posts the row insertion to the UI thread and waits
 * on _messageAddedComplete so it can then select the newest row. Selecting a row fires
 * SelectionChanged, which fills the enlarged panel with that row's image, timestamp, source and
 * text. Every change to either message list raises the static OnLogChanged event, which toggles
 * the clear-log menu item; AcknowledgeAll and ClearLog empty the lists and reset the status icon
 * and start page.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Threading;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.InternalPlugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;

namespace DRAVEVIO.Robotics.Paint.RobView
{
    [PluginInfo("Operator Log", "Diagnostics", @"Resources.Bitmap.user_message24.png")]
    [PluginStatusIcon("Operator Log", "Operator Log", @"Resources.Bitmap.user_message16.png", 0)]
    public class OperatorLog : PluginBase
    {
        /// <summary>
        /// Upper bound on rows kept in the grid; AddMessage drops the bottom (oldest) row once the
        /// count reaches it, while _allMessages keeps growing.
        /// </summary>
        private const int MAX_MESSAGES = 100;
        /// <summary>
        /// Only ever set to true, by a LogMessage call with forceShow; nothing here sets it back to
        /// false.
        /// </summary>
        private bool _forceShowOnStartup;
        private OperatorLogContextMenu _operatorLogContextMenu;
        /// <summary>
        /// Static, so every OperatorLog instance subscribes in its constructor and receives changes
        /// raised by any instance; FireOnLogChanged raises it with a null sender.
        /// </summary>
        public static event EventHandler<OperatorLogEventArgs> OnLogChanged;

        /// <summary>
        /// List of all messages that need acknowledgement
        /// </summary>
        List<Message> _notAcknowledgedMessages = new List<Message>();

        /// <summary>
        /// List of all messages emitted by the operator log. This list is never cleared
        /// unless the user request to clear the operatorlog explictly
        /// </summary>
        List<Message> _allMessages = new List<Message>();

        /// <summary>
        /// Signalled on the UI thread once AddMessage has inserted the row, so the worker in
        /// LogMessage can select it afterwards; created unsignalled and reset by the worker after
        /// each message.
        /// </summary>
        AutoResetEvent _messageAddedComplete = new AutoResetEvent(false);
        /// <summary>
        /// Upper bound for that wait; if the row is not inserted within 2000 ms the worker goes on
        /// and selects whatever row 0 is at that moment.
        /// </summary>
        int _messageAddedWaitTime = 2000;//milliseconds
        
        public OperatorLog()
        {
            // Must run first, because the selection handler and the clear-log menu item used below
            // are created by InitializeComponent.
            InitializeComponent();

            _operatorLogContextMenu = new OperatorLogContextMenu();

            OperatorLog.OnLogChanged += new System.EventHandler<OperatorLogEventArgs>(OperatorLog_OnLogChanged);
            lvOperatorLog.SelectionChanged += new System.EventHandler(lvOperatorLog_SelectionChanged);
        }

        /// <summary>
        /// Enables the clear-log menu item only when the event says clearing is allowed, that is
        /// nothing awaits acknowledgement and at least one message exists.
        /// </summary>
        void OperatorLog_OnLogChanged(object sender, OperatorLogEventArgs e)
        {
            clearLogToolStripMenuItem.Enabled = e.EnableClearLog;
        }

        #region Public properties
        public bool ForceShowOnStartup
        {
            get { return _forceShowOnStartup; }
        }

        public bool ClearLogAllowed
        {
            // True only with no pending acknowledgements and a non-empty history: 3 messages with
            // 1 unacknowledged gives false, 3 messages all acknowledged gives true, and an empty
            // log gives false.
            get { return (_notAcknowledgedMessages.Count == 0) && (_allMessages.Count > 0); }
        }
        #endregion

        protected override void OnPluginInit()
        {
            // When the plugin has a top-bar icon, a click opens this plugin by name and a
            // right-click shows the operator log context menu.
            if (this.Plugin.TopBarStatusIcon != null)
            {
                Plugin.TopBarStatusIcon.SetOnClickAction(Plugin.Name);
                Plugin.TopBarStatusIcon.ResetToolTipOnDeactivate(false);
                Plugin.TopBarStatusIcon.SetRightClickPopup(_operatorLogContextMenu);

            }

            Translation.GetString("Operator.Log", "Operator Log");
            Translation.GetString("Operator.Log.ToolTip", "This is the operator log, used for information to the user");
        }

        public override void OnTranslation(string language)
        {
            base.OnTranslation(language);

            // Posted through BeginInvokeCheckDisposed so the icon tooltip is changed on the UI
            // thread rather than on the caller's thread.
            this.BeginInvokeCheckDisposed(() =>
            {

                if (this.Plugin.TopBarStatusIcon != null)
                {
                    Plugin.TopBarStatusIcon.SetToolTip(Translation.GetString("Operator.Log", "Operator Log"));
                }

            });
        }

        private void mtoolBarbtn_Click(object sender, EventArgs e)
        {
            // Activates the plugin only when it is hidden; a click while it is visible does
            // nothing.
            if (this.Visible == false)
            {
                Plugin.Activate(this, null);
            }
        }

        private void lvOperatorLog_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Negative row indices, such as the header row's -1, return early; afterwards rows 0,
            // 2, 4 and so on get a beige background, striping the grid.
            if (e.RowIndex < 0 || (lvOperatorLog.Rows.Count < e.RowIndex))
            {
                return;
            }

            if ((e.RowIndex % 2) == 0)
            {
                e.CellStyle.BackColor = Color.Beige;
            }
        }

        /// <summary>
        /// Returns at once; all work runs on a thread-pool worker. A malformed format string ends
        /// in the FormatException handler, and the message is dropped after that exception is
        /// logged. With forceShow the message goes through the acknowledgement path even at debug
        /// severity, and the plugin is shown if hidden.
        /// </summary>
        internal void LogMessage(bool forceShow, Severity severity, string source, string msg, params object[] args)
        {
            //we want to invoke the rest of the method but we also want to continue
            //and not wait for it so we start a thread and do that from a threadpool
            // thread. We don't care what thread QueueUserWorkItem selects.
            System.Threading.ThreadPool.QueueUserWorkItem(
                delegate
                {

                    if (forceShow)
                    {
                        _forceShowOnStartup = forceShow;
                    }

                    try
                    {
                        //lock around the logging section to prevent threads from
                        //interfering with each other when this is called from several threads
                        //because the startup sequence runs several things at once
                        lock (btnAck)
                        {
                            // Formatting happens inside the worker, so args are read later on
                            // another thread; with args null or empty, msg is used verbatim,
                            // braces included.
                            if (args != null && args.Length > 0)
                            {
                                msg = String.Format(msg, args);
                            }

                            Image icon = null;

                            // The 24-pixel grid icon is looked up by key; every severity other
                            // than error and warning gets the Info image.
                            if (severity == Severity.Error)
                            {
                                icon = imageList24.Images["Error"];
                            }
                            else if (severity == Severity.Warning)
                            {
                                icon = imageList24.Images["Warning"];
                            }
                            else
                            {
                                icon = imageList24.Images["Info"];
                            }

                            // The timestamp is taken on the worker, so it marks when the work item
                            // ran rather than when LogMessage was called.
                            DateTime time = DateTime.Now;
                            // The internal logger gets the source prefixed with "OperatorLog/",
                            // while the grid and the Message keep the bare source.
                            Logger.Internal.LogMessage(severity, "OperatorLog/" + source, msg);

                            Message m = new Message(icon, severity, time, source, msg);
                            // Every message, debug included, is stored and added to the grid; only
                            // forced or non-debug messages continue into the acknowledgement path
                            // below.
                            AddMessage(m);

                            //if this should be shown, add it to the list of not acknowledged messages
                            //debug messages are never shown to the operator
                            if (forceShow || (m.Severity != Severity.Debug && m.Severity != Severity.Debug))
                            {
                                // Focus moves only once the window handle exists, because
                                // SetInputFocusToList posts through BeginInvoke, which needs a
                                // handle.
                                if (IsHandleCreated)
                                {
                                    //set the focus on the list to enable the user to press space and acknowledge all
                                    SetInputFocusToList();
                                }

                                // From here the message counts as pending until AcknowledgeAll
                                // empties the list; while it is pending, OnLogChanged keeps the
                                // clear-log item disabled.
                                AddNotAcknowledgedMessage(m);

                                if (_notAcknowledgedMessages.Count > 0)
                                {
                                    // When the panel is hidden, UpdateAcknowledgePanel is posted
                                    // to show it and re-lay out the grid, and the panel's
                                    // VisibleChanged handler then fills it from the selected row.
                                    // Otherwise the panel is already up, so the worker waits for
                                    // the row insertion and selects row 0, whose SelectionChanged
                                    // refreshes the panel.
                                    if (panel1.Visible == false && IsHandleCreated)//if the form was just made visible, selection changed is not fired
                                    {//so we queue up another call (enlarged) behind this one

                                        UpdateAcknowledgePanel();
                                    }
                                    else //else we wait untill the AddMessage call has finished
                                    {
                                        _messageAddedComplete.WaitOne(_messageAddedWaitTime);

                                        if (IsHandleCreated)
                                        {
                                            SelectLatestMessage();
                                        }
                                    }
                                }
                            }

                            // Cleared after every message so a later wait cannot return on this
                            // message's signal; in the hidden-panel branch the event was not
                            // waited on.
                            _messageAddedComplete.Reset();

                            //notify the startpage
                            MainForm.theApp.NewOperatorLogEntry(msg, severity, forceShow);

                            //and also make sure the icon is active
                            ActivateStatusIcon(msg, severity);
                        }

                        // Showing runs outside the btnAck lock, so other workers can log while the
                        // plugin is being activated.
                        if (this.Visible == false)
                        {
                            if (forceShow)
                            {
                                ShowPlugin();
                            }
                        }

                    }
                    catch (FormatException formatException)
                    {
                        Logger.Internal.LogException(formatException); //but we don't want to fail because of this
                    }
                    catch (Exception ex)
                    {
                        // Any other failure in the worker is logged the same way; LogMessage has
                        // already returned, so nothing reaches its caller.
                        Logger.Internal.LogException(ex);
                    }
                });
        }

        private void SetInputFocusToList()
        {
            // Posts the focus change to the UI thread and returns immediately.
            BeginInvoke((System.Windows.Forms.MethodInvoker)delegate()
            {
                lvOperatorLog.Focus();
            });
        }

        private void AddMessageToList(Message message)
        {
            // The lock guards only the Add; OnLogChanged is raised afterwards on the calling
            // thread, outside the lock.
            lock (_allMessages)
            {
                _allMessages.Add(message);
            }

            FireOnLogChanged();
        }

        private void ClearMessageList()
        {
            // Empties the full history only; pending acknowledgements stay as they are, and
            // ClearLogAllowed is false until a new message arrives.
            lock (_allMessages)
            {
                _allMessages.Clear();
            }

            FireOnLogChanged();
        }

        private void AddNotAcknowledgedMessage(Message newMessage)
        {
            // Same pattern as the history list: lock only around the Add, then raise OnLogChanged
            // so the clear-log item reflects the new pending count.
            lock (_notAcknowledgedMessages)
            {
                _notAcknowledgedMessages.Add(newMessage);
            }

            FireOnLogChanged();
        }

        private void ClearNotAcknowledgedMessages()
        {
            lock (_notAcknowledgedMessages)
            {
                _notAcknowledgedMessages.Clear();
            }

            FireOnLogChanged();
        }

        private void FireOnLogChanged()
        {
            if (OnLogChanged != null)
            {
                // Both flags are computed at the moment of raising: whether anything is pending,
                // and ClearLogAllowed.
                OnLogChanged(null, new OperatorLogEventArgs((_notAcknowledgedMessages.Count > 0), ClearLogAllowed));
            }
        }

        private void ActivateStatusIcon(string msg, Severity severity)
        {
            //change icon and tooltip of statusicon
            if (this.Plugin.TopBarStatusIcon != null)
            {
                // Maps severity to icon and active time: debug gives Info for Long, warning gives
                // Warning for Long, error gives Error Continuous. Any other severity keeps
                // default(IconType) and Long. The tooltip becomes the formatted message text.
                IconType icontype = default(IconType);
                TimeActive time = TimeActive.Long;

                switch (severity)
                {
                    case Severity.Debug:
                        icontype = IconType.Info;
                        time = TimeActive.Long;
                        break;
                    case Severity.Warning:
                        icontype = IconType.Warning;
                        time = TimeActive.Long;
                        break;
                    case Severity.Error:
                        icontype = IconType.Error;
                        time = TimeActive.Continuous;
                        break;
                }

                //Set icon and time active
                this.Plugin.TopBarStatusIcon.Activate(icontype, time, Flashing.Short, false);

                //Set tooltip
                this.Plugin.TopBarStatusIcon.SetToolTip(msg);
            }
        }

        private void ShowPlugin()
        {
            // With no Plugin yet, a thread-pool worker polls every 100 ms until it is assigned and
            // then calls ShowPlugin again, which takes the first branch; while Plugin stays null
            // the worker keeps polling.
            if (this.Plugin != null)
            {
                this.Plugin.Activate(this, null);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(delegate(object obj)
                {
                    //wait to avoid bad performance when displaying the window
                    while (this.Plugin == null)
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                    ShowPlugin();
                });
            }
        }

        private void AddMessage(Message msg)
        {
            // Null messages are ignored. The history add happens on the calling thread; the grid
            // change is posted with BeginInvoke so the worker does not block on the UI thread
            // here.
            if (msg != null)
            {
                AddMessageToList(msg);

                try
                {
                    System.Windows.Forms.MethodInvoker a = delegate()
                    {
                        try
                        {
                            //remove the last row if we have too many rows
                            if (lvOperatorLog.Rows.Count >= MAX_MESSAGES)
                            {
                                // Rows are inserted at index 0, so the last row is the oldest;
                                // removing it before inserting keeps the grid at no more than
                                // MAX_MESSAGES rows, e.g. at 100 rows the oldest goes and the new
                                // one makes 100 again.
                                lvOperatorLog.Rows.RemoveAt(lvOperatorLog.Rows.Count - 1);
                            }

                            //add the new row
                            lvOperatorLog.Rows.Insert(0, new object[] { msg.Image, msg.DateTime.ToString(), msg.Source, msg.Text });
                            // The severity name in Tag is what EnlargeSelectedMessage matches on
                            // and what SelectedRowValid requires to be non-null.
                            lvOperatorLog.Rows[0].Tag = msg.Severity.ToString();

                            // Set only after a successful insert; if the insert throws, the
                            // waiting worker falls back to its 2000 ms timeout.
                            _messageAddedComplete.Set();
                        }
                        catch (Exception ex)
                        {
                            Logger.Internal.LogException(ex);
                        }
                    };

                    // BeginInvoke throws when the window handle is not yet created; that is caught
                    // and logged below, and the message then exists only in _allMessages.
                    BeginInvoke(a);
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                }
            }
        }

        private void clearLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ClearLog();
        }

        /// <summary>
        /// Removes all visible rows and clears notifications from
        /// startpage and statusicon in maintoolbar
        /// </summary>
        internal void ClearLog()
        {
            // Grid rows go first (posted to the UI thread if needed), then the history, then the
            // start page and icon state; the pending list is not touched here.
            ClearVisibleLog();

            ClearMessageList();
            ClearLogNotifications();
        }

        private delegate void ClearVisibleLogDelegate();

        private void ClearVisibleLog()
        {
            // When called off the grid's UI thread, the method re-posts itself there and returns,
            // so the rows are always cleared on the UI thread.
            if (lvOperatorLog.InvokeRequired)
            {
                lvOperatorLog.BeginInvoke(new ClearVisibleLogDelegate(ClearVisibleLog));
                return;
            }

            lvOperatorLog.Rows.Clear();
        }

        /// <summary>
        /// Clears the start-page entries and turns the top-bar icon off and back to its default
        /// tooltip.
        /// </summary>
        private void ClearLogNotifications()
        {
            //notify startpage
            MainForm.theApp.ClearOperatorLog();

            //reset maintoolbar icon status
            if (this.Plugin.TopBarStatusIcon != null)
            {
                this.Plugin.TopBarStatusIcon.Deactivate();
                this.Plugin.TopBarStatusIcon.ForceResetToolTip();
            }
        }

        private void btnAck_Click(object sender, EventArgs e)
        {
            AcknowledgeAll();
        }

        internal void AcknowledgeAll()
        {
            // Monitor locks are re-entrant, so ClearNotAcknowledgedMessages takes this same lock
            // again on the same thread. If another plugin is active, that plugin is reactivated
            // and this one hidden; otherwise the layout is refreshed, which hides the panel since
            // the list is now empty.
            lock (_notAcknowledgedMessages)
            {
                ClearNotAcknowledgedMessages();

                ClearLogNotifications();

                //Set the activation back to the previous active plugin
                if (MainForm.theRobView.ActivePlugin != null)
                {
                    MainForm.theRobView.ActivePlugin.Activate(this, null);

                    //Hide the operator log
                    this.Plugin.CloseOrHide();
                }
                else
                {
                    //if the operator log was not activated -> do as usual
                    UpdateAcknowledgePanel();
                }
            }
        }

        /// <summary>
        /// Parameterless delegate type, also reused by SelectLatestMessage and
        /// EnlargeSelectedMessage to marshal themselves to the UI thread.
        /// </summary>
        private delegate void UpdateAcknowledgePanelDelegate();

        /// <summary>
        /// Runs on the UI thread and shows the panel exactly while something is pending. Grid width
        /// is the client width minus the panel's left margin on both sides. With the designer sizes
        /// (client 853x513, panel at 12,2 sized 829x164), pending puts the grid at 12,178 sized
        /// 829x335; nothing pending puts it at 12,12 sized 829x493.
        /// </summary>
        private void UpdateAcknowledgePanel()
        {
            if (panel1.InvokeRequired)
            {
                panel1.BeginInvoke(new UpdateAcknowledgePanelDelegate(UpdateAcknowledgePanel));
                return;
            }

            panel1.Visible = (_notAcknowledgedMessages.Count > 0);

            Rectangle newRect = ClientRectangle;
            newRect.Width = newRect.Width - (panel1.Location.X * 2);

            if (_notAcknowledgedMessages.Count > 0)
            {
                //move the table of messages down
                Point p = panel1.Location;
                newRect.X = p.X;
                newRect.Y = panel1.Bottom + 12;
                newRect.Height -= newRect.Y;//decrease the height to make the table stay on the panel

                //set focus to table to allow space to ack
                lvOperatorLog.Focus();
            }
            else
            {
                newRect.X = panel1.Location.X;
                newRect.Y = 12;
                newRect.Height -= 20;
            }

            lvOperatorLog.Location = new Point(newRect.X, newRect.Y);
            lvOperatorLog.Size = new Size(newRect.Width, newRect.Height);
        }

        /// <summary>
        /// Selects the newest row (index 0) and makes its first cell current; the resulting
        /// SelectionChanged fills the panel when it is visible. An empty grid leaves the selection
        /// unchanged.
        /// </summary>
        private void SelectLatestMessage()
        {
            if (lvOperatorLog.InvokeRequired)
            {
                lvOperatorLog.BeginInvoke(new UpdateAcknowledgePanelDelegate(SelectLatestMessage));
                return;
            }

            try
            {
                //select the first row to get the panel to show the message
                if (lvOperatorLog.Rows.Count > 0)
                {
                    lvOperatorLog.Rows[0].Selected = true;
                    lvOperatorLog.CurrentCell = lvOperatorLog.Rows[0].Cells[0];
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Copies the selected row into the panel: the Tag severity name picks the 128-pixel image,
        /// with debug shown as Info and any other tag as the generic message image, and cells 1, 2
        /// and 3 give timestamp, source and text. Does nothing unless SelectedRowValid passes.
        /// </summary>
        private void EnlargeSelectedMessage()
        {
            if (panel1.InvokeRequired)
            {
                panel1.BeginInvoke(new UpdateAcknowledgePanelDelegate(EnlargeSelectedMessage));
                return;
            }

            if (SelectedRowValid())
            {
                DataGridViewRow selRow = lvOperatorLog.SelectedRows[0];

                object image = selRow.Tag;
                if (image.ToString() == Severity.Debug.ToString())
                {
                    pictureBox1.Image = imageList128.Images["Info"];
                }
                else if (image.ToString() == Severity.Warning.ToString())
                {
                    pictureBox1.Image = imageList128.Images["Warning"];
                }
                else if (image.ToString() == Severity.Error.ToString())
                {
                    pictureBox1.Image = imageList128.Images["Error"];
                }
                else
                {
                    //Just take a random image
                    pictureBox1.Image = Properties.Resources.message;
                }

                lblTimeStampAndSource.Text = selRow.Cells[1].Value.ToString() + " - " + selRow.Cells[2].Value.ToString();
                lblMessage.Text = selRow.Cells[3].Value.ToString();
            }
        }

        private delegate bool SelectedRowValidDelegate();

        /// <summary>
        /// Off the UI thread it posts itself and blocks in EndInvoke until the UI thread answers. A
        /// row counts as valid only when it has cells, a Tag and no null cell value, which the
        /// ToString calls in EnlargeSelectedMessage depend on.
        /// </summary>
        private bool SelectedRowValid()
        {
            if (lvOperatorLog.InvokeRequired)
            {
                return (bool)lvOperatorLog.EndInvoke(lvOperatorLog.BeginInvoke(new SelectedRowValidDelegate(SelectedRowValid)));
            }

            if ((lvOperatorLog.SelectedRows != null) && (lvOperatorLog.SelectedRows.Count > 0))
            {
                DataGridViewRow row = lvOperatorLog.SelectedRows[0];

                if ((row != null) && (row.Cells != null) && (row.Cells.Count > 0) && (row.Tag != null))
                {
                    for (int i = 0; i < row.Cells.Count; i++)
                    {
                        if (row.Cells[i].Value == null)
                        {
                            return false;
                        }
                    }

                    return true;

                }
            }

            return false;
        }

        /// <summary>
        /// Refreshes the panel only while it is visible and something is pending, so selecting rows
        /// after acknowledgement changes nothing.
        /// </summary>
        private void lvOperatorLog_SelectionChanged(object sender, EventArgs e)
        {
            //When the panel is visible show the full message in the panel
            if (_notAcknowledgedMessages.Count > 0 && panel1.Visible)
            {
                EnlargeSelectedMessage();
            }
        }

        /// <summary>
        /// Covers a panel that has just become visible without any selection change, the case noted
        /// in LogMessage.
        /// </summary>
        private void panel1_VisibleChanged(object sender, EventArgs e)
        {
            if (_notAcknowledgedMessages.Count > 0 && panel1.Visible)
            {
                EnlargeSelectedMessage();
            }
        }

        private void acknowledgeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //just call the same method that ack all event calls
            AcknowledgeAll();
        }

        private void OperatorLog_SizeChanged(object sender, EventArgs e)
        {
            //re-layout when we get a sizechange because especially the vertical scrollbar
            //can vanish and it will drift the columns around when using per pixel adjustment like we have here
            //so always re-layout when the size changes
            UpdateAcknowledgePanel();
        }

        #region dispose
        #region Windows Forms Designer generated code

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// 128-pixel images for the panel, keyed Info, Warning and Error.
        /// </summary>
        private System.Windows.Forms.ImageList imageList128;
        /// <summary>
        /// Columns in order are severity image, timestamp, source and message;
        /// EnlargeSelectedMessage reads cells 1 to 3 by position.
        /// </summary>
        private System.Windows.Forms.DataGridView lvOperatorLog;
        private System.Windows.Forms.DataGridViewImageColumn dataGridViewImageColumn1;
        /// <summary>
        /// 24-pixel images for the grid's severity column; their list order differs from
        /// imageList128, but every lookup goes by key.
        /// </summary>
        private System.Windows.Forms.ImageList imageList24;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblTimeStampAndSource;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem clearLogToolStripMenuItem;
        /// <summary>
        /// Besides being the acknowledge button, this is the object LogMessage locks to serialize
        /// its workers.
        /// </summary>
        private System.Windows.Forms.Button btnAck;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripStatusButton;
        private System.Windows.Forms.ToolStripMenuItem acknowledgeToolStripMenuItem;
        private System.Windows.Forms.DataGridViewImageColumn ColSeverity;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColTimeStamp;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColSource;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColMessage;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OperatorLog));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.imageList128 = new System.Windows.Forms.ImageList(this.components);
            this.lvOperatorLog = new System.Windows.Forms.DataGridView();
            this.ColSeverity = new System.Windows.Forms.DataGridViewImageColumn();
            this.ColTimeStamp = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColSource = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColMessage = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.clearLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList24 = new System.Windows.Forms.ImageList(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnAck = new System.Windows.Forms.Button();
            this.lblTimeStampAndSource = new System.Windows.Forms.Label();
            this.lblMessage = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.contextMenuStripStatusButton = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.acknowledgeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dataGridViewImageColumn1 = new System.Windows.Forms.DataGridViewImageColumn();
            ((System.ComponentModel.ISupportInitialize)(this.lvOperatorLog)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.contextMenuStripStatusButton.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList128
            // 
            this.imageList128.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList128.ImageStream")));
            this.imageList128.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList128.Images.SetKeyName(0, "Info");
            this.imageList128.Images.SetKeyName(1, "Warning");
            this.imageList128.Images.SetKeyName(2, "Error");
            // 
            // lvOperatorLog
            // 
            this.lvOperatorLog.AllowUserToAddRows = false;
            this.lvOperatorLog.AllowUserToDeleteRows = false;
            this.lvOperatorLog.AllowUserToResizeRows = false;
            this.lvOperatorLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvOperatorLog.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.lvOperatorLog.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.lvOperatorLog.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.lvOperatorLog.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColSeverity,
            this.ColTimeStamp,
            this.ColSource,
            this.ColMessage});
            this.lvOperatorLog.ContextMenuStrip = this.contextMenuStrip1;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.lvOperatorLog.DefaultCellStyle = dataGridViewCellStyle2;
            this.lvOperatorLog.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.lvOperatorLog.Location = new System.Drawing.Point(12, 172);
            this.lvOperatorLog.MultiSelect = false;
            this.lvOperatorLog.Name = "lvOperatorLog";
            this.lvOperatorLog.ReadOnly = true;
            this.lvOperatorLog.RowHeadersVisible = false;
            this.lvOperatorLog.RowHeadersWidth = 52;
            this.lvOperatorLog.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.lvOperatorLog.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.lvOperatorLog.ShowCellErrors = false;
            this.lvOperatorLog.ShowEditingIcon = false;
            this.lvOperatorLog.ShowRowErrors = false;
            this.lvOperatorLog.Size = new System.Drawing.Size(829, 329);
            this.lvOperatorLog.TabIndex = 4;
            this.lvOperatorLog.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.lvOperatorLog_CellFormatting);
            // 
            // ColSeverity
            // 
            this.ColSeverity.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.ColSeverity.HeaderText = "Severity";
            this.ColSeverity.Name = "ColSeverity";
            this.ColSeverity.ReadOnly = true;
            this.ColSeverity.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.ColSeverity.Width = 89;
            // 
            // ColTimeStamp
            // 
            this.ColTimeStamp.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.ColTimeStamp.HeaderText = "TimeStamp";
            this.ColTimeStamp.Name = "ColTimeStamp";
            this.ColTimeStamp.ReadOnly = true;
            this.ColTimeStamp.Width = 113;
            // 
            // ColSource
            // 
            this.ColSource.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.ColSource.HeaderText = "Source";
            this.ColSource.Name = "ColSource";
            this.ColSource.ReadOnly = true;
            this.ColSource.Width = 83;
            // 
            // ColMessage
            // 
            this.ColMessage.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColMessage.HeaderText = "Message";
            this.ColMessage.Name = "ColMessage";
            this.ColMessage.ReadOnly = true;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.clearLogToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(157, 30);
            // 
            // clearLogToolStripMenuItem
            // 
            this.clearLogToolStripMenuItem.Name = "clearLogToolStripMenuItem";
            this.clearLogToolStripMenuItem.Size = new System.Drawing.Size(156, 26);
            this.clearLogToolStripMenuItem.Text = "Clear log";
            this.clearLogToolStripMenuItem.Enabled = false;
            this.clearLogToolStripMenuItem.Click += new System.EventHandler(this.clearLogToolStripMenuItem_Click);
            // 
            // imageList24
            // 
            this.imageList24.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList24.ImageStream")));
            this.imageList24.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList24.Images.SetKeyName(0, "Error");
            this.imageList24.Images.SetKeyName(1, "Info");
            this.imageList24.Images.SetKeyName(2, "Warning");
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this.btnAck);
            this.panel1.Controls.Add(this.lblTimeStampAndSource);
            this.panel1.Controls.Add(this.lblMessage);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Location = new System.Drawing.Point(12, 2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(829, 164);
            this.panel1.TabIndex = 6;
            this.panel1.Visible = false;
            this.panel1.VisibleChanged += new System.EventHandler(this.panel1_VisibleChanged);
            // 
            // btnAck
            // 
            this.btnAck.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAck.BackColor = System.Drawing.Color.Transparent;
            this.btnAck.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAck.Image = global::DRAVEVIO.Robotics.Paint.RobView.Properties.Resources.message_ok;
            this.btnAck.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnAck.Location = new System.Drawing.Point(683, 60);
            this.btnAck.Name = "btnAck";
            this.btnAck.Size = new System.Drawing.Size(143, 78);
            this.btnAck.TabIndex = 10;
            this.btnAck.Text = "Acknowledge All";
            this.btnAck.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnAck.UseVisualStyleBackColor = false;
            this.btnAck.Click += new System.EventHandler(this.btnAck_Click);
            // 
            // lblTimeStampAndSource
            // 
            this.lblTimeStampAndSource.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTimeStampAndSource.AutoEllipsis = true;
            this.lblTimeStampAndSource.BackColor = System.Drawing.Color.Transparent;
            this.lblTimeStampAndSource.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTimeStampAndSource.Location = new System.Drawing.Point(138, 10);
            this.lblTimeStampAndSource.Name = "lblTimeStampAndSource";
            this.lblTimeStampAndSource.Size = new System.Drawing.Size(563, 23);
            this.lblTimeStampAndSource.TabIndex = 9;
            this.lblTimeStampAndSource.Text = "label2";
            // 
            // lblMessage
            // 
            this.lblMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMessage.AutoEllipsis = true;
            this.lblMessage.BackColor = System.Drawing.Color.Transparent;
            this.lblMessage.Font = new System.Drawing.Font("Arial", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMessage.Location = new System.Drawing.Point(136, 47);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(567, 91);
            this.lblMessage.TabIndex = 8;
            this.lblMessage.Text = "label1";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Image = global::DRAVEVIO.Robotics.Paint.RobView.Properties.Resources.message;
            this.pictureBox1.InitialImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.InitialImage")));
            this.pictureBox1.Location = new System.Drawing.Point(0, 10);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(128, 128);
            this.pictureBox1.TabIndex = 7;
            this.pictureBox1.TabStop = false;
            // 
            // contextMenuStripStatusButton
            // 
            this.contextMenuStripStatusButton.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.contextMenuStripStatusButton.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.acknowledgeToolStripMenuItem});
            this.contextMenuStripStatusButton.Name = "contextMenuStripStatusButton";
            this.contextMenuStripStatusButton.Size = new System.Drawing.Size(195, 30);
            // 
            // acknowledgeToolStripMenuItem
            // 
            this.acknowledgeToolStripMenuItem.Name = "acknowledgeToolStripMenuItem";
            this.acknowledgeToolStripMenuItem.Size = new System.Drawing.Size(194, 26);
            this.acknowledgeToolStripMenuItem.Text = "Acknowledge All";
            this.acknowledgeToolStripMenuItem.Click += new System.EventHandler(this.acknowledgeToolStripMenuItem_Click);
            // 
            // dataGridViewImageColumn1
            // 
            this.dataGridViewImageColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.dataGridViewImageColumn1.HeaderText = "Severity";
            this.dataGridViewImageColumn1.Name = "dataGridViewImageColumn1";
            this.dataGridViewImageColumn1.ReadOnly = true;
            this.dataGridViewImageColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // OperatorLog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(853, 513);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lvOperatorLog);
            this.Name = "OperatorLog";
            this.Text = "OperatorLog";
            this.SizeChanged += new System.EventHandler(this.OperatorLog_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.lvOperatorLog)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.contextMenuStripStatusButton.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #endregion

        /// <summary>
        /// Read-only record of one log entry, set once in the constructor. Entries live in
        /// _allMessages and _notAcknowledgedMessages, while the grid holds their image, timestamp
        /// string, source and text plus the severity name in the row Tag.
        /// </summary>
        private class Message
        {
            System.Drawing.Image _image;
            Severity _severity;
            DateTime _dateTime;
            string _source;
            string _message;

            public Message(Image image, Severity severity, DateTime datetime, string source, string message)
            {
                _image = image;
                _severity = severity;
                _dateTime = datetime;
                _source = source;
                _message = message;
            }

            public System.Drawing.Image Image
            {
                get { return _image; }
            }

            public Severity Severity
            {
                get { return _severity; }
            }

            /// <summary>
            /// Local time taken when the worker processed the message; the grid shows it through
            /// ToString, so its format follows the current culture.
            /// </summary>
            public DateTime DateTime
            {
                get { return _dateTime; }
            }

            public string Source
            {
                get { return _source; }
            }

            public string Text
            {
                get { return _message; }
            }
        }
    }
}
