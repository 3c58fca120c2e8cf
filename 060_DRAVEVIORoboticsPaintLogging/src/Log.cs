/*
 * Queues log messages from static methods into one shared list, and a background thread hands them
 * in batches to each registered sink. Each instance of a concrete subclass links itself into a
 * static chain when built and unlinks itself in its finalizer. The first instance built also
 * creates the shared list, the wake-up event and the worker thread. Msg and Exception append to
 * the list and signal the event. The worker waits up to three seconds, drains the whole list,
 * passes the batch to Show on each sink in chain order, then sleeps half a second.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;

namespace DRAVEVIO.Robotics.Paint.Logging
{    
	public abstract class Log
	{
		/// <summary>
		/// Every value other than Clear is a distinct single bit.
		/// </summary>
		public enum Severity
		{
            Clear = 0,
            Info = 1, 
            Warning = 2,
            Error = 4,
            Debug = 8
        }

        /// <summary>
        /// Stays null until the first subclass instance is constructed, so messages logged before
        /// then are dropped.
        /// </summary>
        private static MessageList mMsgList = null;
        private static LogTask logTask = null;

        internal Log mNext;
		internal static Log mFirst;

		public abstract void Show (List<MsgType> messages);

        /// <summary>
        /// New sinks are pushed at the head of the chain, so the worker calls Show on the most
        /// recently created sink first.
        /// </summary>
        protected Log()
        {
            lock (this)
            { 
            if (mMsgList == null)
                {
                    mMsgList = new MessageList();
                    // This only preallocates storage; the list still grows past 10000 entries.
                    mMsgList.Capacity = 10000;

                    m_wait = new AutoResetEvent(false);

                    logTask = new LogTask();
                }

                this.mNext = mFirst;
                mFirst = this;
            }
        }

		/// <summary>
		/// Unlinks this sink: if it is the head, the head moves to its successor; otherwise the
		/// chain is walked to find its predecessor, and if none is found the chain is left
		/// unchanged.
		/// </summary>
		~Log()
		{
			lock(this)
			{
				if (this == mFirst)
				{
					mFirst = this.mNext;
				}
				else 
				{
					Log t = mFirst;

					while (t != null && t.mNext != this)
						t = t.mNext;

					if (t != null)
						t.mNext = this.mNext;
				}
				this.mNext = null;
			}
		}

        #region Public Message Methods

        /// <summary>
        /// ORs 1 into the file time, which counts 100 ns ticks, so every timestamp made here has an
        /// odd tick count; for example, a file time ending in ...100 becomes ...101.
        /// </summary>
        static DateTime Now { get { return DateTime.FromFileTime(DateTime.Now.ToFileTime() | (long)1); } }

        public static void Exception(Exception ex, Severity severity)
        {
            if (ex != null)
            {
                string message = ex.Message + "\nStackTrace:\n" + ex.StackTrace;
                if (ex.InnerException != null)
                    message = message + "\nInnerException: \n" + ex.InnerException.Message + "\nStackTrace:\n" + ex.InnerException.StackTrace;

                Log.Msg(Now, severity, "Exception", message);
            }
        }

        public static void Exception(Exception ex)
        {
            Log.Exception(ex, Severity.Error);
        }

        /// <summary>
        /// Returns null if the event is not signalled within 3000 ms. The event is auto-reset, so
        /// several Set calls between waits give one wake-up, and that single drain collects all the
        /// queued messages.
        /// </summary>
        internal static List<MsgType> ReceiveMessages()
        {
            if (m_wait.WaitOne(3000, false))
                return mMsgList.ToList();

            return null;
        }

        public static void Msg(Severity severity, string message)
        {
            Log.Msg(severity, "", message);
        }

        public static void Msg(Severity severity, string source, string message)
        {
            Log.Msg(Now, severity, source, message);
        }

        /// <summary>
        /// Passes null args, so the text is stored as given and braces in it are not treated as
        /// format items.
        /// </summary>
        public static void Msg(DateTime ts, Severity severity, string source, string message)
        {
            Log.Msg(ts, severity, source, message, null);
        }

        public static void Msg(Severity severity, string source, string message, params object[] args)
        {
            Log.Msg(Now, severity, source, message, args);
        }

        public static void Msg(DateTime ts, Severity severity, string source, string message, params object[] args)
        {
            MsgType msg = new MsgType();
            msg.timestamp = ts;
            msg.severity = severity;
            msg.source = source;

            // If the template does not match args, the raw template is stored rather than losing
            // the message.
            try
            {
                if (args != null && args.Length > 0)
                    msg.message = string.Format(message, args);
                else
                    msg.message = message;
            }
            catch (FormatException)
            {
                msg.message = message;
            }

            if (mMsgList != null)
                mMsgList.SendMsg(msg);

            try
            {
                if (m_wait != null)
                    m_wait.Set();
            }
            catch (Exception)
            {
                if (Debugger.IsAttached)
                { Debugger.Break(); }
            }

        }

        #endregion

        #region Member Declarations
        static AutoResetEvent m_wait = null;
        #endregion
    }

    #region LogTask

    /// <summary>
    /// Created only once, by the first Log constructor, and runs for the rest of the process.
    /// </summary>
    internal class LogTask
    {
        public LogTask()
        {
            t = new Thread(Main);
            t.Name = "Logging Task";
            // As a background thread it does not keep the process alive, so messages still queued
            // when the process exits are never shown.
            t.IsBackground = true;
            t.Start();
        }

        #region Properties
        public ThreadPriority Priority
        {
            get { return t.Priority; }
            set { t.Priority = value; }
        }
        #endregion

        #region Private Methods
        private void Main()
        {
            while (true)
            {
                List<MsgType> messages = Log.ReceiveMessages();
                if (messages != null)
                {
                    lock (this)
                    {
                        for (Log log = Log.mFirst; log != null; log = log.mNext)
                        {
                            log.Show(messages);
                        }
                    }
                }

                // Pausing after each batch lets messages pile up, so Show is called at most about
                // twice a second.
                Thread.Sleep(500);
            }
        }
        #endregion

        #region Member Declarations
        Thread t;
        #endregion
    }
    #endregion

    #region MessageList

    public class MessageList : System.Collections.CollectionBase
    {
        public MessageList()
        {
        }

        #region Message Methods

        public int Add(MsgType msg)
        {
            return this.SendMsg(msg);
        }

        public int SendMsg(MsgType msg)
        {
            int iIndex;
            lock (this)
            {
                iIndex = this.InnerList.Add(msg);
            }
            return iIndex;
        }

        /// <summary>
        /// Takes the oldest message, or returns null when the list is empty.
        /// </summary>
        public MsgType ReceiveMsg()
        {
            MsgType msg = null;
            lock (this)
            {
                if (this.Count > 0)
                {
                    msg = this[0];
                    this.Remove(msg);
                }
            }

            return msg;
        }

        /// <summary>
        /// Copies and clears under the same lock that SendMsg takes, so no message added between
        /// the copy and the clear is lost.
        /// </summary>
        public List<MsgType> ToList()
        {
            List<MsgType> list = new List<MsgType>();
            lock (this)
            {
                foreach (MsgType m in this)
                {
                    list.Add(m);
                }
                this.Clear();
            }
            return list;
        }

        /// <summary>
        /// Removes the first entry equal to msg. MsgType does not override Equals, so this matches
        /// by reference.
        /// </summary>
        public void Remove(MsgType msg)
        {
            lock (this)
            {
                this.InnerList.Remove(msg);
            }
        }
        #endregion

        #region Properties

        public MsgType this[int index]
        {
            get
            {
                MsgType msg = null;
                lock (this)
                {
                    msg = (MsgType)this.InnerList[index];
                }
                return msg;
            }
        }

        public int IndexOf(MsgType msg)
        {
            int iIndex;
            lock (this)
            {
                iIndex = this.InnerList.IndexOf(msg);
            }
            return iIndex;
        }

        public bool Contains(MsgType msg)
        {
            bool ret;
            lock (this)
            {
                ret = this.InnerList.Contains(msg);
            }
            return ret;
        }
        #endregion
    }

    #endregion

    #region MsgType
    /// <summary>
    /// A plain holder with public fields, filled in by Log.Msg and read by Show implementations.
    /// </summary>
    public class MsgType
    {
        public string message;
        public string source;
        public DateTime timestamp;
        public Log.Severity severity;

        public MsgType()
        {
        }
    }

    #endregion

}
