extern alias paint065;
using System;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess;
using DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.Types;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.JobQueue;
using Moq;
using DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW6;
using Rw5StandIn;
using Xunit;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.Controls;
using DRAVEVIO.Robotics.Paint.RobView.Controls.JobQueueControl;
using DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessStatus;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using FileSystem.Tests;
using System.Data;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Navigation;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using PlantStructureModel = DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.PlantStructure;
using Paint065 = paint065::DRAVEVIO.Robotics.RobApi2.Paint;

namespace Controller.Tests
{
    /// <summary>
    /// A machine of the plant structure (031) whose controller element names the RW5 controller
    /// on the stand-ins: the machine makes its paint process (095) from the
    /// controller's options, and the paint process reaches the controller's services as the
    /// program's controls do.
    /// </summary>
    [Collection("StandIn")]
    public class MachinePaintTests : IClassFixture<MachinePaintTests.Plant>
    {
        /// <summary>Stops the machines' controllers and the RWS stand-in once the class's tests are done.</summary>
        public sealed class Plant : IDisposable
        {
            public void Dispose()
            {
                foreach (IMachine m in _plant?.Cells.Single().Machines ?? Enumerable.Empty<IMachine>())
                    m.Controller.Dispose();
                _rws?.StandardInput.WriteLine();
                _rws?.WaitForExit(10000);
                Environment.SetEnvironmentVariable("CONTROLLER_FTP", null);
                _ftp?.Dispose();
                _files?.Dispose();
            }
        }

        private readonly Rw5Fixture _fixture;

        public MachinePaintTests(Rw5Fixture fixture)
        {
            _fixture = fixture;
            // The host's GUI loads the element images; IGUI names WPF's BitmapImage, which Mono lacks.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) => !e.Name.StartsWith("PresentationCore,") ? null : _wpf ?? (_wpf = Wpf(e.Name));
            var gui = new Mock<IGUI>();
            gui.Setup(g => g.LoadEmbeddedImage(It.IsAny<string>(), It.IsAny<Type>())).Returns(() => new Bitmap(16, 16));
            var host = new Mock<IRobView>();
            host.Setup(h => h.GUI).Returns(gui.Object);
            host.Setup(h => h.Plugins).Returns(new Mock<IPlugins>().Object);
            typeof(RobView).GetProperty("API").SetValue(null, host.Object);
        }

        private static Assembly _wpf;

        private static Assembly Wpf(string name)
        {
            var wpf = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Run);
            wpf.DefineDynamicModule("PresentationCore").DefineType("System.Windows.Media.Imaging.BitmapImage", TypeAttributes.Public).CreateType();
            return wpf;
        }

        /// <summary>
        /// The plant structure is built once per process (031 keeps its tree in a static field), so
        /// one folder holds both machines: an RW5 one and an RW6 one on the RWS stand-in.
        /// </summary>
        private static PlantStructureModel _plant;
        /// <summary>The RW6 machine's web service: Rw6Controller.exe at the address StandInRwsAddress names.</summary>
        private static Process _rws;
        private static string _rwsHost = ConfigurationManager.AppSettings["StandInRwsAddress"];
        /// <summary>The controllers' files: vsftpd on 127.0.0.1 over a folder of made mapping files (CONTROLLER_FTP).</summary>
        private static TestServer _ftp;
        private static TempDir _files;

