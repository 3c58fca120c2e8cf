using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.IO;
using System.Net;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Config;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Helpers;
using DRAVEVIO.Robotics.Paint.RobView.Properties;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git;

namespace DRAVEVIO.Robotics.Paint.RobView.Configuration
{
	/// <summary>
	/// Class containing all of RobView's configuration.
	/// </summary>
	/// <remarks>
	/// <para>The class uses the following variables from the .exe.config file:</para>
	/// <list type="table">
	///		<listheader>
	///			<term>Variable</term>
	///			<description>Description</description>
	///		</listheader>
	///		<item>
	///			<term>StartCmdControlService</term>
	///			<description>Start or not the command control service when the program start.
	///			</description>
	///		</item>
	///		<item>
	///			<term>GitWatcherOn</term>
	///			<description>Controls if the version control should be in use.
	///			</description>
	///		</item>
	///		<item>
	///			<term>SignalAnalyzerInterval</term>
	///			<description>Controls the interval value needed to update the alarm window.
	///			</description>
	///		</item>
	///		<item>
	///			<term>ShowDebugMessages</term>
	///			<description>Controls whether debug messages should be shown.
	///			</description>
	///		</item>
	///		<item>
	///			<term>Language</term>
	///			<description>Default Language used. Given by culture abbreviation.
	///			</description>
	///		</item>
	/// </list>
	/// </remarks>
	 public class Config : IConfig, IDisposable
	  {
		#region Public members
        /// <summary>
        /// Constructor
        /// </summary>
        public Config()
        {
			// Any exception is logged and swallowed so startup goes on. Steps after the failing
			// one are skipped, so the language or the Git flags may stay at their previous values.
			try
			{
				SplashScreen.SetProgressText("Loading configuration");

				// Fetch the path to where the config file is located
				string userConfig = ConfigurationManager.OpenExeConfiguration( ConfigurationUserLevel.PerUserRoamingAndLocal ).FilePath;

				Logger.Internal.LogDebugMessage( "RobView", "Configuration path = {0}", userConfig );

				// Check for Upgrade of settings
				if (Properties.Settings.Default.CallUpgrade)
                {
                    // Copy settings from the previous version
                    Properties.Settings.Default.Upgrade();
                    // Don't upgrade again unless CallUpgrade is set to True
                    Properties.Settings.Default.CallUpgrade = false;
                    // Saving right away stores CallUpgrade = false, so settings are copied from
                    // the previous version only once, not on every start.
                    Properties.Settings.Default.Save();
                }

				// The language is applied after the upgrade so that a value carried over from the
				// previous version takes effect.
				Translation.CurrentLanguage = Properties.Settings.Default.Language;

				SplashScreen.SetProgressText("Finished loading configuration");

				bool commentsOn = Properties.Settings.Default.GitCommentsOn;
				bool watcherOn  = Properties.Settings.Default.GitWatcherOn;

				// GitSettingsManager gets its values only here. The GitWatcher and GitCommentsOn
				// setters change Settings alone, so VersionControlRunning and
				// VersionControlCommentsOn keep the startup values until the next Config is
				// constructed.
				GitSettingsManager.WatcherOn  = watcherOn;
				GitSettingsManager.CommentsOn = commentsOn;

				// The version log every cache made from now on gets (None, FILE, GIT or CMD); the
				// FILE log is kept in the current plant structure's folder.
				VersionLogFactory.Current.Configure(new VersionLogSettings
				{
					Type = Properties.Settings.Default.VersionLogType,
					PlantStructurePath = System.IO.Path.Combine(PlantStructuresRoot, CurrentPlantStructure),
					CmdProcessPath = Properties.Settings.Default.VersionLogCmdProcessPath,
					CmdScriptUseFile = Properties.Settings.Default.VersionLogCmdScriptUseFile
				});
			}
            catch ( Exception ex )
            {
				// Capture all unhandled exceptions
				Logger.Internal.LogException( ex );
            }			
		}

