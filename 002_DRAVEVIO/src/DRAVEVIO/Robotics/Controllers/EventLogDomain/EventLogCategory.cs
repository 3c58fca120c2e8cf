/*
 * Wraps one internal event log category and keeps a growing collection of its messages. Reading
 * Messages asks the internal category to update against that collection and adds what it returns
 * at the front. GetNewMessages asks for an update without handing over any collection and returns
 * the raw stack; EventLog's notification path uses it.
 */
namespace DRAVEVIO.Robotics.Controllers.EventLogDomain
{
    using DRAVEVIO.Robotics.Controllers.Internal;
    using System;
    using System.Collections.Generic;

    public sealed class EventLogCategory : SDKControllerBoundBase, INamedObject
    {
        private EventLogCategoryInternal _category;
        /// <summary>
        /// Per-wrapper collection filled by Messages; it lives as long as this wrapper, which
        /// EventLog keeps in its category cache.
        /// </summary>
        private EventLogMessageCollection _messages;

        /// <summary>
        /// The category name becomes the base object's name.
        /// </summary>
        internal EventLogCategory(Controller controller, EventLogCategoryInternal category) : base(controller, category.Name)
        {
            this._category = category;
            this._messages = new EventLogMessageCollection();
        }

        public void Clear()
        {
            using (this.CurrentContext)
            {
                this._category.Clear();
            }
        }

        public int GetMessageCount()
        {
            return this._category.GetMessageCount();
        }

        public List<EventLogMessage> GetMessageRange(int start)
        {
            List<EventLogMessage> ret;
            ret = new List<EventLogMessage>();
            foreach (EventLogMessageInternal item in this._category.GetMessageRange(start))
            {
                ret.Add(new EventLogMessage(this.Controller, item));
            }
            return ret;
        }

        internal System.Collections.Generic.Stack<EventLogMessageInternal> GetNewMessages()
        {
            using (this.CurrentContext)
            {
                return this._category.UpdateMessages(null);
            }
        }

        public int Id
        {
            get
            {
                return this._category.Id;
            }
        }

        public string LocalizedName
        {
            get
            {
                return this._category.LocalizedName;
            }
        }

        public EventLogMessageCollection Messages
        {
            get
            {
                using (this.CurrentContext)
                {
                    Stack<EventLogMessageInternal> newMessages;
                    // The live linked list is handed to UpdateMessages, which returns a stack of
                    // messages to add.
                    newMessages = this._category.UpdateMessages(this._messages.GetInternalList());
                    int msgs;
                    // Count is read once because each Pop shrinks the stack; testing i against the
                    // live Count would stop halfway, for example after 2 of 4.
                    msgs = newMessages.Count;
                    for (int i = 0; i < msgs; i++)
                    {
                        // AddFirst after each Pop puts the last popped message at the front: a
                        // stack popping A then B leaves B, A at the head.
                        this._messages.Add(new EventLogMessage(this.Controller, newMessages.Pop()));
                    }
                    return this._messages;
                }
            }
        }

        [Obsolete("Use the Id property instead. The CategoryType enumeration can only represent the predefined categories but cannot represent categories defined by RobotWare Add-Ins")]
        public CategoryType Type
        {
            get
            {
                // Casting the id gives an enum value with no name for any id outside
                // CategoryType's members.
                return (CategoryType)this._category.Id;
            }
        }
    }
}
