using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Linq;
using System.Threading;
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
using Rw5StandIn;
using Xunit;
using PlantStructureModel = DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.PlantStructure;

namespace Controller.Tests
{
    /// <summary>
    /// A machine of the plant structure (031) whose controller element names the RW5 controller
    /// on the stand-ins: the machine makes its paint process (095) from the
    /// controller's options, and the paint process reaches the controller's services as the
    /// program's controls do.
    /// </summary>
    [Collection("StandIn")]
    public class MachinePaintTests
    {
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

        /// <summary>The machine of a new plant structure folder, once its paint process is initialized.</summary>
        private (IMachine, IPaint) LoadPaint(string controllerType, string node)
        {
            foreach (Type type in new[] { typeof(IRC5Controller).Assembly.GetType("DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW5.Rw5Controller") })
                if (!PlantStructureFactory.RobotControllerTypes.Any(t => t.Type == type))
                    PlantStructureFactory.RobotControllerTypes.Add(new RobotControllerType(type));
            string root = Path.Combine(Path.GetTempPath(), "plant-" + Guid.NewGuid().ToString("N"));
            Write(root, "Cell", "<Element Type=\"Cell\" Name=\"Cell\" Id=\"c\" />");
            Write(root, "Cell/M1", "<Element Type=\"Machine\" Name=\"" + Guid.NewGuid().ToString("N") + "\" Id=\"m\" />");
            Write(root, "Cell/M1/Robot1", "<Element Type=\"Controller\" Name=\"Robot1\" Id=\"r\"><Configuration IPAddress=\"" + node
                + "\" ControllerType=\"" + controllerType + "\" SystemID=\"" + _fixture.StandIn.SystemId + "\" RemotePath=\"\" /></Element>");
            IMachine machine = new PlantStructureModel(root).Cells.Single().Machines.Single();
            IPaint paint = null;
            Assert.True(SpinWait.SpinUntil(() => machine.Processes.Count > 0 && (paint = machine.GetProcess<IPaint>()).Initialized, 30000), machine.Controller.ConnectionStatus);
            return (machine, paint);
        }

        private static void Write(string root, string folder, string element)
        {
            Directory.CreateDirectory(Path.Combine(root, folder));
            File.WriteAllText(Path.Combine(root, folder, "Element.xml"), element);
        }

        [Fact]
        public void Rw5MachineRunsItsPaintProcessJobQueueAndProcessConfiguration()
        {
            _fixture.StandIn.DeclareRapidData("pnttask", "qdata", "nJobQueueSize", "0");
            _fixture.StandIn.DeclareRapidData("pnttask", "qdata", "JobQueue", "[]", "jobdata");
            var (machine, paint) = LoadPaint("IRC5", "127.0.0.1");
            try
            {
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
            finally
            {
                machine.Controller.Dispose();
            }
        }
    }
}
