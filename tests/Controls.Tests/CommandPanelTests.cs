using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using Moq;
using Xunit;

namespace Controls.Tests
{
    /// <summary>The command panel sends its commands to the machine's paint process.</summary>
    public class CommandPanelTests
    {
        static (CommandPanelControl, Mock<IPaintCommands>) Panel()
        {
            var commands = new Mock<IPaintCommands>();
            var paint = new Mock<IPaint>();
            paint.Setup(p => p.PaintCommands).Returns(commands.Object);
            paint.Setup(p => p.Initialized).Returns(true);
            paint.Setup(p => p.ProcessStatus).Returns(new Mock<IProcessStatus>().Object);
            var machine = new Mock<IMachine>();
            machine.Setup(m => m.Name).Returns("R1");
            machine.Setup(m => m.GetProcess<IPaint>()).Returns(paint.Object);
            var panel = new CommandPanelControl();
            var form = new Form();
            form.Controls.Add(panel);
            form.Show();
            panel.Machine = machine.Object;
            return (panel, commands);
        }

        static void Click(Control panel, string name)
        {
            var button = (Button)panel.Controls.Find(name, true)[0];
            for (int i = 0; i < 100 && !button.Enabled; i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            button.PerformClick();
        }

        static bool Sent(Mock<IPaintCommands> commands, StartupMode mode)
        {
            for (int i = 0; i < 100; i++)
            {
                Application.DoEvents();
                try { commands.Verify(c => c.Start(mode), Times.Once()); return true; }
                catch (MockException) { Thread.Sleep(50); }
            }
            return false;
        }

        [Fact]
        public void StartWithMoveHomeTickedSendsCancelHomeAndThenAPlainStart()
        {
            var (panel, commands) = Panel();
            using (panel.FindForm())
            {
                ((CheckBox)panel.Controls.Find("chkMoveHome", true)[0]).Checked = true;
                Click(panel, "btnStart");
                Assert.True(Sent(commands, StartupMode.CancelHome));

                // The mode boxes are cleared after a start, so the next start continues.
                Thread.Sleep(200);
                Application.DoEvents();
                Click(panel, "btnStart");
                Assert.True(Sent(commands, StartupMode.Continue));
            }
        }
    }
}
