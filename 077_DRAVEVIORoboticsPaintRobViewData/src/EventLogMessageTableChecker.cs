/*
 * Supplies the event-log message table's name, its create script and three index checkers, each
 * taken from the plugin settings held under this class's type. During startup the factory creates
 * the table from TableCreateScript when it is missing. When only indexes are missing, it walks
 * TableIndexes and creates each one that CheckForIndex does not find.
 */
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.Settings;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog
{
    internal class EventLogMessageTableChecker : TableCheckerHelper
    {
        #region Private Variables
          //Private Variables
        private PluginSettings m_pluginSetting;
        private IList<ITableIndexChecker> m_indexes = new List<ITableIndexChecker>();

        #endregion

        #region Constructors
        // Constructors
        public EventLogMessageTableChecker()
        {
            // Every key used below must be present in the settings registered for this type.
            m_pluginSetting = GlobalSettings.Current[typeof(EventLogMessageTableChecker)];

            // Define the Indexes
            m_indexes.Add(new TableIndexChecker(m_pluginSetting["EventLogPrimaryName"],
                                                m_pluginSetting["EventLogPrimaryCreateScript"]));

            m_indexes.Add(new TableIndexChecker(m_pluginSetting["EventLogTimeStampName"],
                                                m_pluginSetting["EventLogTimeStampCreateScript"]));

            // The list order is the order in which the factory checks and creates indexes.
            m_indexes.Add(new TableIndexChecker(m_pluginSetting["EventLogParetoName"],
                                                m_pluginSetting["EventLogParetoCreateScript"]));
        }
        #endregion

        #region TableCheckerHelper Implementation
        /// <summary>
        /// Create Script for the Table
        /// </summary>
        public override string TableCreateScript
        {
            get
            {
                return m_pluginSetting["EventLogMessageCreateScript"];
            }
        }

        /// <summary>
        /// Name of Table
        /// </summary>
        public override string TableName
        {
            get
            {
                return m_pluginSetting["EventLogMessageTableName"];
            }
        }

        /// <summary>
        /// Collection of table indexes
        /// </summary>
        public override IList<ITableIndexChecker> TableIndexes
        {
            get
            {
                // The stored list is returned, not a copy, and the factory builds a fresh checker
                // for each walk.
                return m_indexes;
            }
        }
        #endregion
    }
}