		/// <summary>
		/// Path to the plant structure location on file.
		/// </summary>
		public string PlantStructuresRoot
		{ get { return System.IO.Path.Combine( TargetPath, "PlantStructures" ); } }

		/// <summary>
		/// Controls if the command control service should be started on program start-up.
		/// </summary>
		public bool StartCmdControlService
		{ get { return Properties.Settings.Default.StartCmdControlService; } }

		/// <summary>
		/// Controls if the version control should be in use.
		/// </summary>
		public bool VersionControlRunning
		{ get { return GitSettingsManager.WatcherOn; } }

		/// <summary>
		/// Controls if the version control should add comments when check in is done.
		/// </summary>
		public bool VersionControlCommentsOn
		{ get { return GitSettingsManager.CommentsOn; } }

		/// <summary>
		/// Controls the interval when extracting data in the alarm history database
		/// </summary>
		public TimeSpan SignalAnalyzerInterval
		{ get { return Properties.Settings.Default.SignalAnalyzerInterval; } }

		/// <summary>
		/// Controls whether replicator debug messages should be shown.
		/// </summary>
		public bool ShowReplicatorDebugMessages
		{ get { return Properties.Settings.Default.ShowReplicatorDebugMessages; } }

		/// <summary>
		/// Check id RobView is run in integrator mode, without plant structure
		/// </summary>
		public bool IntegrationMode
        { get { return Properties.Settings.Default.IntegrationMode; } }

        /// <summary>
        /// Current plant structure.
        /// </summary>
        public string CurrentPlantStructure
        { 
            // The value is not saved here. It is stored only when Save or Dispose runs.
            get { return Properties.Settings.Default.CurrentPlantStructure; }
            set { Properties.Settings.Default.CurrentPlantStructure = value; }
        }

        /// <summary>
        /// Select plant structure at startup
        /// </summary>
        public bool SelectPlantStructureAtStartup
        {
            get { return Properties.Settings.Default.SelectPlantStructureAtStartup; }
            set { Properties.Settings.Default.SelectPlantStructureAtStartup = value; }
        }

        /// <summary>
        /// A user data setting (for example a plug-in's connection string) from the appSettings
        /// of the program's configuration file, or null.
        /// </summary>
        public string GetUserDataSetting(string name)
        {
            return ConfigurationManager.AppSettings[name];
        }

        private System.Configuration.Configuration _userDataConfig;

        /// <summary>
        /// Sets a user data setting in the appSettings of the program's configuration file, where
        /// GetUserDataSetting reads it; SaveUserSetting writes the file.
        /// </summary>
        public void SetUserDataSetting(string name, string value)
        {
            if (_userDataConfig == null)
                _userDataConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            var settings = _userDataConfig.AppSettings.Settings;
            if (settings[name] == null)
                settings.Add(name, value);
            else
                settings[name].Value = value;
        }

        public void SaveUserSetting()
        {
            if (_userDataConfig == null)
                return;
            _userDataConfig.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }
		#endregion

		#region Internals
		/// <summary>
		/// Determines that the log file differense function should be activated.
		/// </summary>
		internal static bool LogDiff
		{
			// The setter changes the value in memory only. Nothing is written until Save is
			// called.
			get { return Properties.Settings.Default.LogFileDiff; }
			set { Properties.Settings.Default.LogFileDiff = value; }
		}

		/// <summary>
		/// List of plugins that shouldn't load when RobView is started
		/// </summary>
		internal static System.Collections.ArrayList PluginExcludeList
		{
			// The list is returned as stored, so changes to it show up in Settings. They are kept
			// only after Save.
			get { return Properties.Settings.Default.PluginExcludeList; }
			set { Properties.Settings.Default.PluginExcludeList = value; }
		}

		/// <summary>
		/// Controls whether debug messages should be shown.
		/// </summary>
		internal static bool ShowDebugMessages
		{
			get { return Properties.Settings.Default.ShowDebugMessages; }
			set { Properties.Settings.Default.ShowDebugMessages = value; }
		}

