/*
 * Represents one EventLogMessage row, with a settable, virtual property for each column.
 * Description is not stored separately: the first read parses the XML in Body through
 * ParseElogXMLBody and caches the text in _description. ParseElogXMLBody returns the text of the
 * first element whose name matches, ignoring case. It returns an empty string when none matches or
 * when parsing fails, after logging the exception message at Info level. ToString joins selected
 * fields with double tabs.
 */
using System;
using System.Xml;
using System.Text;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.SQL;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.SQL
{
	/// <summary>
	/// Object representation of a row in table "EventLogMessage"
	/// </summary>
	public class EventLogMessage : IEventLogMessage
    {
		// Constructors

		public EventLogMessage()
		{
		}

        /// <summary>
        /// Chains to the seven-argument constructor, then sets the row id and status, which that
        /// constructor leaves at 0.
        /// </summary>
        public EventLogMessage(int id, DateTime timeStamp, string source, string title,
           int number, int category, int severity,
           string body, int status) : this ( timeStamp, source,  title,
           number,  category,  severity, body)
		{
			m_eventLogMessageId = id;
			m_status = status;
		}

        public EventLogMessage(DateTime timeStamp, string source, string title,
           int number, int category, int severity,
           string body)
		{
			m_timeStamp = timeStamp;
			m_source = source;
			m_title = title;
			m_number = number;
			m_category = category;
			m_severity = severity;
			m_body = body;
		}

		public virtual int EventLogMessageId
		{
			get { return m_eventLogMessageId; }
			set { m_eventLogMessageId = value; }
		}

		public virtual DateTime TimeStamp
		{
			get { return m_timeStamp; }
			set { m_timeStamp = value; }
		}

		public virtual string Source
		{
			get { return m_source; }
			set { m_source = value; }
		}

		public virtual string Title
		{
			get { return m_title; }
			set { m_title = value; }
		}
		public virtual string Description
        {
            get 
            {
                // The cache is only checked for null, so an empty result is also cached, and a
                // later change to Body does not refresh it.
                if (_description == null)
                    _description =  ParseElogXMLBody(m_body, "Description");
                return _description;
            }
        }


        public virtual int Number
		{
			get { return m_number; }
			set { m_number = value; }
		}

		public virtual int Category
		{
			get { return m_category; }
			set { m_category = value; }
		}

        public virtual int Severity
		{
			get { return m_severity; }
			set { m_severity = value; }
		}

		public virtual string Body
		{
			get { return m_body; }
			set { m_body = value; }
		}

		public virtual int Status
		{
			get { return m_status; }
			set { m_status = value; }
		}

        /// <summary>
        /// Writes timestamp, source, title, number and category in that order, with two tabs
        /// between each. Severity, body and status are left out, and the timestamp uses the current
        /// culture's default format.
        /// </summary>
        public override string ToString()
        {
            StringBuilder output = new StringBuilder();
            // Time Stamp
            output.Append(m_timeStamp.ToString());
            // Tab
            output.Append("\t\t");
            // Source
            output.Append(m_source.ToString());
            // Tab
            output.Append("\t\t");
            // Title
            output.Append(m_title.ToString());
            // Tab
            output.Append("\t\t");
            // Number
            output.Append(m_number.ToString());
            // Tab
            output.Append("\t\t");
            // Category
            output.Append(m_category.ToString());
            return output.ToString();
        }
        /// <summary>
        /// The try covers creating the reader as well as reading, so any exception here is logged
        /// and turned into an empty string.
        /// </summary>
        static string ParseElogXMLBody(string xmlBody,  string ElementMatch)
        {
            try
            {
                XmlParserContext context;
                context = new XmlParserContext(null, null, null, XmlSpace.None);
                XmlTextReader reader = new XmlTextReader(xmlBody, 
                    XmlNodeType.Document, context);
                if (reader != null)
                {
                    // With no resolver, external resources such as DTDs referenced by the body are
                    // not fetched.
                    reader.XmlResolver = null;
                    reader.WhitespaceHandling = WhitespaceHandling.None;
                    while (reader.Read())
                    {
                        // The first matching element ends the scan, so later elements with the
                        // same name are ignored; ReadString returns that element's text content.
                        if (reader.NodeType == XmlNodeType.Element)
                            if (reader.Name.ToLower() == ElementMatch.ToLower())
                                return reader.ReadString();
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.Internal.LogMessage(PluginAPI.Severity.Info,
                    "EventLog", "ParseElogXMLBody() has thrown an exception: {0}",
                    new object[] { ex.Message });
            }
            return "";
        }

		// Fields
		protected int m_eventLogMessageId;
		protected DateTime m_timeStamp;
		protected string m_source;
		protected string m_title;
		protected int m_number;
		protected int m_category;
        protected int m_severity;
		protected string m_body;
		protected int m_status;
        /// <summary>
        /// Cache for Description; null until its first read.
        /// </summary>
        protected string _description;

    }
}
