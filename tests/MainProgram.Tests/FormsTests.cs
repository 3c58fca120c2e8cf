using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView;
using DRAVEVIO.Robotics.Paint.RobView.UAS.GUI;
using Xunit;
using Api = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;

namespace MainProgram.Tests
{
    /// <summary>The program's forms read their designer resources and the shipped translation data.</summary>
    [Collection("RobView.API")]
    public class FormsTests
    {
        [Fact]
        public void FormsFindTheResourcesTheirDesignerCodeReads()
        {
            // MainForm does not load under Mono (its WPF fields); this is the name ComponentResourceManager(typeof(MainForm)) reads.
            var main = new ResourceManager(typeof(ReplicaStatus).Namespace + ".MainForm", typeof(ReplicaStatus).Assembly);
            Assert.IsType<Icon>(main.GetObject("$this.Icon"));
            // OperatorLog does not load under Mono either (its WPF context menu); its resources do.
            Assert.IsType<ImageListStreamer>(new ComponentResourceManager(typeof(OperatorLog)).GetObject("imageList128.ImageStream"));
            new ReplicaStatus().Dispose();
        }

        [Fact]
        public void UserDialogsListTheShippedLanguage()
        {
            Host host = new Host();
            host.Uas.AddUser("anna", "", "en", "pw");
            Api.API = host;
            foreach (Form form in new Form[] { new NewUser(), new AdminProperties(), new UserProperties("anna") })
                using (form)
                {
                    form.Show();
                    ComboBox languages = (ComboBox)form.GetType().GetField("cmbLanguage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                    Assert.Equal("English - (en)", Assert.Single(languages.Items.Cast<object>()).ToString());
                }
        }
    }
}
