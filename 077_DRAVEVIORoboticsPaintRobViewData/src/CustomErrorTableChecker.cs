/*
 * Describes the custom-error table for the database check: its name, its create script and two
 * index checkers, all read from the plugin settings stored under this class's type. The index list
 * is built once in the constructor, and the same list instance is returned on every read.
 */
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.Settings;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog
{
    internal class CustomErrorTableChecker : TableCheckerHelper
    {
        // Private Variables
        private PluginSettings m_pluginSetting;
        private IList<ITableIndexChecker> m_indexes = new List<ITableIndexChecker>();


        #region Constructors
        // Constructors
        public CustomErrorTableChecker()
        {
            // The settings are keyed by this class's type, so its entries must exist before
            // construction; every property below reads from this object.
            m_pluginSetting = GlobalSettings.Current[typeof(CustomErrorTableChecker)];

            // Define the Indexes
            m_indexes.Add(new TableIndexChecker(m_pluginSetting["CustomErrorPrimaryName"],
                                                m_pluginSetting["CustomErrorTimeStampCreateScript"]));

            m_indexes.Add(new TableIndexChecker(m_pluginSetting["CustomErrorUniqueOnError"],
                                                m_pluginSetting["EventLogTimeStampCreateScript"]));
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
                return m_pluginSetting["CustomErrorCreateScript"];
            }
        }

        /// <summary>
        /// Name of Table
        /// </summary>
        public override string TableName
        {
            get
            {
                return m_pluginSetting["CustomErrorTableName"];
            }
        }

        /// <summary>
        /// Collection of table indexes
        /// </summary>
        public override IList<ITableIndexChecker> TableIndexes
        {
            get
            {
                // Callers get the stored list itself, so changes they make stay for later reads on
                // this instance.
                return m_indexes;
            }
        }
        #endregion
    }
}
