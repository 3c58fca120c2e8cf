using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Config;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Discovery;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Internals;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.License;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.ChangeLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Custom;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;

namespace PluginApi.Tests
{
    /// <summary>The part of the host (012) that the operator log talks to: it records the messages.</summary>
    class TestHost : IRobView, IInternals, IGUIInternal
    {
        public readonly List<object[]> OperatorMessages = new List<object[]>();

        public IGUIInternal GUIInternal => this;
        public void LogUserChange(List<ChangeLogEntry> entries) { }
        public Form MainWindow => null;

        public void LogOperatorMessage(bool forceShow, Severity severity, string source, string message, params object[] args)
        {
            string text = args == null || args.Length == 0 ? message : string.Format(message, args);
            lock (OperatorMessages) OperatorMessages.Add(new object[] { forceShow, severity, source, text });
        }

        public void LogOperatorMessage(Severity severity, string source, string message, params object[] args)
        {
            LogOperatorMessage(false, severity, source, message, args);
        }

        public IPlantStructure PlantStructure => null;
        public IGUI GUI => null;
        public IUAS UAS => null;
        public IConfig Config => null;
        public IDiscovery Discovery => null;
        public IPlugins Plugins => null;
        public IUserPlugins UserPlugins => null;
        public IControls Controls => null;
        public ILicense License => null;
        public bool InitializeFinishedAndWaitingForUAS => true;
        public Version Version => new Version(1, 0);
        public string TargetPath => AppDomain.CurrentDomain.BaseDirectory;
        public string DataPath => AppDomain.CurrentDomain.BaseDirectory;
        public CultureInfo ExportCultureInfo => CultureInfo.InvariantCulture;
        public bool IsWindowsAdmin() => false;
        public void BeginInvoke(Action action) => action();
    }
}
