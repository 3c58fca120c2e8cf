using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Threading;

using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogCommon;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogGridView.Controls;



namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogGridView
{
	[PluginInfo("Event view", "Diagnostics", "eventLog24.png", "first_aid_box32.png")]
	[PluginIcon("Event View", "Event view", "eventLog32.png")]
	public partial class EventLogGridViewForm : PluginBase
	{
		/// <summary>
		/// This counter is shared by all instances. Each new form takes the next value, starting at
		/// 1.
		/// </summary>
		private static int count = 1;
		private int id; // This plugin can be opened several times, each instance gets a unique id
		        
		private readonly int MAX_TABLE_ENTRIES = 10000; // Max number of entries shown
		private IEventLogMessageBroker m_broker;

        
		// Messages is buffered here before being sent to the gui thread to avoid rendering on every message
		private List<IEventLogMessage> m_messageBuffer = new List<IEventLogMessage>();
        /// <summary>
        /// creates a timer to show the buffered messages
        /// </summary>
		System.Windows.Forms.Timer m_timer = new System.Windows.Forms.Timer();
        
        /// <summary>
        /// False if we should continue to show new messages
        /// True = Supress mode
        /// </summary>
		bool m_supress;

		/// <summary>
		/// EventLogGridViewForm constructor
		/// </summary>
		public EventLogGridViewForm()
		{
			id = count++;
			InitializeComponent();
			m_timer.Interval = 1000; // Every second the buffered messages are shown
			m_timer.Tick += new EventHandler(m_timer_Tick);
			m_timer.Start();

			dgvEventLog.SelectionChanged += new EventHandler(dgvEventLog_SelectionChanged);
		}

        /// <summary>
        /// Logical start up method for the plug-in
        /// </summary>
		protected override void OnPluginInit()
		{
			//// The menu shall be merged with the menu strip of RobView.
			Plugin.Menu = this.toolStrip;

			base.OnPluginInit();

            // The load runs on a pool thread so the UI thread stays responsive during the database
            // query. Grid updates are marshalled back through BeginInvoke.
            ThreadPool.QueueUserWorkItem(delegate
            {
                DateTime now = DateTime.Now;
                try
                {
                    SetLoadingScreen(true);
                    Logger.Internal.LogDebugMessage("EventLogGridView", "Time to show loading screen " + DateTime.Now.Subtract(now).TotalMilliseconds + "ms");
                    now = DateTime.Now;

                    if (EventLogBrokerFactory.Current.Error)
                    {
                        Logger.Operator.LogWarningMessage(true, "EventLog", "Could not connect to Database, see previous erros and internal log for more details");
                        // Without stored messages the live ones still show. Returning here still
                        // runs the finally block, so the loading screen is always hidden.
                        EventLogBrokerFactory.Current.NewEventLogMessageEvent += new NewEventLogMessage(Current_NewEventLogMessageEvent);
                        SetDataSource();
                        return;
                    }
                    GetBroker();
                    Logger.Internal.LogDebugMessage("EventLogGridView", "Time to getBroker " + DateTime.Now.Subtract(now).TotalMilliseconds + "ms");
                    now = DateTime.Now;

                    // The subscription is made before the query, so messages raised during the load
                    // are buffered. The timer adds only ids not yet in the table.
                    EventLogBrokerFactory.Current.NewEventLogMessageEvent += new NewEventLogMessage(Current_NewEventLogMessageEvent);

                    IList<IEventLogMessage> eventLogMessages = GetTopMessages();
                    Logger.Internal.LogDebugMessage("EventLogGridView", "Time to GetTopMessages " + DateTime.Now.Subtract(now).TotalMilliseconds + "ms");
                    now = DateTime.Now;

                    // Convert the messages and add them to the TDS
                    lock (eventLogTDS)
                    {
                        if (eventLogMessages != null)
                        {
                            List<IEventLogMessage> notInTable = new List<IEventLogMessage>();
                            foreach (IEventLogMessage message in eventLogMessages)
                            {
                                if (eventLogTDS.EventLogMessage.FindByEventLogMessageId(message.EventLogMessageId) == null)
                                {
                                    notInTable.Add(message);
                                }
                            }
                            eventLogMessages = notInTable;
                        }
                        eventLogTDS.EventLogMessage.AddToTable(eventLogMessages);
                    }
                    Logger.Internal.LogDebugMessage("EventLogGridView", "Time to ConvertToTable " + DateTime.Now.Subtract(now).TotalMilliseconds + "ms");
                    now = DateTime.Now;

                    Logger.Internal.LogDebugMessage("EventLogGridView", "Time to attatch to event " + DateTime.Now.Subtract(now).TotalMilliseconds + "ms");
                    now = DateTime.Now;

                    SetDataSource();
                    Logger.Internal.LogDebugMessage("EventLogGridView", "Time to SetDataSource " + DateTime.Now.Subtract(now).TotalMilliseconds + "ms");
                    now = DateTime.Now;
                }
                catch (Exception error)
                {
                    Logger.Internal.LogException(error);
                }
                finally
                {
                    SetLoadingScreen(false);
                    Logger.Internal.LogDebugMessage("EventLogGridView", "Time to hide loading screeen " + DateTime.Now.Subtract(now).TotalMilliseconds + "ms");
                }
            });
		}

        private void SetDataSource()
        {
            // The data source is bound on the UI thread, after the table has been filled on the
            // pool thread. The host inits a plug-in before it places its page, so the grid may have
            // no handle yet to post through: then the binding waits for the handle.
            EventHandler bind = null;
            bind = delegate
            {
                dgvEventLog.HandleCreated -= bind;
                dgvEventLog.BeginInvoke(new MethodInvoker(delegate
                {
                    dgvEventLog.DataSource = eventLogMessageBindingSource;
                    dgvEventLog.SetSortOnTimestamp();
                    if (dgvEventLog.Rows.Count > 0)
                    {
                        dgvEventLog.FirstDisplayedScrollingRowIndex = 0;
                    }
                }));
            };
            dgvEventLog.HandleCreated += bind;
            if (dgvEventLog.IsHandleCreated)
            {
                bind(dgvEventLog, EventArgs.Empty);
            }
        }

		/// <summary>
		/// Clear used resources
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The handler is removed from the broker factory before disposing. Otherwise the
			// factory's event would keep this form reachable and keep calling into it.
			m_timer.Tick -= new EventHandler(m_timer_Tick);
			m_timer.Stop();
			EventLogBrokerFactory.Current.NewEventLogMessageEvent -= new NewEventLogMessage(Current_NewEventLogMessageEvent);
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region EventHandlers
		/// <summary>
		/// Shows the customize view form, to set description and solution, for selected event
		/// </summary>
		private void mnuCustomize_Click(object sender, EventArgs e)
		{
			// The customize form binds to a single message number, so it opens only when exactly
			// one row is selected.
			if (dgvEventLog.SelectedRows != null && dgvEventLog.SelectedRows.Count == 1)
			{
				CustomizeErrorForm form = new CustomizeErrorForm();
                form.DataBind(dgvEventLog.GetSelectedRowsNumber());
				if (form.ShowDialog() == DialogResult.OK)
				{
					ShowSelectedMessageOnWebControl();
				}
			}
		}
        private void SetLoadingScreen(bool value)
        {
            if (IsHandleCreated || !IsDisposed)
            {
                if (value)
                {
                    API.GUI.ShowProgress("Loading...", Plugin, dgvEventLog, -1);
                }
                else
                {
                    API.GUI.HideProgress(Plugin);
                }
            }
        }
		/// <summary>
		/// Add new messages to the buffer, they are shown in the gui when m_timer_Tick is called
		/// </summary>
		void Current_NewEventLogMessageEvent(object sender, IEventLogMessage eventLogMessage)
		{
			// The broker event can be raised on a thread other than the UI thread, so every access
			// to the buffer is locked. The timer tick takes the same lock before it drains the
			// buffer.
			lock (m_messageBuffer)
			{
				m_messageBuffer.Add(eventLogMessage);
			}
		}

		/// <summary>
		/// Shows the buffered messaged in the grid
		/// </summary>
		void m_timer_Tick(object sender, EventArgs e)
		{
			// While paused, incoming messages keep collecting in the buffer. They are all added on
			// the first tick after resuming, and LimitTableEntries then trims the table.
			if (m_supress)
			{
				return;
			}

			lock (m_messageBuffer)
			{
				if (m_messageBuffer.Count == 0)
				{
					return;
				}

				foreach (IEventLogMessage eventLogMessage in m_messageBuffer)
				{	
					// The lock order is the buffer first, then the table. Any other code that
					// holds both locks must take them in this order so the two cannot deadlock.
					lock (eventLogTDS)
					{
						// A message can arrive both in the initial load and through the event, so
						// rows are added only when their id is not already in the table.
						if (eventLogTDS.EventLogMessage.FindByEventLogMessageId(eventLogMessage.EventLogMessageId) == null)
						{
							eventLogTDS.EventLogMessage.ConvertToRowAndAddToTDS(eventLogMessage);
						}
					}
				}
				// The buffer is cleared while still inside the lock, so a message added during the
				// drain is neither lost nor added twice.
				m_messageBuffer.Clear();
			}

			lock (eventLogTDS)
			{
				// This runs on every non-empty tick. The table grows past MAX_TABLE_ENTRIES only
				// between ticks; the initial load of 5000 stays below the limit.
				eventLogTDS.EventLogMessage.LimitTableEntries(MAX_TABLE_ENTRIES);
			}

			if (IsHandleCreated && !IsDisposed)
			{
				dgvEventLog.BeginInvoke(new MethodInvoker(delegate
				{
					// Setting FirstDisplayedScrollingRowIndex on an empty grid throws, hence the
					// row count check.
					if (dgvEventLog.Rows.Count > 0)
					{
						dgvEventLog.FirstDisplayedScrollingRowIndex = 0;
					}
					dgvEventLog.Refresh();
				}));
			}
		}
		#endregion EventHandlers
		/// <summary>
		/// Gets the most recent messages from the database if m_broker is set
		/// logs a warning on failure
		/// </summary>
		private IList<IEventLogMessage> GetTopMessages()
		{
			if (m_broker != null)
			{
				try
				{
					return m_broker.GetTopEventLogMessages(5000);
				}
				catch (Exception error)
				{
	                Logger.Operator.LogWarningMessage(true, "Event view", "Error occurred while trying to get data from database, see internal log for more details");
	                Logger.Internal.LogException(error);
				}
			}
			return null;
		}

		/// <summary>
		/// Sets m_broker
		/// </summary>
		private void GetBroker()
		{
			
			m_broker = EventLogBrokerFactory.Current.GetEventLogMessageBroker();
		}

		/// <summary>
		/// Tells the web control to show the selected view messages Description
		/// </summary>
		void dgvEventLog_SelectionChanged(object sender, EventArgs e)
		{
			try
			{
				ShowSelectedMessageOnWebControl();
			}
			catch (Exception error)
			{
				Logger.Internal.LogException(error);
			}
		}

		/// <summary>
		/// Tells the web control to show the selected view messages Description
		/// </summary>
		private void ShowSelectedMessageOnWebControl()
		{
			// Posting lets this be called from any thread. The selection is read when the posted
			// delegate runs, not when it is posted.
			dgvEventLog.BeginInvoke(new MethodInvoker(delegate
			{
				if (dgvEventLog.SelectedRows.Count == 1)
				{
					webControl.ShowDescription(dgvEventLog.GetSelectedRowsBody(), dgvEventLog.GetSelectedRowsNumber());
				}
				else
				{
					// With no row, or more than one row, selected, the detail panel is cleared.
					webControl.ShowDescription("");
				}
			}));
		}

		/// <summary>
		/// Save EventLog to text file
		/// </summary>
		#region EventHandlers
		private void tsbtnExtract_Click(object sender, EventArgs e)
		{

			SaveFileDialog dialog = new SaveFileDialog();
			dialog.AddExtension = true;
			dialog.DefaultExt = "txt";
			dialog.Filter = "Text files (*.txt)|*.txt";
			
			if (dialog.ShowDialog() == DialogResult.OK)
			{
                lock (eventLogTDS)
                {
                    // The table is locked while it is written to file, so the timer cannot add or
                    // trim rows mid-write.
                    EventLogController.SaveToFile(eventLogTDS.EventLogMessage, dialog.FileName);
                }
			}
		}

		/// <summary>
		/// Set selected messages to read
		/// </summary>
		private void tsbtnRead_Click(object sender, EventArgs e)
		{
            lock (eventLogTDS)
            {
                eventLogTDS.EventLogMessage.MarkAsRead();
            }

            ThreadPool.QueueUserWorkItem(delegate
            {
                // The refresh is posted to the UI thread because this code runs on a pool thread.
                this.BeginInvoke(new MethodInvoker(delegate
                {
                    dgvEventLog.Refresh();
                }));
                if (m_broker != null)
                {
                    // The database status is set for the whole time span of the table, from its
                    // oldest to its newest timestamp, not row by row.
                    m_broker.SetStatus(GetFromDate(), GetToDate(), EventLogMessageState.Read);
                }
            });
		}

		/// <summary>
		/// Get more recent date from tds
		/// </summary>
		private DateTime GetToDate()
		{
			// buggy tds or no messages
			if (eventLogTDS == null || eventLogTDS.EventLogMessage.Count == 0)
			{
				// With no rows this returns the current time, so GetFromDate and GetToDate
				// together give an empty span at now.
				return DateTime.Now;
			}

			// The first row is the seed; the loop keeps the latest timestamp. The name mostOldDate
			// holds the newest value here.
			DateTime mostOldDate = eventLogTDS.EventLogMessage[0].TimeStamp;
			lock (eventLogTDS)
			{foreach (EventLogTDS.EventLogMessageRow row in eventLogTDS.EventLogMessage)
			{
				if (row.TimeStamp.CompareTo(mostOldDate) > 0)
				{
					mostOldDate = row.TimeStamp;
				}
			}
			}
			return mostOldDate;
		}

		/// <summary>
		/// Get most old date from tds
		/// </summary>
		private DateTime GetFromDate()
		{
			// buggy tds or no messages
			if (eventLogTDS == null || eventLogTDS.EventLogMessage.Count == 0)
			{
				return DateTime.Now;
			}

			// The first row is the seed; the loop keeps the earliest timestamp.
			DateTime mostOldDate = eventLogTDS.EventLogMessage[0].TimeStamp;
            lock (eventLogTDS)
            {
                foreach (EventLogTDS.EventLogMessageRow row in eventLogTDS.EventLogMessage)
                {
                    if (row.TimeStamp.CompareTo(mostOldDate) < 0)
                    {
                        mostOldDate = row.TimeStamp;
                    }
                }
            }
			return mostOldDate;
		}

		/// <summary>
		/// Stops showing new messages
		/// </summary>
		private void tsSupress_Click(object sender, EventArgs e)
		{
			if (m_supress)
			{
				tsSupress.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogGridView.Properties.Resources.media_pause32;
				tsSupress.ToolTipText = Translation.GetString("Stops new messages from showing");
				m_supress = false;
			}
			else
			{
				m_supress = true;
				tsSupress.ToolTipText = Translation.GetString("Resume showing new messages");
				tsSupress.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogGridView.Properties.Resources.media_play32;
			}
		}

		/// <summary>
		/// Button pressed handler for resync of controller clocks
		/// </summary>
		private void btnSyncClocks_Click(object sender, EventArgs e)
		{
			EventLogController.SyncClocks(API);
		}
		#endregion EventHandlers
    }
}
