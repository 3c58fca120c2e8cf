namespace RobotStudio.Resources
{
    /// <summary>
    /// The texts of the RobotStudio libraries (Strings.resx).
    /// </summary>
    public static class Strings
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("RobotStudio.Resources.Strings", typeof(Strings).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        public static string DataRecorderControllerSourceDisplayName => ResourceManager.GetString("DataRecorderControllerSourceDisplayName", Culture);
        public static string DataRecorderEventLogMessageDisplayName => ResourceManager.GetString("DataRecorderEventLogMessageDisplayName", Culture);
        public static string DataRecorderFinePointDisplayName => ResourceManager.GetString("DataRecorderFinePointDisplayName", Culture);
        public static string DataRecorderIOSignalDisplayName => ResourceManager.GetString("DataRecorderIOSignalDisplayName", Culture);
        public static string DataRecorderJointDisplayName => ResourceManager.GetString("DataRecorderJointDisplayName", Culture);
        public static string DataRecorderMaxAccDisplayName => ResourceManager.GetString("DataRecorderMaxAccDisplayName", Culture);
        public static string DataRecorderMechanicalUnitDisplayName => ResourceManager.GetString("DataRecorderMechanicalUnitDisplayName", Culture);
        public static string DataRecorderNearLimitDisplayName => ResourceManager.GetString("DataRecorderNearLimitDisplayName", Culture);
        public static string DataRecorderPowerTotalDisplayName => ResourceManager.GetString("DataRecorderPowerTotalDisplayName", Culture);
        public static string DataRecorderRobotConfigCf1DisplayName => ResourceManager.GetString("DataRecorderRobotConfigCf1DisplayName", Culture);
        public static string DataRecorderRobotConfigCf4DisplayName => ResourceManager.GetString("DataRecorderRobotConfigCf4DisplayName", Culture);
        public static string DataRecorderRobotConfigCf6DisplayName => ResourceManager.GetString("DataRecorderRobotConfigCf6DisplayName", Culture);
        public static string DataRecorderRobotConfigCfxDisplayName => ResourceManager.GetString("DataRecorderRobotConfigCfxDisplayName", Culture);
        public static string DataRecorderSubscriptionFailed => ResourceManager.GetString("DataRecorderSubscriptionFailed", Culture);
        public static string DataRecorderTCPDisplayName => ResourceManager.GetString("DataRecorderTCPDisplayName", Culture);
        public static string DataRecorderTCPOrientationSpeedInCurrentWobjDisplayName => ResourceManager.GetString("DataRecorderTCPOrientationSpeedInCurrentWobjDisplayName", Culture);
        public static string DataRecorderTCPQ1InCurrentWobjPosDisplayName => ResourceManager.GetString("DataRecorderTCPQ1InCurrentWobjPosDisplayName", Culture);
        public static string DataRecorderTCPQ2InCurrentWobjPosDisplayName => ResourceManager.GetString("DataRecorderTCPQ2InCurrentWobjPosDisplayName", Culture);
        public static string DataRecorderTCPQ3InCurrentWobjPosDisplayName => ResourceManager.GetString("DataRecorderTCPQ3InCurrentWobjPosDisplayName", Culture);
        public static string DataRecorderTCPQ4InCurrentWobjPosDisplayName => ResourceManager.GetString("DataRecorderTCPQ4InCurrentWobjPosDisplayName", Culture);
        public static string DataRecorderTCPSpeedInCurrentWobjDisplayName => ResourceManager.GetString("DataRecorderTCPSpeedInCurrentWobjDisplayName", Culture);
        public static string DataRecorderTCPXInCurrentWobjPosDisplayName => ResourceManager.GetString("DataRecorderTCPXInCurrentWobjPosDisplayName", Culture);
        public static string DataRecorderTCPYInCurrentWobjPosDisplayName => ResourceManager.GetString("DataRecorderTCPYInCurrentWobjPosDisplayName", Culture);
        public static string DataRecorderTCPZInCurrentWobjPosDisplayName => ResourceManager.GetString("DataRecorderTCPZInCurrentWobjPosDisplayName", Culture);
        public static string DataRecorderTargetChangedDisplayName => ResourceManager.GetString("DataRecorderTargetChangedDisplayName", Culture);
        public static string DataRecorderTargetDisplayName => ResourceManager.GetString("DataRecorderTargetDisplayName", Culture);
        public static string DataRecorderToolChangedDisplayName => ResourceManager.GetString("DataRecorderToolChangedDisplayName", Culture);
        public static string DataRecorderTotalMotorEnergyName => ResourceManager.GetString("DataRecorderTotalMotorEnergyName", Culture);
        public static string DataRecorderWobjChangedDisplayName => ResourceManager.GetString("DataRecorderWobjChangedDisplayName", Culture);
        public static string DataRecorderZoneEnteredDisplayName => ResourceManager.GetString("DataRecorderZoneEnteredDisplayName", Culture);
        public static string DataRecorderZoneLeftDisplayName => ResourceManager.GetString("DataRecorderZoneLeftDisplayName", Culture);
        public static string DistributionPackageMalformedDirectoryContent => ResourceManager.GetString("DistributionPackageMalformedDirectoryContent", Culture);
        public static string DistributionPackageMalformedDirectoryName => ResourceManager.GetString("DistributionPackageMalformedDirectoryName", Culture);
        public static string FileTemplateCfg => ResourceManager.GetString("FileTemplateCfg", Culture);
        public static string FileTemplateMod => ResourceManager.GetString("FileTemplateMod", Culture);
        public static string FileTemplateSys => ResourceManager.GetString("FileTemplateSys", Culture);
        public static string FileTemplateTxt => ResourceManager.GetString("FileTemplateTxt", Culture);
        public static string FileTemplateXml => ResourceManager.GetString("FileTemplateXml", Culture);
        public static string LOCAL => ResourceManager.GetString("LOCAL", Culture);
        public static string LicenseFailedToRead => ResourceManager.GetString("LicenseFailedToRead", Culture);
        public static string LicenseFeatureNotFound => ResourceManager.GetString("LicenseFeatureNotFound", Culture);
        public static string LicenseIDMismatch => ResourceManager.GetString("LicenseIDMismatch", Culture);
        public static string NetworkLicenseNotAvailable => ResourceManager.GetString("NetworkLicenseNotAvailable", Culture);
        public static string Station => ResourceManager.GetString("Station", Culture);
    }
}