		/// <summary>
		/// Language used
		/// </summary>
		internal static string Language
		{
			// This reads the active translation language, which can differ from Settings until the
			// setter runs.
			get { return Translation.CurrentLanguage; }
			set 
			{
				// The translation is switched first, then the choice is stored and saved at once,
				// unlike most other setters here.
				Translation.CurrentLanguage = value;
				Properties.Settings.Default.Language = value;
				Config.Save();
			}
		}

		/// <summary>
		/// Git version control selected
		/// </summary>
		internal static bool GitWatcher
		{
			get { return Properties.Settings.Default.GitWatcherOn; }
			set { Properties.Settings.Default.GitWatcherOn = value; }
		}

		/// <summary>
		/// Git version control with comments selected
		/// </summary>
		internal static bool GitCommentsOn
		{
			get { return Properties.Settings.Default.GitCommentsOn; }
			set { Properties.Settings.Default.GitCommentsOn = value; }
		}

		/// <summary>
		/// Current version of RobView
		/// </summary>
		internal static string Version
		{
			get 
			{
				// The value is read once and cached for the life of the process.
				if ( m_strVersion == null )
				{
					m_strVersion = Application.ProductVersion;
				}

				return m_strVersion;
			}
		}

		/// <summary>
		/// The host computer name.
		/// </summary>
		internal static string HostName
		{
			get 
			{
				if ( m_strHostName == null )
				{
					m_strHostName = PluginAPI.Helpers.Net.GetHostName();
				}
				
				return m_strHostName;
			}
		}

		/// <summary>
		/// The host ip address.
		/// </summary>
		internal static string IPAddress
		{
			get 
			{
				if ( m_strIPAddress == null )
				{
					// When LocalHost is null the cache stays null, so this returns null and tries
					// again on the next call.
					if ( PluginAPI.Helpers.Net.LocalHost != null )
					{
						m_strIPAddress = PluginAPI.Helpers.Net.LocalHost.ToString();
					}
				}
				
				return m_strIPAddress;
			}
		}

		/// <summary>
		/// Name of the plugin to force open at start
		/// </summary>
		internal static string StartupPluginName
		{
			get { return Properties.Settings.Default.StartupPlugin; }
			set 
			{ 
				// This is saved immediately so the choice survives even if Dispose never runs.
				Properties.Settings.Default.StartupPlugin = value; 

				// Save it on regardless of the normal save policy.
				Config.Save();
			}
		}
		#endregion

		#region Privates
		///////////////////////////////////////////////////////////////////////
		// Private functions
		///////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Internal function that stores the current settings.
		/// </summary>
		internal static void Save()
		{
			// This writes all pending user-scoped settings, including changes made through setters
			// that do not save.
			Properties.Settings.Default.Save();
		}
        /// <summary>
        /// This is the folder of the executing assembly. For example, C:\A\B\RobView.exe gives C:\A\B, and PlantStructuresRoot then gives
        /// C:\A\B\PlantStructures.
        /// </summary>
        internal static string TargetPath
        {
            get
            {
                // Null and empty both trigger the lookup. The field starts as "" and is internal,
                // so other code can set it or reset it.
                if (String.IsNullOrEmpty(m_strTargetPath))
                {
                    m_strTargetPath = System.Reflection.Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName;
                    m_strTargetPath = System.IO.Path.GetDirectoryName(m_strTargetPath);
                }
                return m_strTargetPath;
            }
        }


		///////////////////////////////////////////////////////////////////////
		// Private variables
		///////////////////////////////////////////////////////////////////////
		private static string m_strVersion = null;
		private static string m_strIPAddress = null;
		private static string m_strHostName = null;
		internal static string m_strTargetPath = "";
		#endregion

		#region IDisposable Members
        /// <summary>
        /// Disposing writes every unsaved setting change to disk.
        /// </summary>
        public void Dispose()
        {
            Save();
        }
        #endregion
	}
}
