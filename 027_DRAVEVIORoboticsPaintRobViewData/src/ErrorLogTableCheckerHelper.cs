/*
 * Describes the ErrorLog table for the table checker: its name, its create script and one primary
 * index, all read from the plugin settings stored under this type in GlobalSettings.
 */
using DRAVEVIO.Robotics.Paint.RobView.Settings;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.ErrorLog
{
    public class ErrorLogTableCheckerHelper : TableCheckerHelper
    {
        PluginSettings m_pluginSetting;
        IList<ITableIndexChecker> m_indexes = new List<ITableIndexChecker>();

        public ErrorLogTableCheckerHelper()
        {
            m_pluginSetting = GlobalSettings.Current[typeof(ErrorLogTableCheckerHelper)];
            // The index list is built once here with a single checker, while TableName and
            // TableCreateScript are looked up in the settings on every access.
            m_indexes.Add(new TableIndexChecker(m_pluginSetting["PrimaryName"], m_pluginSetting["PrimaryCreateScript"]));
            
        }

        public override string                TableCreateScript { get { return m_pluginSetting["CreateScript"]; } }

        public override string                TableName         { get { return m_pluginSetting["TableName"];    } }

        public override IList<ITableIndexChecker> TableIndexes      { get { return m_indexes;                       } }
    }
}