        /// <summary>The named machine of the plant structure folder, once its paint process is initialized.</summary>
        private (IMachine, IPaint) LoadPaint(string name)
        {
            lock (typeof(MachinePaintTests))
                if (_plant == null)
                {
                    foreach (Type type in new[] { typeof(IRC5Controller).Assembly.GetType("DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW5.Rw5Controller"), typeof(RW6Controller) })
                        if (!PlantStructureFactory.RobotControllerTypes.Any(t => t.Type == type))
                            PlantStructureFactory.RobotControllerTypes.Add(new RobotControllerType(type));
                    _fixture.StandIn.DeclareRapidData("pnttask", "qdata", "nJobQueueSize", "0");
                    _fixture.StandIn.DeclareRapidData("pnttask", "qdata", "JobQueue", "[]", "jobdata");
                    // Started as the README starts it; Enter stops it, and it says when it listens.
                    _rws = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Rw6Controller.exe") + "\" " + _rwsHost.Split(':')[1])
                        { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
                    _rws.StandardOutput.ReadLine();
                    _ftp = TestServer.Ftp();
                    _files = TestServer.SharedDir();
                    Directory.CreateDirectory(_files["alias"]);
                    Directory.CreateDirectory(_files["Mcdata"]);
                    File.WriteAllText(_files["alias/material.map"], "1,Red\n2,Blue\n");
                    File.WriteAllText(_files["alias/program.map"], "12,Door\n21,Hood\n");
                    File.WriteAllText(_files["alias/option.map"], "");
                    File.WriteAllText(_files["Mcdata/c1valve.ndx"], "1,3\n2,4\n");
                    Environment.SetEnvironmentVariable("CONTROLLER_FTP", "ftp://" + TestServer.User + ":" + TestServer.Password + "@" + _ftp.Host + _files.Path);
                    string root = Path.Combine(Path.GetTempPath(), "plant-" + Guid.NewGuid().ToString("N"));
                    Write(root, "Cell", "<Element Type=\"Cell\" Name=\"Cell\" Id=\"c\" />");
                    foreach (var (machine, type, node) in new[] { ("Rw5", "IRC5", "127.0.0.1"), ("Rw6", "RW6", _rwsHost) })
                    {
                        Write(root, "Cell/" + machine, "<Element Type=\"Machine\" Name=\"" + machine + "\" Id=\"" + machine + "\" />");
                        Write(root, "Cell/" + machine + "/Robot1", "<Element Type=\"Controller\" Name=\"Robot1\" Id=\"r" + machine + "\"><Configuration IPAddress=\"" + node
                            + "\" ControllerType=\"" + type + "\" SystemID=\"" + _fixture.StandIn.SystemId + "\" RemotePath=\"\" /></Element>");
                    }
                    _plant = new PlantStructureModel(root);
                }
            IMachine m = _plant.Cells.Single().Machines.Single(x => x.Name == name);
            IPaint paint = null;
            // The machine adds its process under a lock on the list, so the list is read under it too.
            Assert.True(SpinWait.SpinUntil(() => { lock (m.Processes) return m.Processes.Count > 0 && (paint = m.GetProcess<IPaint>()).Initialized; }, 30000), m.Controller.ConnectionStatus);
            return (m, paint);
        }

        private static void Write(string root, string folder, string element)
        {
            Directory.CreateDirectory(Path.Combine(root, folder));
            File.WriteAllText(Path.Combine(root, folder, "Element.xml"), element);
        }

        [Fact]
        public void Rw5MachineRunsItsPaintProcessJobQueueAndProcessConfiguration()
        {
            var (machine, paint) = LoadPaint("Rw5");
            using (var server = new PaintCommandServer())
            {
                server.Start();
                IJobQueue queue = paint.JobQueue;
                Assert.True(queue.Erase());
                Assert.True(queue.Append(queue.CreateJobData(12, 3, 0, 2)));
                Assert.Equal(12, queue.GetJob(1).Program);
            }
            // The controller's config.xml is not reachable here: the process keeps its defaults.
            Assert.Equal("Programs", paint.ProcessConfig.ProgramsPath);
            Assert.Equal("alias/material.map", paint.ProcessConfig.MaterialMappingFile);
        }

        [Fact]
        public void Rw6MachineRunsItsPaintProcessJobQueueAndProcessConfiguration()
        {
            var (machine, paint) = LoadPaint("Rw6");
            IJobQueue queue = paint.JobQueue;
            Assert.True(queue.Append(queue.CreateJobData(12, 3, 0, 2)));
            Assert.Contains(queue.Queue, j => j.Program == 12);
            Assert.True(paint.PaintCommands.ExecuteProgram(12, ProgramPriority.Normal));
            // PW_SERVICES_CONFIG of the stand-in's SYSTEM/PROC.cfg.
            Assert.Equal("Programs", paint.ProcessConfig.ProgramsPath);
            Assert.Equal("Material", paint.ProcessConfig.BrushMapType);
        }

