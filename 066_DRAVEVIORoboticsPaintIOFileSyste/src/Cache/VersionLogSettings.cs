using System;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
    /// <summary>
    /// Defines the Settings for VersionLog 
    /// </summary>
    public class VersionLogSettings
    {
        /// <summary>
        /// Chooses the log kind: "GIT", "FILE" or "CMD", in any case. The default "None", like any
        /// other value, gives a log that does nothing.
        /// </summary>
        public string Type { get; set; } = "None";

        /// <summary>
        /// Part structure path. Only used for FileChangelog
        /// </summary>
        public string PlantStructurePath { get; set; }

        /// <summary>
        /// Path to exe file to run when change occurs
        /// </summary>
        public string CmdProcessPath { get; set; }

        /// <summary>
        /// Script that is called. Arguments will be passed to the script
        /// </summary>
        public string CmdScriptPath { get; set; }

        /// <summary>
        /// The Path to the temporary file is to be write to in UTF8 and arguments will be passed to CmdScriptPath as the first argument.
        /// </summary>
        public bool CmdScriptUseFile { get; set; }
    }
}
