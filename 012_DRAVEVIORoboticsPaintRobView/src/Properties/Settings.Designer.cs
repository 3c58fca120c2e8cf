#pragma warning disable 1591

namespace DRAVEVIO.Robotics.Paint.RobView.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("en")]
        public string Language {
            get {
                return ((string)(this["Language"]));
            }
            set {
                this["Language"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Home")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string StartupPlugin {
            get {
                return ((string)(this["StartupPlugin"]));
            }
            set {
                this["StartupPlugin"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool ShowDebugMessages {
            get {
                return ((bool)(this["ShowDebugMessages"]));
            }
            set {
                this["ShowDebugMessages"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public bool LogToDatabase {
            get {
                return ((bool)(this["LogToDatabase"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LogFileDiff {
            get {
                return ((bool)(this["LogFileDiff"]));
            }
            set {
                this["LogFileDiff"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool CallUpgrade {
            get {
                return ((bool)(this["CallUpgrade"]));
            }
            set {
                this["CallUpgrade"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.ArrayList PluginExcludeList {
            get {
                return ((global::System.Collections.ArrayList)(this["PluginExcludeList"]));
            }
            set {
                this["PluginExcludeList"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public bool ShowReplicatorDebugMessages {
            get {
                return ((bool)(this["ShowReplicatorDebugMessages"]));
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Default")]
        public string CurrentPlantStructure {
            get {
                return ((string)(this["CurrentPlantStructure"]));
            }
            set {
                this["CurrentPlantStructure"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool SelectPlantStructureAtStartup {
            get {
                return ((bool)(this["SelectPlantStructureAtStartup"]));
            }
            set {
                this["SelectPlantStructureAtStartup"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public bool CheckForAdmin {
            get {
                return ((bool)(this["CheckForAdmin"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CheckDPI {
            get {
                return ((bool)(this["CheckDPI"]));
            }
            set {
                this["CheckDPI"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00:05:00")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public global::System.TimeSpan SignalAnalyzerInterval {
            get {
                return ((global::System.TimeSpan)(this["SignalAnalyzerInterval"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IntegrationMode {
            get {
                return ((bool)(this["IntegrationMode"]));
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public bool StartCmdControlService {
            get {
                return ((bool)(this["StartCmdControlService"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool GitCommentsOn {
            get {
                return ((bool)(this["GitCommentsOn"]));
            }
            set {
                this["GitCommentsOn"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("None")]
        public string VersionLogType {
            get {
                return ((string)(this["VersionLogType"]));
            }
            set {
                this["VersionLogType"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string VersionLogCmdProcessPath {
            get {
                return ((string)(this["VersionLogCmdProcessPath"]));
            }
            set {
                this["VersionLogCmdProcessPath"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool VersionLogCmdScriptUseFile {
            get {
                return ((bool)(this["VersionLogCmdScriptUseFile"]));
            }
            set {
                this["VersionLogCmdScriptUseFile"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool GitWatcherOn {
            get {
                return ((bool)(this["GitWatcherOn"]));
            }
            set {
                this["GitWatcherOn"] = value;
            }
        }
    }
}

#pragma warning restore 1591
