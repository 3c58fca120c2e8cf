using System.Xml.Serialization;

namespace DRAVEVIO.Robotics.Paint.RobView.Settings
{
    /// <summary>
    /// Represents a single setting value.
    /// </summary>
    public class Setting
    {
        Settings m_settings;
        string m_key;
        object m_value;

        /// <summary>
        /// Default constructor
        /// </summary>
        public Setting() { }

        internal Setting(string key, object value, Settings setting)
        {
            m_settings = setting;
            m_key = key;
            m_value = value;
        }


        /// <summary>
        /// Identifier on the settings.
        /// </summary>
        [XmlAttribute]
        public string Key
        {
            get { return m_key; }
            set { m_key = value; }
        }

        /// <summary>
        /// The value of the setting.
        /// </summary>
        public object Value
        {
            get { return m_value; }
            set 
            {
                m_value = value;
                // Instances created by XmlSerializer have no parent until UpdateAfterDeserialize
                // runs, so values assigned during loading raise no event.
                if (m_settings != null)
                {
                    m_settings.SettingsChanged(this);
                }
            }
        }
        
        /// <summary>
        /// Restores the parent link, which XmlSerializer does not carry because m_settings is a
        /// plain field.
        /// </summary>
        internal void UpdateAfterDeserialize(Settings parent)
        {
            this.m_settings = parent;
        }

        /// <summary>
        /// Returns a string representation of the key.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return m_key;
        }

    }
}
