using System.IO;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using Xunit;

namespace PluginApi.Tests
{
    /// <summary>Translation of GUI texts from the plug-in's translation file.</summary>
    public class TranslationTests
    {
        [Fact]
        public void ControlTextsAreTranslatedFromTheTranslationFileOfTheLanguage()
        {
            var assembly = typeof(TranslationTests).Assembly;
            string folder = Path.Combine(Path.GetDirectoryName(assembly.Location), "Resources", "Translations");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "PluginApi.Tests.xx.xml"),
                "<Resources><Strings>" +
                "<String ID=\"pnlMain.btnStart\" Text=\"Starten\"/>" +
                "<String ID=\"pnlMain.lblState\" Text=\"Zustand\"/>" +
                "</Strings></Resources>");

            var panel = new Panel { Name = "pnlMain", Text = "keep" };
            var start = new Button { Name = "btnStart", Text = "Start" };
            var state = new Label { Name = "lblState", Text = "State" };
            var stop = new Button { Name = "btnStop", Text = "Stop" };
            panel.Controls.AddRange(new Control[] { start, state, stop });

            string before = Translation.CurrentLanguage;
            Translation.CurrentLanguage = "xx";
            try
            {
                using (var done = new ManualResetEvent(false))
                {
                    Translation.TranslateGUI(assembly, panel, c => done.Set());
                    Assert.True(done.WaitOne(10000));
                }

                Assert.Equal("Starten", start.Text);
                Assert.Equal("Zustand", state.Text);
                Assert.Equal("Stop", stop.Text);          // no entry: the text stays
                Assert.Equal("keep", panel.Text);         // panels carry no text to translate
                Assert.Equal("Weiter", Translation.GetString("missing.id", "Weiter", assembly));
            }
            finally
            {
                Translation.CurrentLanguage = before;
            }
        }
    }
}
