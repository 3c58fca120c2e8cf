namespace DRAVEVIO.Robotics.Paint.RobView.WebServices.Properties
{
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://203.0.113.107/RobViewWebService/robViewCrashService.asmx")]
        public string DRAVEVIO_Robotics_Paint_RobView_WebServices_CrashLog_RobViewCrashService {
            get {
                return ((string)(this["DRAVEVIO_Robotics_Paint_RobView_WebServices_CrashLog_RobViewCrashService"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://203.0.113.107/ReplicatorLog/ReplicatorLog.asmx")]
        public string DRAVEVIO_Robotics_Paint_RobView_WebServices_ReplicatorLog_ReplicatorLog {
            get {
                return ((string)(this["DRAVEVIO_Robotics_Paint_RobView_WebServices_ReplicatorLog_ReplicatorLog"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://203.0.113.30/VersionNumber/Version.asmx")]
        public string DRAVEVIO_Robotics_Paint_RobView_WebServices_VersionNumber_Version {
            get {
                return ((string)(this["DRAVEVIO_Robotics_Paint_RobView_WebServices_VersionNumber_Version"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.downloads.example/RobViewVersion.php")]
        public string DRAVEVIO_Robotics_Paint_RobView_WebServices_RobViewComVersion_RobViewService {
            get {
                return ((string)(this["DRAVEVIO_Robotics_Paint_RobView_WebServices_RobViewComVersion_RobViewService"]));
            }
        }
    }
}
