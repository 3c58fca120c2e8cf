using System;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Config
{
    /// <summary>
    /// Contains methods in the Config part of RobView.
    /// </summary>
    public interface IConfig
    {
        /// <summary>
        /// Gets if replicator debug messages should be shown on startup.
        /// </summary>
        bool ShowReplicatorDebugMessages { get; }

        /// <summary>
        /// Gets the signal analyzer interval from the CommonConfig.
        /// </summary>
        TimeSpan SignalAnalyzerInterval { get; }

        /// <summary>
        /// Gets if version control is running.
        /// </summary>
        bool VersionControlRunning { get; }

        /// <summary>
        /// Gets if version control comments are on.
        /// </summary>
        bool VersionControlCommentsOn { get; }

        /// <summary>
        /// Gets if integration mode is on.
        /// </summary>
        bool IntegrationMode { get; }

        /// <summary>The folder holding the plant structures.</summary>
        string PlantStructuresRoot { get; }

        /// <summary>The name of the plant structure in use.</summary>
        string CurrentPlantStructure { get; set; }

        /// <summary>Ask for the plant structure at startup.</summary>
        bool SelectPlantStructureAtStartup { get; set; }

        /// <summary>The user data setting named <paramref name="name"/>, or null.</summary>
        string GetUserDataSetting(string name);

        /// <summary>Sets a user data setting; SaveUserSetting stores it.</summary>
        void SetUserDataSetting(string name, string value);

        /// <summary>Stores the user data settings set since the last save.</summary>
        void SaveUserSetting();

    }
}
