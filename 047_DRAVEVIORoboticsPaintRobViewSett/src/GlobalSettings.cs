using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace DRAVEVIO.Robotics.Paint.RobView.Settings
{
    /// <summary>
    /// A global object to retreive all signals and settings information.
    /// This object should be used when working with signals or settings in
    /// a RobView plugin system
    /// </summary>
    public class GlobalSettings : IDisposable
    {
        /// <summary>
        /// Created lazily on the first read of Current, so every caller shares one instance.
        /// </summary>
        static GlobalSettings m_current = null;

        public static GlobalSettings Current
        {
            get
            {
                if (m_current == null)
                {
                    m_current = new GlobalSettings();
                }
                return m_current;
            }
        }

        /// <summary>
        /// Relative path of the settings directory.
        /// </summary>
        string SETTINGS_PATH =  @"Resources\Settings";
        /// <summary>
        /// The generated file path based of location of this class.
        /// </summary>
        string FILE_PATH = @"Resources\Settings";

        /// <summary>
        /// A read only name of the global store. used to store global settings.
        /// </summary>
        readonly string GLOBAL_SETTINGS = "DRAVEVIO.Robotics.Paint.RobView";

        PluginSettings m_globalSettings = null;
        /// <summary>
        /// Keyed by assembly, so all types from one assembly share a single PluginSettings and one
        /// file.
        /// </summary>
        Dictionary<Assembly, PluginSettings> m_pluginSettings = new Dictionary<Assembly, PluginSettings>();

        /// <summary>
        /// When set, this overrides the path derived from a type's assembly for every plugin.
        /// </summary>
        private string m_assemblyPath = null;

        /// <summary>
        /// Returns an instance of the global settings object.
        /// </summary>
        public GlobalSettings()
        {

        }
        /// <summary>
        /// Settings that are global all components in RobView
        /// </summary>
        public PluginSettings Global
        {
            get
            {
                if (m_globalSettings == null)
                {
                    SetupGlobalSettings();
                }
                return m_globalSettings;
            }
        }
        /// <summary>
        /// All of the Settings entities in the active RobView Application.
        /// </summary>
        /// <returns></returns>
        public List<PluginSettings> GetAllSettings()
        {

            var setts = new List<PluginSettings>();
            if (m_globalSettings == null)
                SetupGlobalSettings();
            // Each file's name loses its last four characters to form the settings name, so
            // "Foo.xml" gives "Foo" and "Foo.userConfig.xml" gives "Foo.userConfig".
            var files = Directory.GetFiles(FILE_PATH);
            foreach (var file in files)
            {
                string fileName = Path.GetFileName(file);
                setts.Add(new PluginSettings(Path.GetDirectoryName(file), fileName.Substring(0, fileName.Length - 4)));
            }

            return setts;
        }

        /// <summary>
        /// Retreive the settings for a component.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public PluginSettings this[Type key]
        {
            get {
                // The lock makes the lookup and the insert one step, so two threads asking for the
                // same assembly get one shared object.
                lock (m_pluginSettings)
                {
                    if (this.m_pluginSettings.ContainsKey(key.Assembly))
                        return m_pluginSettings[key.Assembly];

                    // The constructor reads the file at once, so the first access for an assembly
                    // does file I/O while the lock is held.
                    m_pluginSettings.Add(key.Assembly, new PluginSettings(GetPluginPath(key), key));
                    return m_pluginSettings[key.Assembly];
                }
            }
        }

        /// <summary>
        /// Retreive the assembly path for a specific type
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public string GetAssemblyPath(Type type)
        {
            if (m_assemblyPath == null)
            {
                var path = Path.GetDirectoryName(type.Assembly.ManifestModule.FullyQualifiedName);

                // The match ignores case. When the assembly runs from a unit-test output folder,
                // the path is redirected three levels up into bin\Debug.
                if (path.ToLower().Contains("testresults"))
                {
                    path += @"\..\..\..\bin\Debug"; // When unit tests are executed and automatically migrate the plugins files.
                    return path;
                }
                else
                {
                    return path;
                }
            }
            else
            {
                // A path set through SetAssemblyPath wins, and the type is then ignored.
                return m_assemblyPath;
            }
        }

        /// <summary>
        /// Sets the path of the our settings directory.
        /// </summary>
        /// <param name="assemblyPath"></param>
        public void SetAssemblyPath(string assemblyPath)
        {
            m_assemblyPath = assemblyPath;
        }


        void SetupGlobalSettings()
        {
            var fullPath = Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName;
            // The global file sits beside the executing assembly, and FILE_PATH is fixed here for
            // GetAllSettings.
            FILE_PATH = Path.Combine(Path.GetDirectoryName(fullPath), SETTINGS_PATH);
            m_globalSettings = new PluginSettings(FILE_PATH, GLOBAL_SETTINGS);
        }
        private string GetPluginPath(Type type)
        {
            return Path.Combine(GetAssemblyPath(type), SETTINGS_PATH);
        }

        /// <summary>
        /// Saves the settings. Usually handled by the system.
        /// </summary>
        public void Save()
        {
            // Only the global settings are written. Plugin entries in m_pluginSettings are not
            // saved by this call.
            if (m_globalSettings != null)
                m_globalSettings.Save();
        }

        /// <summary>
        /// Called by the system.
        /// </summary>
        public void Dispose()
        {
            if (m_globalSettings != null)
                m_globalSettings.Save();
        }
    }
}
