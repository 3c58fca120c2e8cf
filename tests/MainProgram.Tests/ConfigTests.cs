using System.IO;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git;
using DRAVEVIO.Robotics.Paint.RobView.Configuration;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using Xunit;
using ProgramSettings = DRAVEVIO.Robotics.Paint.RobView.Properties.Settings;

namespace MainProgram.Tests
{
    [Collection("Program settings")]
    public class ConfigTests
    {
        [Fact]
        public void ConfigHandsTheProgramSettingsToTranslationAndVersionControl()
        {
            ProgramSettings settings = ProgramSettings.Default;
            settings.CallUpgrade = false;
            settings.Language = "sv";
            settings.GitWatcherOn = false;
            settings.GitCommentsOn = true;
            try
            {
                Config config = new Config();

                Assert.Equal("sv", Translation.CurrentLanguage);
                Assert.False(config.VersionControlRunning);
                Assert.True(config.VersionControlCommentsOn);
                Assert.Equal(Path.Combine(Path.GetDirectoryName(typeof(Config).Assembly.Location), "PlantStructures"), config.PlantStructuresRoot);
            }
            finally
            {
                settings.Reload();
                Translation.CurrentLanguage = "en";
                GitSettingsManager.WatcherOn = true;
                GitSettingsManager.CommentsOn = true;
            }
        }
    }
}
