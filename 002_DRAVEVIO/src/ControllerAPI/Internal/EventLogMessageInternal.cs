namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using System;
    using System.IO;
    using System.Text;
    using System.Threading;
    using System.Xml;

    using DRAVEVIO.Robotics.Controllers;

    using Adapters;

    using EventLogEntryType = DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogEntryType;

    /// <summary>
    /// The event log message internal.
    /// </summary>
    internal class EventLogMessageInternal
    {
        #region Fields

        private EventLogInternal _log;
        private EventLogMessage _message;
        private string _actions;
        private string _causes;
        private string _consequences;
        private string _description;
        private string _title;
        private EventLogMessageInternal _next;
        private EventLogMessageInternal _previous;
        private bool _upToDate;
        private string _body;
        private object _lock = new object();

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EventLogMessageInternal"/> class.
        ///
        /// Internal
        /// </summary>
        /// <param name="log">
        /// The log.
        /// </param>
        /// <param name="message">
        /// The message.
        /// </param>
        public EventLogMessageInternal(EventLogInternal log, EventLogMessage message)
        {
            _log = log;
            _message = message;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the Actions.
        /// </summary>
        public string Actions
        {
            get
            {
                return GetActionDescription();
            }
        }

        /// <summary>
        /// Gets the Causes.
        /// </summary>
        public string Causes
        {
            get
            {
                return GetCausesDescription();
            }
        }

        /// <summary>
        /// Gets the Consequences.
        /// </summary>
        /// <returns>
        /// </returns>
        public string Consequences
        {
            get
            {
                return GetConsequencesDescription();
            }
        }

        /// <summary>
        /// Gets the Description.
        /// </summary>
        public string Description
        {
            get
            {
                return GetDescription();
            }
        }

        /// <summary>
        /// Gets the DomainId.
        /// </summary>
        public int DomainId
        {
            get
            {
                // The domain id is the message's Id field, the same value passed to the registry
                // lookup.
                return _message.Id;
            }
        }

        /// <summary>
        /// Gets or sets the Next.
        /// </summary>
        public EventLogMessageInternal Next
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

        /// <summary>
        /// Gets the Number.
        /// </summary>
        public int Number
        {
            get
            {
                return _message.Number;
            }
        }

        /// <summary>
        /// Gets or sets the Previous.
        /// </summary>
        public EventLogMessageInternal Previous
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

        /// <summary>
        /// Gets the SequenceNumber.
        /// </summary>
        public int SequenceNumber
        {
            get
            {
                return _message.SequenceNumber;
            }
        }

        /// <summary>
        /// Gets the Timestamp.
        /// </summary>
        public DateTime Timestamp
        {
            get
            {
                return _message.Timestamp;
            }
        }

        /// <summary>
        /// Gets the Title.
        /// </summary>
        public string Title
        {
            get
            {
                return GetTitle();
            }
        }

        /// <summary>
        /// Gets the Type.
        /// </summary>
        public EventLogEntryType Type
        {
            get
            {
                return MapToPublicType(_message.MessageType);
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The get action description.
        /// </summary>
        /// <returns>
        /// The get action description.
        /// </returns>
        private string GetActionDescription()
        {
            UpdateDescriptionFields();
            return _actions;
        }

        /// <summary>
        /// The get body.
        /// </summary>
        /// <returns>
        /// The get body.
        /// </returns>
        public string GetBody()
        {
            // Fills the text fields that the body is built from.
            UpdateDescriptionFields();

            if (_body == null)
            {
                GenerateBody();
            }

            return _body;
        }

        /// <summary>
        /// The get causes description.
        /// </summary>
        /// <returns>
        /// The get causes description.
        /// </returns>
        private string GetCausesDescription()
        {
            UpdateDescriptionFields();
            return _causes;
        }

        /// <summary>
        /// The get consequences description.
        /// </summary>
        /// <returns>
        /// The get consequences description.
        /// </returns>
        private string GetConsequencesDescription()
        {
            UpdateDescriptionFields();
            return _consequences;
        }

        /// <summary>
        /// The get description.
        /// </summary>
        /// <returns>
        /// The get description.
        /// </returns>
        private string GetDescription()
        {
            UpdateDescriptionFields();
            return _description;
        }

        /// <summary>
        /// The get title.
        /// </summary>
        /// <returns>
        /// The get title.
        /// </returns>
        public string GetTitle()
        {
            UpdateDescriptionFields();
            return _title;
        }

        #endregion

        #region Methods tleft

        private static EventLogEntryType MapToPublicType(int Internal)
        {
            switch (Internal)
            {
                // Codes 1 and 2 map to warning and error; any other value becomes information.
                case 1:
                    return EventLogEntryType.Warning;

                case 2:                 
                    return EventLogEntryType.Error;

                default:
                    return EventLogEntryType.Information;
            }
        }


        /// <summary>
        /// Generates the body string (private field <see cref="_body"/>).
        ///
        /// Called by <see cref="GetBody()"/>
        /// </summary>
        private void GenerateBody()
        {
            StringBuilder builder = new StringBuilder();
            XmlTextWriter wri = new System.Xml.XmlTextWriter(
                    new StringWriter(builder));

            wri.WriteStartElement("Body");

            // Calls GetTitle rather than reading _title, which refreshes the fields again before
            // writing them.
            wri.WriteElementString("Title", GetTitle());
            wri.WriteElementString("Description", _description);
            wri.WriteElementString("Consequences", _consequences);
            wri.WriteElementString("Causes", _causes);
            wri.WriteElementString("Actions", _actions);

            wri.WriteEndElement();
            wri.Flush();

            string body = builder.ToString();

            // The first body generated is kept; a racing thread's result is discarded.
            Interlocked.CompareExchange(ref _body, body, null);
        }

        private static void SetValue(
                CompositeString compositeString,
                string[] args,
                ref string text)
        {
            try
            {
                if (compositeString != null)
                {
                    text = compositeString.ToString(args);
                }
                else
                {
                    // A missing part of the descriptor yields an empty string rather than null.
                    text = string.Empty;
                }
            }
            catch (Exception e)
            {
                // Formatting failures are traced and swallowed, so the field keeps its previous
                // value, which may be null.
                CapiDebug.TraceException(
                    e,
                    "[Internal.EventLogMessage.SetValue]");
            }
        }

        /// <summary>
        /// Updates the description fields (title, body, causes, actions and consequences).
        /// Simply returns if everything is up to date.
        /// </summary>
        private void UpdateDescriptionFields()
        {
            // _upToDate is never set in this class, so every access fetches and parses the
            // descriptor again.
            if (_upToDate)
            {
                return;
            }
            UpdateDescriptionFields(
                        _log.GetDescriptors(_message.Id,
                                            _message.Number));
        }

        /// <summary>
        /// Retrieves and sets the actual messages based on an EventLogDescriptor.
        /// Uses <see cref="SetValue"/>.
        /// </summary>
        /// <param name="descriptor"></param>
        private void UpdateDescriptionFields(EventLogDescriptor descriptor)
        {
            // The message arguments fill the placeholders of each composite string.
            string[] args = _message.Arguments.ToArray();

            // Holding the lock makes the five fields change together for readers that also take
            // it.
            lock (_lock)
            {
                SetValue( descriptor.Title, args, ref _title);
                SetValue( descriptor.Description, args, ref _description);
                SetValue( descriptor.Consequences, args, ref _consequences);
                SetValue( descriptor.Causes, args, ref _causes);
                SetValue( descriptor.Actions, args, ref _actions);
            }
        }

        #endregion
    }
}
