using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RobotStudio.API.Internal;
using System.Linq;
using System.ComponentModel;

namespace DRAVEVIO.Robotics.RobotStudio
{
	/// <summary>
	/// Provides static functions for adding messages to the log
	/// </summary>
	public static class Logger
    {
		private static List<LogMessage> _messages = new List<LogMessage>();

		/// <summary>
		/// Collection of the captions for the predefined categories. 
		/// The ApplicationLogView will display the captions if available, otherwise
		/// the raw category text.
		/// </summary>
		public static Dictionary<string, string> CategoryCaptions { get; private set; }

		static Logger()
		{
			CategoryCaptions = new Dictionary<string, string>();
		}

		/// <summary>
		/// Raised when a <see cref="LogMessage"/> has been marked as activated
		/// by use of the ActivateMessage function
		/// </summary>
		public static event LogMessageActivatedEventHandler MessageActivated;
		[Obsolete("Replaced by MessageActivated")]
		public static event EventHandler LogMessageActivated;
		public static event LogMessageRemovedEventHandler LogMessageRemoved;
		public static event LogMessageAddedEventHandler LogMessageAdded;

		/// <summary>
		/// Adds a message to the The log
		/// </summary>
		/// <param name="msg">Message to be added</param>
		/// <param name="bringToFront">Indicates that the Log View should be brought to the front</param>
		public static void AddMessage(LogMessage msg, bool bringToFront)
		{
			// The lock guards only the list. The event is raised later on the main thread, so
			// handlers can run after other threads have changed the list.
			lock (_messages)
			{
				_messages.Add(msg);
			}
			// Messages can be added from any thread, but subscribers are always notified on the
			// main thread.
			RobotStudioAPI.RunOnMainThread(() =>
			{
				if (LogMessageAdded != null)
				{
					LogMessageAdded(null, new LogMessageAddedEventArgs(msg, bringToFront));
				}
			});
		}

		/// <summary>
		/// Adds a message to the The log
		/// </summary>
		/// <param name="msg">Message to be added</param>
		public static void AddMessage(LogMessage msg)
		{
			AddMessage(msg, false);
		}

		/// <summary>
		/// Adds a message to the The log
		/// </summary>
		/// <param name="message">Message text</param>
		public static void AddMessage(string message)
		{
			AddMessage(new LogMessage(message), false);
		}

		public static void AddMessage(string message, bool bringToFront)
		{
			AddMessage(new LogMessage(message), bringToFront);
		}

		public static void RemoveMessage(LogMessage msg)
		{
			lock (_messages)
			{
				// List.Remove uses LogMessage.Equals, so the first message with the same text,
				// category and severity is removed. That may be a different instance from msg.
				_messages.Remove(msg);
			}

			RobotStudioAPI.RunOnMainThread(() =>
			{
				if (LogMessageRemoved != null)
				{
					LogMessageRemoved(null, new LogMessageRemovedEventArgs(msg));
				}
			});
		}

		/// <summary>
		/// Clear messages from the log
		/// </summary>
		/// <param name="category">Category</param>
		public static void Clear(string category)
		{
			lock (_messages)
			{
				// Clear removes messages without raising LogMessageRemoved, unlike RemoveMessage.
				_messages.RemoveAll(m => m.Category == category);
			}
		}

		/// <summary>
		/// Clear all messages Log messages
		/// </summary>
		public static void Clear()
		{
			lock (_messages)
			{
				_messages.Clear();
			}
		}

		/// <summary>
		/// Gets all log messages for a specific category
		/// </summary>
		/// <param name="category"></param>
		/// <returns></returns>
		public static LogMessage[] GetMessages(string category)
		{
			lock (_messages)
			{
				// Returns a copy, so callers can enumerate it without holding the lock.
				return _messages.FindAll(m => m.Category == category).ToArray();
			}
		}

		/// <summary>
		/// Gets all the log messages
		/// </summary>
		public static LogMessage[] GetMessages()
		{
			lock (_messages)
			{
				return _messages.ToArray();
			}
		}

		[Obsolete("Replaced by ActivateMessage2")]
		public static void ActivateMessage(LogMessage msg)
		{
			if (LogMessageActivated != null)
				LogMessageActivated(msg, EventArgs.Empty);
		}

		/// <summary>
		/// The obsolete event is raised first and outside the try block, so an exception from its
		/// handlers reaches the caller. The message's own handlers run before the static event.
		/// </summary>
		public static void ActivateMessage(object sender, LogMessage message)
		{
#pragma warning disable CS0618 // Type or member is obsolete
			ActivateMessage(message);
#pragma warning restore CS0618 // Type or member is obsolete
			LogMessageActivatedEventArgs args = new LogMessageActivatedEventArgs(message);
			try
			{
				message.OnActivated(args);
				MessageActivated?.Invoke(sender, args);
			}
			catch (Exception ex)
			{
				// Handler exceptions are logged here. The default handling below can still run
				// when Handled was not set.
				Diagnostics.ApplicationLogger.LogException(ex);
			}

			// Only plain LogMessage instances get the default dialog. Subclasses are expected to
			// handle activation themselves, which matches CanActivate.
			if (args.Handled == false && message.GetType() == typeof(LogMessage))
			{
				DefaultHandleActivatedMessage(message);
			}
		}

