using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace DRAVEVIO.Robotics.Paint.RobView.Settings
{
    /// <summary>
    /// Centralized settings system. 
    /// All plugin developers can allow their plugins to use a common settings system.
    /// This will allow settings to not be overwritten from new installs.
    /// </summary>
    public class PluginSettings
    {
        /// <summary>
        /// Handling events outside of the Settings Object is highly recommended.
        /// </summary>
        public event EventHandler SettingsChangedEvent;

        /// <summary>
        /// Starts empty, so a plugin with no file on disk still has a usable, empty collection.
        /// </summary>
        Settings m_settings = new Settings();

        string m_path;
        string m_fullPath;
        string m_settingsName;

        // internals
        internal PluginSettings(string path, string settingsName)
        {
            this.m_settingsName = settingsName;

            this.m_path = path;
            this.m_fullPath = Path.Combine(this.m_path, this.m_settingsName + ".xml");
            LoadXML();
        }

        internal PluginSettings(string path, Type type)
        {
            this.m_settingsName = type.Assembly.FullName.Substring(0, type.Assembly.FullName.IndexOf(','));
            this.m_path = path;
            this.m_fullPath = Path.Combine(this.m_path, this.m_settingsName + ".xml");
            LoadXML();
        }

        /// <summary>
        /// The settings.
        /// </summary>
        public Settings Settings
        {
            get { return m_settings; }
        }

        /// <summary>
        /// returns the count of how many settings there are in all of the plugin
        /// </summary>
        public int Count
        {
            get { return m_settings.SettingsList.Count; }
        }
        /// <summary>
        /// Retreive a setting from the global settings object.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string this[string key]
        {
            get
            {
                try
                {
                    return GetSetting<string>(key);
                }
                catch (Exception ex)
                {
                    // A failed lookup is logged and reads as null, the same as a missing key.
                    PluginAPI.Logger.Internal.LogException(ex);
                    return null;
                }
            }
            set
            {
                // Writing to an existing key changes its value and raises SettingsChangedEvent. An
                // unknown key is appended without an event.
                m_settings[key] = value;
            }
        }

        /// <summary>
        /// Returns true of the plugin contains settings for a specific entity.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool Contains(string key)
        {
            return (m_settings.Find(key) != null);
        }

        /// <summary>
        /// Used to retreive values from the settings.xml file. if type
        /// is in the collection it will return the value.
        /// Use this function only if you know are special cases, which means that there
        /// is multiple types of options for a value. If its always the same use:
        /// 
        /// settings["NAME"]
        /// 
        /// and it will return a string always.
        /// 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public T GetSetting<T>(string key)
        {
            object val = m_settings[key];
            // A stored value of another type yields default(T). For example, an int stored under
            // the key returns null from GetSetting<string>.
            if (val != null && val is T)
            {
                return (T)val;
            }

            return default(T);
        }

        /// <summary>
        /// Setter for a key.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Add(string key, object value)
        {
            // Add refuses duplicates, unlike the indexer, which overwrites.
            if (m_settings.Find(key) != null)
                throw new Exception("The key allready exist");

            m_settings[key] = value;
        }

        /// <summary>
        /// Remove a value from the settings collection/
        /// </summary>
        /// <param name="key"></param>
        public void Remove(string key)
        {
            var setting = m_settings.Find(key);

            // Removing a key that is not present does nothing.
            if (setting != null)
                m_settings.SettingsList.Remove(setting);
        }

        /// <summary>
        /// Saves the settings object, usually not called outside the
        /// framework.
        /// </summary>
        public void Save()
        {
            try
            {
                // Errors are logged, not thrown, so a failed save leaves no sign for the caller.
                XmlSerializer x = new XmlSerializer(typeof(Settings));
                TextWriter textWriter = CreateWriteStream();
                
                x.Serialize(textWriter, m_settings);
                textWriter.Close();
            }
            catch (Exception ex)
            {
                PluginAPI.Logger.Internal.LogException(ex);
            }
        }

        private TextWriter CreateWriteStream()
        {
            // Once the installed file exists it is never rewritten. User changes always go to the
            // userConfig file, which a new install does not replace.
            if (File.Exists(m_fullPath))
            {
                // if the file allready exist, create a new userConfig file.
                string newFile = m_fullPath.Insert((m_fullPath.Length - 3), "userConfig.");
                return new StreamWriter(newFile);
            }
            else
            {
                return new StreamWriter(m_fullPath);
            }

        }

        /// <summary>
        /// Events added for future enhancements.
        /// Called when a seting value is changed.
        /// </summary>
        /// <param name="setting"></param>
        internal void SettingsChanged(Setting setting)
        {
            if (SettingsChangedEvent != null)
            {
                SettingsChangedEvent(this, new EventArgs());
            }
        }

        bool LoadXML()
        {
            // The user override is read in preference to the installed file. The two are never
            // merged.
            string newFile = m_fullPath.Insert((m_fullPath.Length - 3), "userConfig.");

            if (File.Exists(newFile))
            {
                LoadSerializedXml(newFile);
                // Links the loaded settings back to this object so later value changes reach
                // SettingsChangedEvent. When no file exists this link is not made.
                m_settings.UpdateAfterDeserialize(this);
                return true;
            }
            else if (File.Exists(m_fullPath))
            {
                LoadSerializedXml(m_fullPath);
                m_settings.UpdateAfterDeserialize(this);
                return true;
            }
            return false;
        }

        void LoadSerializedXml(string fullPath)
        {
            try
            {
                Type t = typeof(Settings);
                XmlSerializer x = XmlSerializer.FromTypes(new Type[] { t })[0];
                FileStream fs = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.Read);

                // If reading or parsing fails, the exception is logged and m_settings keeps its
                // earlier, empty content.
                m_settings = (Settings)x.Deserialize(fs);
                fs.Close();
            }
            catch (Exception ex)
            {
                PluginAPI.Logger.Internal.LogException(ex);
            }
        }


        /// <summary>
        /// Returns the Name of the Settings track.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return m_settingsName;
        }
    }
}
