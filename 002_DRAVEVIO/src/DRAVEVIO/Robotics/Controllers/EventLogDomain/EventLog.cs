/*
 * Wraps the controller's internal event log so callers can read categories and messages as public
 * objects and be told when messages are written. Category wrappers are cached and rebuilt only
 * when the internal log hands back a different category list instance. Two events use the same
 * server notification. MessageWritten pulls new messages from category 0 on each notification and
 * raises one event per message, while MessageWrittenNoCache passes the server's arguments straight
 * on. Each event registers with EventServer only when its weak source's Subscribe returns 1, and
 * unregisters when Unsubscribe returns 0.
 */
namespace DRAVEVIO.Robotics.Controllers.EventLogDomain
{
    using DRAVEVIO.Robotics.Controllers;
    using DRAVEVIO.Robotics.Controllers.Properties;
    using DRAVEVIO.Robotics.Controllers.Internal;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class EventLog : SDKControllerBoundBase
    {
        /// <summary>
        /// Internal log taken from the controller at construction; every query below reads through
        /// it.
        /// </summary>
        internal EventLogInternal _log;
        /// <summary>
        /// Wrapper array returned by GetCategories, shared with every caller and kept until the
        /// internal category list changes.
        /// </summary>
        private EventLogCategory[] _categories;
        /// <summary>
        /// The internal list that _categories was built from, compared by reference and not by
        /// content.
        /// </summary>
        private object _InternalCategories;
        /// <summary>
        /// Subscribers of MessageWritten, held through a weak event source.
        /// </summary>
        private WeakEventSource<MessageWrittenEventArgs> _written = new WeakEventSource<MessageWrittenEventArgs>();
        /// <summary>
        /// Subscribers of MessageWrittenNoCache, kept apart so its server registration is counted
        /// separately from MessageWritten's.
        /// </summary>
        private WeakEventSource<MessageWrittenEventArgs> _writtenNoCache = new WeakEventSource<MessageWrittenEventArgs>();

        internal EventLog(Controller controller) : base(controller)
        {
            this._log = controller.InternalController.EventLog;
        }

        /// <summary>
        /// Drains newMessages, wraps each message and pushes its event arguments onto a new stack,
        /// which reverses the order once; RaiseEvents pops again, so events come out in the order
        /// the messages were pushed into newMessages. Example: an input pushed A, B, C pops C, B,
        /// A, which builds an args stack that pops A, B, C. The input stack is left empty.
        /// </summary>
        private System.Collections.Generic.Stack<MessageWrittenEventArgs> CreateEventArgs(System.Collections.Generic.Stack<EventLogMessageInternal> newMessages)
        {
            Stack<MessageWrittenEventArgs> stack;
            stack = new Stack<MessageWrittenEventArgs>();
            while (newMessages.Count > 0)
            {
                EventLogMessage message;
                message = new EventLogMessage(this.Controller, newMessages.Pop());
                MessageWrittenEventArgs item;
                item = new MessageWrittenEventArgs();
                item.SetMessage(message.SequenceNumber, message);
                stack.Push(item);
            }
            return stack;
        }

        /// <summary>
        /// Server callback for MessageWritten. The server's args are ignored and new messages are
        /// fetched from the category with id 0 instead, so one notification can give several events
        /// or none.
        /// </summary>
        private void OnMessageWritten(object sender, MessageWrittenEventArgs args)
        {
            if (this._written != null)
            {
                Stack<EventLogMessageInternal> newMessages = this.GetCategory(0).GetNewMessages();
                this.RaiseEvents(this.CreateEventArgs(newMessages));
            }
        }

        /// <summary>
        /// Server callback for MessageWrittenNoCache. It passes the server's args object to
        /// subscribers unchanged, reads no messages, and does nothing when no one is subscribed.
        /// </summary>
        private void OnMessageWrittenNoCache(object sender, MessageWrittenEventArgs args)
        {
            if (this._writtenNoCache.NumberOfSubscribers > 0)
            {
                MessageWrittenEventArgs eargs;
                eargs = new MessageWrittenEventArgs();
                eargs.SetMessage(args.SequenceNumber, null);
                WeakEventSource<MessageWrittenEventArgs> source;
                source = this._writtenNoCache;
                if (source != null)
                {
                    source.Raise(args);
                }
            }
        }

        private void RaiseEvents(Stack<MessageWrittenEventArgs> argStack)
        {
            while (argStack.Count > 0)
            {
                MessageWrittenEventArgs eargs;
                eargs = argStack.Pop();
                WeakEventSource<MessageWrittenEventArgs> source;
                source = this._written;
                if (source != null)
                {
                    source.Raise(eargs);
                }
            }
        }

        /// <summary>
        /// Adds the handler to the weak source. When Subscribe returns 1, OnMessageWritten is
        /// registered with EventServer for the log's common URL inside the controller context;
        /// other return values only add the handler locally.
        /// </summary>
        private void Subscribe(EventHandler<MessageWrittenEventArgs> handler)
        {
            if (this._written.Subscribe(this, handler, false) == 1)
            {
                using (this.CurrentContext)
                {
                    EventLogMessageCollection msgs;
                    // Reading Messages pulls category 0's current messages into its collection
                    // before the server registration is made.
                    msgs = this.GetCategory(0).Messages;
                    EventServer.SubscribeEventLogMessageWritten(this, this.InternalController.EventLog.CommonLogUrl, new EventHandler<MessageWrittenEventArgs>(this.OnMessageWritten));
                }
            }
        }

        /// <summary>
        /// Mirror of Subscribe: the EventServer registration is dropped only when Unsubscribe
        /// returns 0.
        /// </summary>
        private void Unsubscribe(EventHandler<MessageWrittenEventArgs> handler)
        {
            if (this._written.Unsubscribe(handler) == 0)
            {
                using (this.CurrentContext)
                {
                    EventServer.UnsubscribeEventLogMessageWritten(new EventHandler<MessageWrittenEventArgs>(this.OnMessageWritten));
                }
            }
        }

        public void ClearAll()
        {
            using (this.CurrentContext)
            {
                this.InternalController.EventLog.Clear();
            }
        }

        /// <summary>
        /// Collects messages from startSequenceNumber onward for every category id, with no
        /// per-category limit. It keeps one message per SequenceNumber, so a number returned by
        /// several categories appears once, then sorts ascending and takes at most
        /// maxNumberOfEvents. A value of -1 means 0x7fffffff, and 0 gives an empty list. Example:
        /// category 0 returns 7 and 8 and category 3 returns 8; the result is 7, 8, or only 7 when
        /// the maximum is 1.
        /// </summary>
        public List<EventLogMessage> GetAllMessages(int startSequenceNumber, int maxNumberOfEvents = -1)
        {
            return (from m in (from cat in this.GetCategoryIds()
                               from m in this._log.GetMessages(cat, startSequenceNumber, -1)
                               group m by m.SequenceNumber into g
                               select g.First<EventLogMessageInternal>() into m
                               orderby m.SequenceNumber
                               select m).Take<EventLogMessageInternal>((maxNumberOfEvents == -1) ? 0x7fffffff : maxNumberOfEvents)
                select new EventLogMessage(this.Controller, m)).ToList<EventLogMessage>();
        }

        /// <summary>
        /// Checks that the enum's integer value lies in 0 to 12, and throws ArgumentException for
        /// any other value. The match goes through the obsolete Type property, which is the
        /// category id cast to the enum, and null is returned when no category matches.
        /// </summary>
        public EventLogCategory GetCategory(CategoryType type)
        {
            if (((int)type < 0) || ((int)type > 12))
            {
                throw new ArgumentException(Resources.UnknownCategory, "type");
            }
            using (this.CurrentContext)
            {
                foreach (EventLogCategory category in this.GetCategories())
                {
                    if (category.Type == type)
                    {
                        return category;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Linear search of the cached wrappers by Id; null when none matches.
        /// </summary>
        public EventLogCategory GetCategory(int id)
        {
            using (this.CurrentContext)
            {
                foreach (EventLogCategory category in this.GetCategories())
                {
                    if (category.Id == id)
                    {
                        return category;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Returns ids straight from the internal list, passing false where GetCategories passes
        /// true, and neither builds nor refreshes the wrapper cache.
        /// </summary>
        public int[] GetCategoryIds()
        {
            using (this.CurrentContext)
            {
                List<EventLogCategoryInternal> cats;
                cats = this._log.GetCategories(false);
                return (from c in cats select c.Id).ToArray<int>();
            }
        }

        /// <summary>
        /// The cache is rebuilt only when the internal log returns a different list instance.
        /// Otherwise the same wrappers come back, so each category keeps its Messages collection
        /// between calls.
        /// </summary>
        public EventLogCategory[] GetCategories()
        {
            using (this.CurrentContext)
            {
                List<EventLogCategoryInternal> catList;
                catList = this._log.GetCategories(true);
                if ((object)catList != this._InternalCategories)
                {
                    this._categories = new EventLogCategory[catList.Count];
                    for (int x = 0; x < this._categories.Length; x++)
                    {
                        this._categories[x] = new EventLogCategory(this.Controller, catList[x]);
                    }
                    this._InternalCategories = catList;
                }
            }
            return this._categories;
        }

        /// <summary>
        /// Passes maxNumberOfEvents straight to the internal log and wraps each result in list
        /// order, without de-duplicating or sorting.
        /// </summary>
        public List<EventLogMessage> GetMessagesByCategory(int category, int startSequenceNumber, int maxNumberOfEvents = -1)
        {
            List<EventLogMessageInternal> msgList;
            msgList = this._log.GetMessages(category, startSequenceNumber, maxNumberOfEvents);
            List<EventLogMessage> retVal;
            retVal = new List<EventLogMessage>();
            foreach (EventLogMessageInternal msg in msgList)
            {
                retVal.Add(new EventLogMessage(this.Controller, msg));
            }
            return retVal;
        }

        public int GetMessageCount(int category)
        {
            return this._log.GetMessageCount(category);
        }

        /// <summary>
        /// Routes through Subscribe and Unsubscribe so the server registration follows the weak
        /// source's counts.
        /// </summary>
        public event EventHandler<MessageWrittenEventArgs> MessageWritten
        {
            add
            {
                this.Subscribe(value);
            }
            remove
            {
                this.Unsubscribe(value);
            }
        }

        /// <summary>
        /// Same count rule as MessageWritten, but with its own weak source and its own server
        /// handler, so both events can be live at once.
        /// </summary>
        public event EventHandler<MessageWrittenEventArgs> MessageWrittenNoCache
        {
            add
            {
                WeakEventSource<MessageWrittenEventArgs> source;
                source = this._writtenNoCache;
                EventHandler<MessageWrittenEventArgs> handler;
                handler = value;

                if (source.Subscribe(this, handler, false) == 1)
                {
                    EventServer.SubscribeEventLogMessageWritten(this, this.InternalController.EventLog.CommonLogUrl, new EventHandler<MessageWrittenEventArgs>(this.OnMessageWrittenNoCache));
                }
            }
            remove
            {
                WeakEventSource<MessageWrittenEventArgs> source;
                source = this._writtenNoCache;
                EventHandler<MessageWrittenEventArgs> handler;
                handler = value;

                if (source.Unsubscribe(handler) == 0)
                {
                    EventServer.UnsubscribeEventLogMessageWritten(new EventHandler<MessageWrittenEventArgs>(this.OnMessageWrittenNoCache));
                }
            }
        }
    }
}
