using System.Collections.Generic;
using System.Xml.Serialization;

namespace DRAVEVIO.Robotics.Paint.RobView.Settings
{
    /// <summary>
    /// Settings object which represents all of the settings in a component.
    /// </summary>
    public class Settings
    {
        List<Setting> m_settingsList = new List<Setting>();
        /// <summary>
        /// Stays null until UpdateAfterDeserialize is called, and change notifications stop here
        /// while it is null.
        /// </summary>
        PluginSettings m_pluginSettings;

        /// <summary>
        /// Default constructor
        /// </summary>
        public Settings()
        {

        }

        /// <summary>
        /// Gets or sets the value of the setting with the given key.
        /// Returns null when the key is not present; setting an unknown key adds it.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        [XmlIgnore]
        public object this[string key]
        {
            get
            {
                Setting setting = Find(key);
                if (setting != null)
                {
                    return setting.Value;
                }
                return null;
            }
            set
            {
                Setting setting = Find(key);
                if (setting != null)
                {
                    // Assigning through Setting.Value raises the change notification. Adding a new
                    // key below does not.
                    setting.Value = value;
                    return;
                }
                m_settingsList.Add(new Setting(key, value, this));
            }
        }

        /// <summary>
        /// A linear scan with a case-sensitive comparison that returns the first match, so a file
        /// holding a key twice always resolves to the earlier entry.
        /// </summary>
        internal Setting Find(string key)
        {
            foreach (Setting setting in m_settingsList)
            {
                if (setting.Key == key)
                {
                    return setting;
                }
            }
            return null;
        }

        internal void UpdateAfterDeserialize(PluginSettings parent)
        {
            this.m_pluginSettings = parent;

            foreach (Setting setting in m_settingsList)
            {
                // Every loaded entry must be re-parented, or its value changes would not reach the
                // owning PluginSettings.
                setting.UpdateAfterDeserialize(this);
            }
        }

        internal void SettingsChanged(Setting setting)
        {
            if (m_pluginSettings != null)
            {
                m_pluginSettings.SettingsChanged(setting);
            }
        }

        /// <summary>
        /// The collection of settings.
        /// </summary>
        [XmlArray]
        public List<Setting> SettingsList
        {
            // Exposed to XmlSerializer. Code that edits this list directly, as Remove does,
            // bypasses the change notification.
            get { return m_settingsList; }
            set { m_settingsList = value; }
        }
    }
}
