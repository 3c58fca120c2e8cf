/*
 * Wraps one adapter event-log message and turns its domain id, number and arguments into readable
 * texts. The text properties all go through UpdateDescriptionFields. That method asks the owning
 * log for the matching descriptor and formats each descriptor part with the message arguments into
 * the string fields. GetBody then packs those fields into a small XML document. Numeric fields and
 * the entry type come straight from the adapter message, while Next and Previous only store links
 * to neighbouring messages that other code sets.
 */
using System;
using DRAVEVIO.Robotics.Controllers.EventLogDomain;
using Adapters = DRAVEVIO.Robotics.Controllers.EventLogDomain.Adapters;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    internal class EventLogMessage
    {
        private EventLog _log;
        private Adapters.EventLogMessage _message;
        private string _actions;
        private string _causes;
        private string _consequences;
        private string _description;
        private string _title;
        private EventLogMessage _next;
        private EventLogMessage _previous;
        private bool _upToDate;
        /// <summary>
        /// Cached XML body; stays null until GenerateBody stores one.
        /// </summary>
        private string _body;

        public EventLogMessage(EventLog log, Adapters.EventLogMessage message)
        {
            _log = log;
            _message = message;
        }

        public string Actions
        {
            get
            {
                return GetActionDescription();
            }
        }

        public string Causes
        {
            get
            {
                return GetCausesDescription();
            }
        }

        public string Consequences
        {
            get
            {
                return GetConsequencesDescription();
            }
        }

        public string Description
        {
            get
            {
                return GetDescription();
            }
        }

        public int DomainId
        {
            get
            {
                return _message.Id;
            }
        }

        public EventLogMessage Next
        {
            get
            {
                return _next;
            }
            set
            {
                _next = value;
            }
        }

        public int Number
        {
            get
            {
                return _message.Number;
            }
        }

        public EventLogMessage Previous
        {
            get
            {
                return _previous;
            }
            set
            {
                _previous = value;
            }
        }

        public int SequenceNumber
        {
            get
            {
                return _message.SequenceNumber;
            }
        }

        public DateTime Timestamp
        {
            get { return _message.Timestamp; }
        }

        public string Title
        {
            get
            {
                return GetTitle();
            }
        }

        public EventLogEntryType Type
        {
            get
            {
                return MapToPublicType(_message.MessageType);
            }
        }
        private string GetActionDescription()
        {
            UpdateDescriptionFields();
            return _actions;
        }

        public List<Adapters.EventLogMessageArgument> GetArguments()
        {
            return _message.Arguments;
        }

        /// <summary>
        /// Refreshes the text fields first, because GenerateBody reads the description,
        /// consequences, causes and actions fields directly; the body is built only while the
        /// cached one is null.
        /// </summary>
        public string GetBody()
        {
            UpdateDescriptionFields();
            string body = null;
            if (_body == null)
            {
                GenerateBody();
            }

            body = _body;

            return body;
        }

        private string GetCausesDescription()
        {
            UpdateDescriptionFields();
            return _causes;
        }

        private string GetConsequencesDescription()
        {
            UpdateDescriptionFields();
            return _consequences;
        }

        private string GetDescription()
        {
            UpdateDescriptionFields();
            return _description;
        }

        public string GetTitle()
        {
            UpdateDescriptionFields();
            return _title;
        }

        /// <summary>
        /// Adapter message types map as 1 to Warning and 2 to Error; every other value, such as 0
        /// or 7, becomes Information.
        /// </summary>
        private static EventLogEntryType MapToPublicType(int @internal)
        {
            switch (@internal)
            {
                case 1:
                    return EventLogEntryType.Warning;
                case 2:
                    return EventLogEntryType.Error;
                default:
                    return EventLogEntryType.Information;
            }
        }

        private void GenerateBody()
        {
            StringBuilder buffer = new StringBuilder();
            StringWriter writer = new StringWriter(buffer);
            // Writes a Body element with Title, Description, Consequences, Causes and Actions
            // children, in that order, into an in-memory string; no XML declaration is written
            // because WriteStartDocument is never called.
            XmlTextWriter xml = new XmlTextWriter(writer);

            xml.WriteStartElement("Body");
            xml.WriteElementString("Title", this.GetTitle());
            xml.WriteElementString("Description", this._description);
            xml.WriteElementString("Consequences", this._consequences);
            xml.WriteElementString("Causes", this._causes);
            xml.WriteElementString("Actions", this._actions);
            xml.WriteEndElement();
            xml.Flush();
            string body = buffer.ToString();

            // If another thread stored a body first, CompareExchange keeps that one and drops this
            // result, so every caller gets the first stored string.
            System.Threading.Interlocked.CompareExchange<string>(ref _body, body, null);
        }

        /// <summary>
        /// Formats one descriptor part with the arguments into text, and a missing part yields an
        /// empty string. If formatting throws, the exception is only traced and text keeps its
        /// earlier value, which is null before any successful update.
        /// </summary>
        private static void SetValue(CompositeString compositeString, object[] args, ref string text)
        {
            try
            {
                if (compositeString != null)
                {
                    text = compositeString.ToString(args);
                }
                else
                {
                    text = String.Empty;
                }
            }
            catch (Exception exc)
            {
                CapiDebug.TraceException(exc, "[Internal.EventLogMessage.SetValue]");
            }
        }

        private void UpdateDescriptionFields()
        {
            if (_upToDate)
            {
                return;
            }

            // The owning log supplies the descriptor for this message's domain id and number.
            UpdateDescriptionFields(_log.GetDescriptors(_message.Id, _message.Number));

        }

        private void UpdateDescriptionFields(EventLogDescriptor descriptor)
        {
            // Copies the adapter argument list into an object array, one element per argument in
            // the same order, for composite string formatting.
            object[] args = new object[_message.Arguments.Count];

            for (int i = 0; i < args.Length; i++)
            {
                args[i] = _message.Arguments[i];
            }

            // The five fields are assigned inside one lock on this instance, so two concurrent
            // updates do not interleave their assignments.
            lock (this)
            {
                SetValue(descriptor.Title, args, ref _title);
                SetValue(descriptor.Description, args, ref _description);
                SetValue(descriptor.Consequences, args, ref _consequences);
                SetValue(descriptor.Causes, args, ref _causes);
                SetValue(descriptor.Actions, args, ref _actions);
            }
        }
    }
}