        /// <summary>Shows the control on a form and waits (pumping its messages) until the condition holds.</summary>
        private static void Until(Control control, Func<bool> condition)
        {
            if (control.FindForm() == null)
                new Form { Controls = { control } }.Show();
            for (int i = 0; i < 300 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        /// <summary>015: the command panel on the machine starts its program on the stand-in.</summary>
        [Fact]
        public void CommandPanelStartsTheRw5MachinesProgram()
        {
            var (machine, _) = LoadPaint("Rw5");
            using (var server = new PaintCommandServer())
            {
                server.Start();
                var panel = new CommandPanelControl();
                Until(panel, () => true);
                panel.Machine = machine;
                var start = (Button)panel.Controls.Find("btnStart", true)[0];
                Until(panel, () => start.Enabled);
                start.PerformClick();
                Until(panel, () => server.Execution == "running");
            }
        }

        /// <summary>015: on the RW6 machine the command panel starts RAPID on the stand-in controller; the robot state (its web service) follows, and the panel's Stop stops it, twice.</summary>
        [Fact]
        public void CommandPanelStartsAndStopsTheRw6MachinesProgram()
        {
            var (machine, paint) = LoadPaint("Rw6");
            var panel = new CommandPanelControl();
            Until(panel, () => true);
            // The process status subscribes to the robot state as it is made, and knows it from the
            // next change of RAPID's execution on.
            Until(panel, () => paint.PaintCommands.Stop() && paint.ProcessStatus.RobotState != Status.Unknown);
            panel.Machine = machine;
            var start = (Button)panel.Controls.Find("btnStart", true)[0];
            var stop = (Button)panel.Controls.Find("btnStop", true)[0];
            for (int i = 0; i < 2; i++)
            {
                Until(panel, () => start.Enabled);
                start.PerformClick();
                Until(panel, () => _fixture.StandIn.CycleOn == "on" && stop.Enabled
                    && new[] { Status.ExecutingIdle, Status.ExecutingJob }.Contains(paint.ProcessStatus.RobotState));
                stop.PerformClick();
                Until(panel, () => _fixture.StandIn.CycleOn == "off" && new[] { Status.Stopped, Status.StoppedInJob }.Contains(paint.ProcessStatus.RobotState));
            }
        }

        /// <summary>The RW6 machine's controller refuses to reset the program pointer while its program runs (100's and 065's RWS clients).</summary>
        [Fact]
        public void Rw6MachineRefusesResetPPWhileItsProgramRuns()
        {
            var (machine, paint) = LoadPaint("Rw6");
            new Paint065.TransportFactory().Configure();
            using (var rws = new DRAVEVIO.Robotics.RobApi2.RobApi2Connection(machine.Controller.IPAddress, "Default User", "robotics"))
            using (var older = new Paint065.RobApi2Connection(_rwsHost.Split(':')[0], "Default User", "robotics", int.Parse(_rwsHost.Split(':')[1])))
            {
                Func<bool[]> resetPP = () => new[] { rws.Rapid.Execution.ResetPPAsync().Result, older.Rapid.Execution.ResetPPAsync().Result };
                Assert.True(paint.PaintCommands.Start(StartupMode.Continue));
                try
                {
                    Assert.Equal(new[] { false, false }, resetPP());
                }
                finally
                {
                    paint.PaintCommands.Stop();
                }
                Assert.Equal(new[] { true, true }, resetPP());
            }
        }

        /// <summary>022: the job queue view of the selected machine lists its queue and follows an append.</summary>
        [Fact]
        public void JobQueueViewListsAndFollowsTheRw6MachinesQueue()
        {
            var (machine, paint) = LoadPaint("Rw6");
            // Read off the GUI thread, as the view reads it: a first read waits on the controller.
            int jobs = Task.Run(() => paint.JobQueue.Queue.Count).Result;
            var view = new JobQueueQueueViewControl();
            Until(view, () => true);
            view.MachineSelector = Mock.Of<IMachineSelector>(s => s.Selected == machine);
            var list = (ListView)view.Controls.Find("lstJobQueue", true)[0];
            Until(view, () => list.Items.Count == jobs);
            Assert.True(paint.JobQueue.Append(paint.JobQueue.CreateJobData(21, 4, 0, 1)));
            Until(view, () => list.Items.Count == jobs + 1 && list.Items[jobs].SubItems[2].Text == "21 - Hood");
        }

        /// <summary>084: the add-a-colour editor lists the RW6 machine's materials with cavity 1's valve mapping from the controller's files.</summary>
        [Fact]
        public void AddAColorEditorShowsTheRw6MachinesValveMapping()
        {
            var (machine, _) = LoadPaint("Rw6");
            var host = Mock.Get(RobView.API);
            host.Setup(h => h.UAS).Returns(Mock.Of<IUAS>());
            host.Setup(h => h.PlantStructure.Selector.ShowMachineSelector(It.IsAny<object>())).Returns(Mock.Of<IMachineSelector>(s => s.Selected == machine));
            var editor = new AddAColorForm { Plugin = Mock.Of<IPlugin>() };
            typeof(PluginBase).GetMethod("InitPlugin", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor, null);
            new Form { Controls = { editor } }.Show();
            editor.Show();
            var grid = (DataGridView)editor.Controls.Find("dgvAddAColor", true)[0];
            Until(editor, () => grid.Rows.Count >= 2);
            Assert.Equal(new[] { "1 Red 3", "2 Blue 4" }, ((DataTable)grid.DataSource).Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1] + " " + r["gun1 Valve mapping"]));
        }

