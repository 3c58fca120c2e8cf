/*
 * Adapts one controller event log category to the plugin ICategory interface, converting its
 * messages through EventLog.ConvertElogMessage together with the owning controller.
 */
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Elog
{
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog;
    using DRAVEVIO.Robotics.Controllers.EventLogDomain;

    class Category : ICategory
    {
        private EventLogCategory m_Category;
        private IRC5Controller m_Controller;

        internal Category(EventLogCategory category, IRC5Controller controller)
        {
            // Breaks into the debugger only when one is attached; otherwise a null category is
            // stored as given.
            if (category == null && System.Diagnostics.Debugger.IsAttached)
                System.Diagnostics.Debugger.Break();
            m_Controller = controller;
            m_Category = category;
        }

        public string Name
        {
            get { return m_Category.Name; }
        }

        public IList<IElogMessage> Messages
        {
            get
            {
                // The list is built anew on each read, so every access converts all messages
                // again; an entry is null for any message whose conversion threw.
                List<IElogMessage> colMessages = new List<IElogMessage>();

                foreach (EventLogMessage msg in m_Category.Messages)
                {
                    colMessages.Add(EventLog.ConvertElogMessage(msg,m_Controller));
                }
                return colMessages.AsReadOnly();

            }
        }
    }
}
