using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView;
using DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess;
using Xunit;

namespace MainProgram.Tests
{
    /// <summary>
    /// The program's plug-in loader over real plug-ins from out/Plugins. The loader takes the
    /// program folder from the running exe, so each case starts this assembly as the program
    /// (mono MainProgram.Tests.exe: its folder holds the program's libraries and the IPS assembly)
    /// with a Plugins folder beside it, and reads back what was registered. Plug-ins and controls
    /// register on MainForm, which does not load under Mono (its WPF fields); controllers,
    /// servers and scanners register on the plant structure factory, and are what is read here.
    /// </summary>
    public class PluginLoaderTests
    {
        private const string Irc5 = "DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.dll";

        public static int Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "control")
            {
                ControlServiceTests.StartAsTheProgram();
                return 0;
            }
            PluginLoader.FindPlugins();
            if (args.Length > 0)
            {
                // A machine's controller as the plant structure creates it: its replica (a git cache) and its start.
                var machine = new Machine(new DRAVEVIO.Robotics.Paint.PlantStructure.MachineInfo(args[0], "M1", "M1"), null);
                try
                {
                    Console.WriteLine("registered: Controller " + machine.CreateController("Robot1", "127.0.0.1", "sys", "IRC5", "", "").GetType().Name);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
                Environment.Exit(0);
            }
            var registered = PlantStructureFactory.RobotControllerTypes.Select(t => "RobotController " + t.TypeName)
                .Concat(PlantStructureFactory.ServerTypes.Select(t => "Server " + t.TypeName))
                .Concat(PlantStructureFactory.ServerScannerTypes.Select(t => "ServerScanner " + t.TypeName))
                .Concat(PlantStructureFactory.IPSScannerTypes.Select(t => "IPSScanner " + t.Type.FullName))
                .Concat(PlantStructureFactory.RobotControllerScannerTypes.Select(t => "RobotControllerScanner " + t.Type.FullName));
            foreach (string line in registered)
                Console.WriteLine("registered: " + line);
            Console.Out.Flush();
            // Mono sometimes waits for ever at exit on the logging thread the loader starts.
            Environment.Exit(0);
            return 0;
        }

        /// <summary>A file of the built program, by its path under out/.</summary>
        private static string Out(string file)
        {
            for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "out", "Plugins", Irc5)))
                    return Path.Combine(dir.FullName, "out", file);
            throw new FileNotFoundException("out/Plugins is not built", Irc5);
        }

        private static string[] Load(string pluginsXml, params string[] plugins) => Run(pluginsXml, "", plugins);

        private static string[] Run(string pluginsXml, string args, params string[] plugins)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(typeof(PluginLoaderTests).Assembly.Location));
            string pluginsDir = Path.Combine(Path.GetDirectoryName(exe), "Plugins");
            if (Directory.Exists(pluginsDir))
                Directory.Delete(pluginsDir, true);
            Directory.CreateDirectory(pluginsDir);
            try
            {
                foreach (string plugin in plugins)
                    File.Copy(Out(plugin), Path.Combine(pluginsDir, Path.GetFileName(plugin)));
                if (pluginsXml != null)
                    File.WriteAllText(Path.Combine(pluginsDir, "plugins.xml"), pluginsXml);
                ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" " + args) { UseShellExecute = false, RedirectStandardOutput = true };
                start.EnvironmentVariables.Remove("LD_LIBRARY_PATH");
                using (Process program = Process.Start(start))
                {
                    string output = program.StandardOutput.ReadToEnd();
                    Assert.True(program.WaitForExit(60000));
                    return output.Split('\n').Where(l => l.StartsWith("registered: ")).Select(l => l.Substring(12).Trim()).ToArray();
                }
            }
            finally
            {
                Directory.Delete(pluginsDir, true);
            }
        }

        [Fact]
        public void ScanRegistersControllersByAttributeAndTheIpsScannerBesideTheProgram()
        {
            string[] registered = Load(null, "Plugins/DRAVEVIO.Robotics.Paint.RobView.Controls.Basic.dll", "Plugins/" + Irc5);

            Assert.Equal(new[]
            {
                "IPSScanner DRAVEVIO.Robotics.Paint.RobView.IPS.IPSScanner",
                "RobotController IRC5",
                "RobotController RW6",
                "RobotControllerScanner DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.ControllerScanner",
            }, registered.OrderBy(l => l));
        }

        [Fact]
        public void PluginsListRegistersATypedEntryAndIgnoresItsFile()
        {
            string typed = Load("<Plugins><Plugin File=\"" + Irc5 + "\" Type=\"RobotController\">DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW6.RW6Controller</Plugin></Plugins>", "Plugins/" + Irc5)
                .Single(l => l.StartsWith("RobotController"));
            Assert.Equal("RobotController RW6", typed);

            Assert.DoesNotContain(Load("<Plugins><Plugin File=\"" + Irc5 + "\" Type=\"plugin\">ignore</Plugin></Plugins>", "Plugins/" + Irc5), l => l.StartsWith("RobotController"));
        }

        [Fact]
        public void AListedFileThatFailsToLoadSkipsOnlyItsOwnEntry()
        {
            // The list file itself is listed first: it is no assembly, so loading it fails.
            string[] registered = Load("<Plugins><Plugin File=\"plugins.xml\" Type=\"plugin\">Broken</Plugin>" +
                "<Plugin File=\"" + Irc5 + "\" Type=\"RobotController\">DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW6.RW6Controller</Plugin></Plugins>", "Plugins/" + Irc5);

            Assert.Contains("RobotController RW6", registered);
            Assert.Contains("IPSScanner DRAVEVIO.Robotics.Paint.RobView.IPS.IPSScanner", registered);
        }

        [Fact]
        public void ADllNamedLikeOneBesideTheProgramIsNotLoadedAgain()
        {
            Assert.Single(Load(null, "DRAVEVIO.Robotics.Paint.RobView.IPS.dll"), l => l.StartsWith("IPSScanner"));
        }

        [Fact]
        public void ControllerIsCreatedWithItsGitReplicaWithoutLdLibraryPath()
        {
            string root = Path.Combine(Path.GetTempPath(), "plant-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            Assert.Contains("Controller Rw5Controller", Run(null, root, "Plugins/" + Irc5));
        }
    }
}
