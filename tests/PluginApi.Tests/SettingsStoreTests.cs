using System;
using System.IO;
using DRAVEVIO.Robotics.Paint.RobView.Settings;
using Xunit;

namespace PluginApi.Tests
{
    /// <summary>The settings store (047): a plug-in's settings file, and the userConfig file that overrides it.</summary>
    public class SettingsStoreTests : IDisposable
    {
        readonly string m_dir = Path.Combine(Path.GetTempPath(), "rv-settings-" + Guid.NewGuid().ToString("N"));

        public SettingsStoreTests() { Directory.CreateDirectory(m_dir); }

        public void Dispose() { Directory.Delete(m_dir, true); }

        /// <summary>A store as a plug-in sees it, with its DLL in the test folder.</summary>
        GlobalSettings Store()
        {
            var store = new GlobalSettings();
            store.SetAssemblyPath(m_dir);
            return store;
        }

        [Fact]
        public void SavedSettingsLoadAgainAndUserChangesGoToTheUserConfigFile()
        {
            string settingsDir = Path.Combine(m_dir, "Resources", "Settings");
            Directory.CreateDirectory(settingsDir);
            var installed = Store()[GetType()];
            installed.Add("Server", "127.0.0.1");
            installed.Save();
            Assert.True(File.Exists(Path.Combine(settingsDir, "PluginApi.Tests.xml")));

            var user = Store()[GetType()];
            Assert.Equal("127.0.0.1", user["Server"]);
            int changes = 0;
            user.SettingsChangedEvent += (s, e) => changes++;
            user["Server"] = "localhost";
            user.Save();

            Assert.Equal(1, changes);
            Assert.True(File.Exists(Path.Combine(settingsDir, "PluginApi.Tests.userConfig.xml")));
            Assert.Equal("localhost", Store()[GetType()]["Server"]);
        }
    }
}
