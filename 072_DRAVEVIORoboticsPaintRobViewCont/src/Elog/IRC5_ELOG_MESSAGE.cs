/*
 * Presents one controller event log message through the plugin IElogMessage interface. Severity
 * and Category are mapped on each read from the message's entry type and numeric category id,
 * while the text fields come from the message's XML body. The first read of any text field runs
 * LazyLoadXML, which fills body, title, description, consequences, actions and causes in one pass.
 * A failed load sets a flag so later reads skip parsing and get null, except Title, which falls
 * back to a fixed notice.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Elog
{
    using DRAVEVIO.Robotics.Controllers.EventLogDomain;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
    using System.Xml;
    using System.Xml.XPath;

    class IRC5_ELOG_MESSAGE : IElogMessage
    {
        /// <summary>
        /// Stored into Title whenever the XML yields no title text, including after a failed load.
        /// </summary>
        const string MISSING_ELOG_TEXT = "Message title is not available in current version of the RobotWare XML files";

        EventLogMessage m_elogmessage;

        private string m_source;
        /// <summary>
        /// Text form of the combined number from EventLog.ConvertElogMessage; it is also inserted
        /// as the Code element of the rewritten body.
        /// </summary>
        private string m_number;
        private string m_body;
        private string m_title;
        private string m_description;
        private string m_consequences;
        private string m_actions;
        private string m_causes;

        /// <summary>
        /// Once true, LazyLoadXML returns immediately, so a malformed body is parsed and logged
        /// only once per message.
        /// </summary>
        bool m_HasXMLException;
        public IRC5_ELOG_MESSAGE(EventLogMessage elogmessage, string source, int number)
        {
            m_elogmessage = elogmessage;
            m_source = source;
            m_number = number.ToString();
        }

        public string Source
        {
            get
            {
                // The fallback is stored, so later reads return it directly.
                if (string.IsNullOrEmpty(m_source))
                    m_source = "Unknown source";
                return m_source;
            }
        }

        public PluginAPI.Severity Severity
        {
            get
            {
                // Types other than the three listed also map to Info.
                switch (m_elogmessage.Type)
                {
                    case DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogEntryType.Warning:
                        return Severity.Warning;
                    case DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogEntryType.Error:
                        return Severity.Error;
                    case DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogEntryType.Information:
                        return Severity.Info;
                    default:
                        return Severity.Info;
                }
            }
        }

        public string Body
        {
            get
            {
                // Null means not loaded. After a successful load every text field is non-null,
                // because missing elements come back as empty strings, so one load serves all
                // getters.
                if (m_body == null)
                    LazyLoadXML();
                return m_body;
            }
        }

        public string Title
        {
            get
            {
                if (m_title == null)
                    LazyLoadXML();
                // The result is stored: either the notice, or the title with leading carriage
                // returns, line feeds and spaces removed, so later reads skip both the load and
                // the trim.
                if (String.IsNullOrEmpty(m_title))
                    m_title = MISSING_ELOG_TEXT;
                else
                    m_title = m_title.TrimStart(new char[] { '\r', '\n', ' ' });
                return m_title;
            }
        }

        public string Description
        {
            get
            {
                if (m_description == null)
                    LazyLoadXML();
                return m_description;
            }
        }

        public string Consequences
        {
            get
            {
                if (m_consequences == null)
                    LazyLoadXML();
                return m_consequences;
            }
        }

        public string Actions
        {
            get
            {
                if (m_actions == null)
                    LazyLoadXML();
                return m_actions;
            }
        }

        public DateTime TimeStamp
        {
            get
            {
                return m_elogmessage.Timestamp;
            }
        }

        public PluginAPI.Controllers.EventLog.Category Category
        {
            get
            {
                // Ids without a case, such as 9 or 14, fall back to Common, as does 0; the same id
                // forms the ten-thousands part of Number.
                switch (m_elogmessage.CategoryId)
                {
                    case 0:
                        return DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog.Category.Common;
                    case 12:
                        return DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog.Category.Configuration;
                    case 3:
                        return DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog.Category.Hardware;
                    case 10:
                        return DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog.Category.Internal;
                    case 7:
                        return DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog.Category.IOCommunication;
                    case 5:
                        return DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog.Category.Motion;
                    case 1:
                        return DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog.Category.Operational;
                    case 6:
                        return DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog.Category.Operator;
                    case 13:
                        return DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog.Category.Paint;
                    case 11:
                        return DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog.Category.Process;
                    case 4:
                        return DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog.Category.Program;
                    case 2:
                        return DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog.Category.System;
                    case 8:
                        return DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog.Category.User;
                    case 15:
                        return DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog.Category.RAPID;
                    default:
                        return DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog.Category.Common;
                }
            }
            // Assignments are ignored; the value is always derived from CategoryId.
            set { }
        }

        public string Number
        {
            get
            {
                return m_number;
            }
        }

        public string Causes
        {
            get
            {
                if (m_causes == null)
                    LazyLoadXML();
                return m_causes;
            }
        }

        void LazyLoadXML()
        {
            try
            {
                // Skips reparsing after an earlier failure, so the text fields remain null.
                if (m_HasXMLException)
                    return;

                XmlDocument docRobToXML = new XmlDocument();
                docRobToXML.XmlResolver = null;
                string strXML = m_elogmessage.Body;

                docRobToXML.LoadXml(strXML);
                XPathNavigator nav = docRobToXML.CreateNavigator();

                // Positions on Body, then on its Title child. Each InsertAfter adds a sibling
                // directly after Title while the navigator stays on Title, so the result reads
                // Title, Severity, CategoryType, Code.
                nav.MoveToChild("Body", "");
                nav.MoveToChild("Title", "");
                nav.InsertAfter("<Code>" + m_number + "</Code>");

                // Category and Severity here are this object's mapped values, written by their
                // enum names.
                nav.InsertAfter("<CategoryType>" + this.Category.ToString() + "</CategoryType>");
                nav.InsertAfter("<Severity>" + Severity.ToString() + "</Severity>");
                // Back on Body, so m_body holds the Body element with the three added elements.
                nav.MoveToParent();

                //Store the body
                m_body = nav.OuterXml;
                // Fields are read from the unmodified string, so the inserted elements cannot
                // match. Each lookup rescans the string from the start and takes the first element
                // of that name at any depth.
                m_title = ParseElogXMLBody(strXML, "Title");
                m_description = ParseElogXMLBody(strXML, "Description");
                m_consequences = ParseElogXMLBody(strXML, "Consequences");
                m_actions = ParseElogXMLBody(strXML, "Actions");
                m_causes = ParseElogXMLBody(strXML, "Causes");

            }

            catch (System.FormatException)
            {
                // Both handlers set the flag and leave fields not yet assigned as null, so Body,
                // Description and the others return null.
                m_HasXMLException = true;

                Logger.Internal.LogMessage(Severity.Warning, m_source, "Format exception in XML file on the controller for Elog message number {0}", m_number);
            }
            catch (Exception ex)
            {
                m_HasXMLException = true;

                Logger.Internal.LogException(ex);
            }

        }

        /// <summary>
        /// Same lookup as EventLog.ParseElogXMLBody: returns the text of the first element whose
        /// name matches ignoring case, or an empty string when none matches or the XML fails to
        /// parse.
        /// </summary>
        internal static string ParseElogXMLBody(string xmlBody, string ElementMatch)
        {
            try
            {
                XmlParserContext contextXml = new System.Xml.XmlParserContext(null, null, null, System.Xml.XmlSpace.None);

                XmlTextReader subTreeReader = new System.Xml.XmlTextReader(xmlBody, System.Xml.XmlNodeType.Document, contextXml);

                if (subTreeReader != null)
                {
                    subTreeReader.XmlResolver = null;
                    subTreeReader.WhitespaceHandling = System.Xml.WhitespaceHandling.None;//Don't want to select the whitespace between matched elements

                    while (subTreeReader.Read())
                    {
                        if ((subTreeReader.NodeType == XmlNodeType.Element) && (subTreeReader.Name.ToLower() == ElementMatch.ToLower()))
                            return subTreeReader.ReadString();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(PluginAPI.Severity.Warning, "EventLog", "ParseElogXMLBody() has thrown an exception: {0}", ex.Message);
            }
            return "";
        }
    }
}
