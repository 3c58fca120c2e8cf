/*
 * Describes one database table to the table-check base class. It reads the table's name and create
 * script from plugin settings, keyed by a logical table name given at construction. The index list
 * starts empty.
 */
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.Settings;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog.TableCheckers
{
    internal class GenericTableChecker : TableCheckerHelper
    {
        private PluginSettings _pluginSetting;

        private string _tableName;
        private IList<ITableIndexChecker> _indexes = new List<ITableIndexChecker>();

        public GenericTableChecker(string tableName)
        {
            _tableName = tableName;
            // Each instance reads the settings section for this type once. All instances therefore
            // share one section and differ only by the keys they look up.
            _pluginSetting = GlobalSettings.Current[typeof(GenericTableChecker)];
        }

        public override string TableName
        {
            // For a logical name Foo, this reads the key FooTableName and the create script reads
            // CreateScriptFoo.
            get { return _pluginSetting[_tableName + "TableName"]; }
        }

        public override string TableCreateScript
        {
            get { return _pluginSetting["CreateScript" + _tableName]; }
        }

        public override IList<ITableIndexChecker> TableIndexes
        {
            get { return _indexes; }
        }

        public override void AfterCheck(Microsoft.SqlServer.Management.Smo.Database database)
        {
            base.AfterCheck(database);
        }
    }
}
