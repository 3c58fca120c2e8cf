using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Config;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Database;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Discovery;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.License;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Custom;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI
{
    /// <summary>
    /// The values are single bits, so they can be ORed into a mask of severities.
    /// </summary>
    public enum Severity { Info = 1, Warning = 2, Error = 4, Debug = 8, Operator = 16 }

    /// <summary>
    /// Main interface to RobView.
    /// </summary>
    public interface IRobView
    {
        /// <summary>
        /// Gets the PlantStructure part of RobView.
        /// </summary>
        IPlantStructure PlantStructure { get; }

        /// <summary>
        /// Gets the GUI part of RobView.
        /// </summary>
        IGUI GUI { get; }

        /// <summary>
        /// Gets the UAS part of RobView.
        /// </summary>
        IUAS UAS { get; }

        /// <summary>
        /// Gets the Config part of RobView.
        /// </summary>
        IConfig Config { get; }
        
        /// <summary>
        /// Gets the Discovery part of RobView.
        /// </summary>
        IDiscovery Discovery { get; }

        /// <summary>
        /// Gets the plugins interface of RobView.
        /// </summary>
        IPlugins Plugins { get; }

        /// <summary>
        /// Gets the UserPlugins interface of RobView.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        IUserPlugins UserPlugins { get; }

        /// <summary>
        /// Gets the Controls interface of RobView.
        /// </summary>
        IControls Controls { get; }

        /// <summary>
        /// Gets the License interface of RobView.
        /// </summary>
        ILicense License { get; }

        /// <summary>
        /// Gets if RobView start up is completed and waiting for UAS user
        /// </summary>
        bool InitializeFinishedAndWaitingForUAS { get; }

        /// <summary>
        /// Gets the version of RobView.
        /// </summary>
        Version Version { get; }

        /// <summary>
        /// Gets the path to the RobView application folder.
        /// </summary>
        string TargetPath { get; }

        /// <summary>
        /// The folder of the data files RobView and its plug-ins keep.
        /// </summary>
        string DataPath { get; }

        /// <summary>
        /// Gets the current culture info used by the application.
        /// The CultureInfo is expected to be initialized at application startup,
        /// depending on the country code from registry. If the country code is
        /// not correct or undefined a default value is used instead.
        /// This CultureInfo should be only used for exports.
        /// </summary>
        CultureInfo ExportCultureInfo { get; }

        /// <summary>
        /// Returns if the user is a windows admin
        /// </summary>
        /// <returns>true if user is a windows admin</returns>
        bool IsWindowsAdmin();

        /// <summary>
        /// Process a delegate asynchronously on the GUI thread in RobView
        /// </summary>
        /// <param name="action"></param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        void BeginInvoke(Action action);
    }

    /// <summary>
    /// Contains methods in the Database part of RobView.
    /// </summary>
    public interface IRobViewStatus
    {
        /// <summary>
        /// Gets the status of the database.
        /// </summary>
        IStatus DatabaseStatus { get; }
    }
}