        /// <summary>024: the colour change control lists the machine's cavity and Clean loads material 0 on the stand-in.</summary>
        [Fact]
        public void ColorChangeCleansTheRw6MachinesCavity()
        {
            var (machine, paint) = LoadPaint("Rw6");
            var control = new ColorChangeControl();
            Until(control, () => true);
            control.Machine = machine;
            var grid = (DataGridView)control.Controls.Find("grvCavities", true)[0];
            Until(control, () => grid.Rows.Count == 1);
            // Rw6Controller.exe starts with material 0 in cavity 1.
            Assert.Equal(PaintCommandResult.Success, paint.PaintCommands.ExecutePCPCommand(PaintCommandIds.MaterialLoad, 7, 0, 1).Result);
            Until(control, () => paint.MaterialChange.Cavities.Single().MtrlIndex == 7);
            grid.Rows[0].Selected = true;
            ((Button)control.Controls.Find("btnClean", true)[0]).PerformClick();
            Until(control, () => paint.MaterialChange.Cavities.Single().MtrlIndex == 0);
        }

        /// <summary>024: the connection status shows the connected picture only while the controller and the IPS are both connected.</summary>
        [Fact]
        public void ConnectionStatusShowsTheConnectedPictureOnlyWhileControllerAndIpsAreConnected()
        {
            var pictures = new System.Resources.ResourceManager("DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessStatus.Properties.Resources", typeof(ConnectionStatus).Assembly);
            foreach (var (controller, ips, picture) in new[] { (true, true, "Connected"), (false, true, "ChainBroken48"), (true, false, "ChainBroken48") })
            {
                var status = new ConnectionStatus();
                status.Databind(Mock.Of<IMachine>(m => m.Controller.Connected == controller && m.IPS.Connected == ips), Mock.Of<IProcessStatus>());
                Assert.Equal(((Image)pictures.GetObject(picture)).Size, ((PictureBox)status.Controls.Find("picConnection", true)[0]).Image.Size);
            }
        }
    }
}
