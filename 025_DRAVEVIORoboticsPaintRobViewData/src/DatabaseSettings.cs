/*
 * Supplies the service name, database name, SQL Server name and connection string for a database.
 * The internal implementation reads them from the global plugin settings registered under
 * DatabaseSettings. It tries a prefixed key before the plain one, so a prefixed entry overrides
 * the shared value for that one database.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Database
{
    public abstract class DatabaseSettings
    {
        public abstract string ServiceName { get;  }

        public abstract string DatabaseName { get;  }

        public abstract string SqlServerName { get; }

        public abstract string ConnectionString { get;  }
    }

    internal class InternalDatabaseSettigns : DatabaseSettings
    {
        /// <summary>
        /// Static, so every instance shares it, and each constructor replaces it with the current
        /// global entry.
        /// </summary>
        private static Settings.PluginSettings m_pluginSettings;

        private string m_prefix;

        public InternalDatabaseSettigns(string prefix)
        {
            m_prefix = prefix;
            m_pluginSettings = Settings.GlobalSettings.Current[typeof(DatabaseSettings)];
        }

        private string GetSettings(string settingsName)
        {
            string value = null;
            // With no plugin settings every property returns null, which makes ConnectionBroker's
            // constructor throw.
            if (m_pluginSettings ==  null)
            {
                return null;
            }

            // For example, prefix "rv" and the name "ConnectionString" look up
            // "rvConnectionString" first, then "ConnectionString".
            string prefixedSettingsName = m_prefix + settingsName;
            if (m_pluginSettings.Contains(prefixedSettingsName))
            {
                value = m_pluginSettings[prefixedSettingsName];
            }
            else
            {
                value = m_pluginSettings[settingsName]; 
            }
            if (value == null)
            {
                // A null value ends in a plain Exception, not RobViewDatabaseException.
                throw new Exception("settings is missing");
            }
            return value;
        }

        public override string ServiceName
        {
            get { return GetSettings("ServiceName"); }
        }

        public override string DatabaseName
        {
            get { return GetSettings("DatabaseName"); }
        }

        public override string SqlServerName
        {
            get { return GetSettings("SqlServerName"); }
        }

        public override string ConnectionString
        {
            get { return GetSettings("ConnectionString"); }
        }
    }
}