		/// <summary>
		/// Shows the message in a modal read-only text window. Escape closes it only when no
		/// modifier key is held.
		/// </summary>
		private static void DefaultHandleActivatedMessage(LogMessage message)
		{
			// Ok, No-one actually handled this event.. Sorcery!
			Form form = new Form()
			{
				TopMost = true,
				ShowInTaskbar = false,
				StartPosition = FormStartPosition.CenterParent,
				Width = 640,
				Height = 400,
				ShowIcon = false,
				Text = "DRAVEVIO RobotStudio",
				KeyPreview = true
			};

			TextBox box = new TextBox()
			{
				Multiline = true,
				Dock = DockStyle.Fill,
				ReadOnly = true,
				ScrollBars = ScrollBars.Vertical,
				Text = String.Concat(
					message.TimeStamp,
					System.Environment.NewLine,
					message.Category,
					System.Environment.NewLine,
					message.Text,
					System.Environment.NewLine,
					System.Environment.NewLine,
					message.DetailedText
					)
			};

			form.Controls.Add(box);

			form.KeyPress += (sender, e) =>
			{
				if (Control.ModifierKeys != Keys.None) return;
				if (e.KeyChar == (char)Keys.Escape)
				{
					form.Close();
				}
			};
			form.ShowDialog();
		}
	}

    //
    // Summary:
    //     Defines a message to log
    public class LogMessage
    {
        private static int _sequenceNumber;

        //
        // Summary:
        //     Gets the detailed text
        public string DetailedText { get; private set; }
        //
        // Summary:
        //     Gets the category
        public string Category { get; private set; }
        //
        // Summary:
        //     Gets the time for when the message was created
        public DateTime TimeStamp { get; private set; }
        //
        // Summary:
        //     Gets/sets the log message severity
        public LogMessageSeverity Severity { get; private set; }
        //
        // Summary:
        //     A number that can be used for chronological ordering
        public int SequenceNumber { get; private set; }
        //
        // Summary:
        //     The string resource id of a help topic for this addin.
        public string HelpTopic { get; private set; }

        /// <summary>
        /// Equality ignores timestamp, sequence number and detailed text. A null Text throws here,
        /// while GetHashCode treats null Text as 0.
        /// </summary>
        public override bool Equals(object obj)
        {
            var logMessage = obj as LogMessage;
            if (logMessage == null) return false;

            return Text.Equals(logMessage.Text) && Category.Equals(logMessage.Category) && Severity.Equals(logMessage.Severity);
        }

        public override int GetHashCode()
        {
            return Text == null ? 0 : Text.GetHashCode();
        }

        //
        // Summary:
        //     Initializes a new instance of the DRAVEVIO.Robotics.RobotStudio.LogMessage class
        //
        // Parameters:
        //   text:
        //     The (non-html) message
        //
        //   detailedText:
        //     The detailed (non-html) message
        //
        //   category:
        //     Category
        //
        //   severity:
        //     Message severity
        public LogMessage(string text, string detailedText, string category, LogMessageSeverity severity, string helpTopic)
        {
            this.Text = text;
            this.DetailedText = detailedText;
            this.Category = category;
            this.Severity = severity;
            this.HelpTopic = helpTopic;
            // The increment is not atomic, so messages created at the same time on different
            // threads can share a number.
            this.SequenceNumber = LogMessage._sequenceNumber++;
            TimeStamp = DateTime.Now;
        }
        /// <summary>
        /// Note the argument order: detailed text is placed after category in the next overload,
        /// but not here.
        /// </summary>
        public LogMessage(string text, string category, LogMessageSeverity severity, string helpTopic)
          : this(text, string.Empty, category, severity, helpTopic)
        { }
        //
        // Summary:
        //     Initializes a new instance of the DRAVEVIO.Robotics.RobotStudio.LogMessage class
        //
        // Parameters:
        //   text:
        //     The (non-html) message
        //
        //   category:
        //     Category
        //
        //   detailedText:
        //     The detailed (non-html) message
        //
        //   severity:
        //     Message severity
        public LogMessage(string text, string category, string detailedText, LogMessageSeverity severity)
          : this(text, detailedText, category, severity, String.Empty)
        {

        }
        //
        // Summary:
        //     Initializes a new instance of the DRAVEVIO.Robotics.RobotStudio.LogMessage class
        //
        // Parameters:
        //   text:
        //     The (non-html) message
        //
        //   category:
        //     Category
        public LogMessage(string text, string category, LogMessageSeverity severity)
          : this(text, String.Empty, category, severity, String.Empty)
        {

        }
        //
        // Summary:
        //     Initializes a new instance of the DRAVEVIO.Robotics.RobotStudio.LogMessage class
        //
        // Parameters:
        //   text:
        //     The (non-html) message
        //
        //   severity:
        //     Message severity
        public LogMessage(string text, LogMessageSeverity severity)
          : this(text, String.Empty, String.Empty, severity, string.Empty)
        {

        }
        //
        // Summary:
        //     Initializes a new instance of the DRAVEVIO.Robotics.RobotStudio.LogMessage class
        //
        // Parameters:
        //   text:
        //     The (non-html) message
        //
        //   category:
        //     Category
        public LogMessage(string text, string category)
          : this(text, String.Empty, category, LogMessageSeverity.Information, string.Empty)
        {

        }
        //
        // Summary:
        //     Initializes a new instance of the DRAVEVIO.Robotics.RobotStudio.LogMessage class
        //
        // Parameters:
        //   text:
        //     The (non-html) message
        public LogMessage(string text)
          : this(text, string.Empty, string.Empty, LogMessageSeverity.Information, string.Empty)
        {

        }

        //
        // Summary:
        //     Gets the message text
        public string Text { get; private set; }

        public event LogMessageActivatedEventHandler MessageActivated;

        internal void OnActivated(LogMessageActivatedEventArgs args)
        {
            MessageActivated?.Invoke(this, args);
        }

        /// <summary>
        /// Gets a value that determines if an user is allowed to call ActivateMessage on this message.
        /// </summary>
        public virtual bool CanActivate => GetType() != typeof(LogMessage);
    }
}
