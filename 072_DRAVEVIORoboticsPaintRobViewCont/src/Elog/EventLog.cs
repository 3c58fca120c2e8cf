/*
 * Connects a controller's event log to the plugin event log interface. The constructor hooks the
 * controller's connection events, so a connect subscribes to the log's MessageWritten event and a
 * disconnect unsubscribes, with bSubscribed preventing a second handler. Each written message is
 * converted into an IRC5_ELOG_MESSAGE, kept as the last message and raised through ElogMessage
 * until Acknowledge clears it. Categories are read from the controller once and cached, and the
 * static helpers convert messages and pull element text out of their XML bodies.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Elog
{
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
    using DRAVEVIO.Robotics.Controllers.EventLogDomain;
    using System.Xml;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

    class EventLog : IEventLog
    {
        public event ElogMessageEventHandler ElogMessage;
        public event AcknowledgedDelegate AcknowledgedElogMessages;
        private IRC5Controller m_Controller;
        private List<ICategory> m_lstCategories;
        /// <summary>
        /// Set only after the handler is attached, so a failed subscribe leaves it false and the
        /// next connect event tries again.
        /// </summary>
        private bool bSubscribed = false;

        /// <summary>
        /// Replaced by every non-null incoming message, with null when conversion fails, and
        /// cleared by Acknowledge.
        /// </summary>
        private IElogMessage m_LastElogMsg;
        internal EventLog(IRC5Controller controller)
        {
            m_Controller = controller;
            m_Controller.ConnectionChanged += m_Controller_ConnectionChanged;
        }

        internal bool IsSubscribed
        {
            get { return bSubscribed; }
        }

        internal void Subscribe()
        {
            try
            {
                if (!bSubscribed)
                {
                    Logger.Internal.LogMessage(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity.Debug, m_Controller.Name, "Connecting to RAB EventLog.MessageWritten Event");
                    m_Controller._capiController.EventLog.MessageWritten += OnEventLogMessage;
                    bSubscribed = true;
                    Logger.Internal.LogMessage(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity.Info, m_Controller.Name, "Subscribe for ElogMessages");
                }
            }
            catch (Exception ex)
            {
                // Failures with this message text also get their type and full exception logged at
                // debug level; every failure is logged as a warning with the controller's IP
                // address and does not propagate.
                if (ex.Message.Contains("Unable to find specified file"))
                {
                    Logger.Internal.LogDebugMessage("Controller EventLog", "Exception of type {0}", ex.GetType().Name);
                    Logger.Internal.LogExceptionAsDebug(ex);
                }
                Logger.Internal.LogMessage(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity.Warning, m_Controller.Name, "Failed to subscribe to EventLogs from controller (" + m_Controller.IPAddress + ") - " + ex.Message);
            }
        }

        internal void UnSubscribe()
        {
            try
            {
                if (bSubscribed)
                {
                    // Only removes the handler when one was attached; bSubscribed goes false only
                    // if the removal did not throw.
                    m_Controller._capiController.EventLog.MessageWritten -= OnEventLogMessage;
                    bSubscribed = false;
                    Logger.Internal.LogMessage(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity.Info, m_Controller.Name, "UnSubscribe ElogMessages");
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity.Warning, m_Controller.Name, "Failed to UnSubscribe to EventLogs from controller (" + m_Controller.IPAddress + ") - " + ex.Message);
            }
        }

        private void m_Controller_ConnectionChanged(IController controller, bool connected)
        {
            try
            {
                if (connected)
                    Subscribe();
                else
                    UnSubscribe();
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        public IList<ICategory> Categories
        {
            get
            {
                // After the first successful build the same list is returned, so categories added
                // on the controller later are not seen.
                if (m_lstCategories != null)
                    return m_lstCategories.AsReadOnly();

                // Returns null without caching while no controller API object exists, so a later
                // read can still build the list.
                if (m_Controller._capiController == null)
                    return null;

                m_lstCategories = new List<ICategory>();

                List<EventLogCategory> colCategories = m_Controller._capiController.EventLog.GetCategories().ToList<EventLogCategory>();

                foreach (EventLogCategory category in colCategories)
                {
                    m_lstCategories.Add(new Category(category, m_Controller));
                }

                return m_lstCategories.AsReadOnly();
            }
        }

        public void ClearAll()
        {
            // No-op when the controller API object is absent.
            if (m_Controller._capiController == null)
                return;
            m_Controller._capiController.EventLog.ClearAll();
        }

        private void OnEventLogMessage(object sender, DRAVEVIO.Robotics.Controllers.EventLogDomain.MessageWrittenEventArgs e)
        {
            EventLogMessage message = e.Message;
            // Null messages are dropped without touching LastElogMessage or raising events.
            if (message == null)
                return;

            try
            {
                m_LastElogMsg = ConvertElogMessage(message, m_Controller);

                // Subscribers are not called when conversion returned null; exceptions they throw
                // are caught below and logged as a warning.
                if (ElogMessage != null && m_LastElogMsg != null)
                    ElogMessage(m_Controller, m_LastElogMsg);
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity.Warning, m_Controller.Name, "OnEventLogMessage() has thrown an exception: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Combines the two ids by putting the category id in the ten-thousands place: category 5
        /// with message number 123 gives 50123. Returns null after logging a warning when anything
        /// throws, for example on a null message.
        /// </summary>
        internal static IElogMessage ConvertElogMessage(EventLogMessage elogmessage, IRC5Controller controller)
        {
            IElogMessage elogMsg = null;
            try
            {
                // Use the message id as the number so we can look up descr etc
                int number = elogmessage.Number + (elogmessage.CategoryId * 10000);

                elogMsg = new IRC5_ELOG_MESSAGE(elogmessage, controller.Name, number);

                return elogMsg;
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity.Warning, "EventLog", "ConvertElogMessage(...) has thrown an exception: {0}", ex.Message);
            }
            return elogMsg;
        }

        /// <summary>
        /// Scans the XML forward and returns the text of the first element whose name matches
        /// ElementMatch ignoring case, so "title" matches &lt;Title&gt;; returns an empty string
        /// when no element matches or the XML cannot be parsed.
        /// </summary>
        internal static string ParseElogXMLBody(string xmlBody, string ElementMatch)
        {
            try
            {
                XmlParserContext contextXml = new System.Xml.XmlParserContext(null, null, null, System.Xml.XmlSpace.None);

                XmlTextReader subTreeReader = new System.Xml.XmlTextReader(xmlBody, System.Xml.XmlNodeType.Document, contextXml);

                if (subTreeReader != null)
                {
                    // External DTDs and entities are not fetched while reading.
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
                Logger.Internal.LogMessage(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity.Warning, "EventLog", "ParseElogXMLBody() has thrown an exception: {0}", ex.Message);
            }
            return "";
        }

        public IElogMessage LastElogMessage
        {
            get
            {
                return m_LastElogMsg;
            }
        }

        public void Acknowledge()
        {
            // Cleared before handlers run, so they see LastElogMessage as null.
            m_LastElogMsg = null;
            if (AcknowledgedElogMessages != null)
            {
                AcknowledgedElogMessages(m_Controller);
            }
        }
    }
}
