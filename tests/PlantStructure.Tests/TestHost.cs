using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using Moq;

namespace PlantStructure.Tests
{
    /// <summary>
    /// What the main program hands the plant structure: RobView.API (its GUI loads the element
    /// images), and a server type registered by the plug-in loader.
    /// </summary>
    static class TestHost
    {
        private static Assembly _wpfTypes;
        public static readonly Mock<IUAS> Uas = new Mock<IUAS>();

        public static void Start()
        {
            if (RobView.API != null)
                return;
            // IGUI names WPF's BitmapImage, which Mono lacks: an empty type lets a host GUI load.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                if (!e.Name.StartsWith("PresentationCore,")) return null;
                if (_wpfTypes == null)
                {
                    var ab = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(e.Name), AssemblyBuilderAccess.Run);
                    ab.DefineDynamicModule("PresentationCore").DefineType("System.Windows.Media.Imaging.BitmapImage", TypeAttributes.Public).CreateType();
                    _wpfTypes = ab;
                }
                return _wpfTypes;
            };
            var gui = new Mock<IGUI>();
            gui.Setup(g => g.LoadEmbeddedImage(It.IsAny<string>(), It.IsAny<Type>())).Returns(() => new Bitmap(16, 16));
            var host = new Mock<IRobView>();
            host.Setup(h => h.GUI).Returns(gui.Object);
            host.Setup(h => h.UAS).Returns(Uas.Object);
            RobView.API = host.Object;
        }

        public static string NewFolder(string name)
        {
            string path = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>A data server type as a plug-in brings one: it only records how it was made.</summary>
    [ServerInfo("TestData", "Tests")]
    public class TestDataServer : DataServerBase
    {
        public TestDataServer(string protocol, string name, string node, string dataProgId, string alarmProgId)
            : base(protocol, name, node, dataProgId, alarmProgId)
        {
        }

        public bool Disposed;
        public override void Dispose(bool disposing) { Disposed = true; }
        public override void BrowseTags(TagFound onTagFound, TagSearchComplete onTagSearchComplete) { }
        public override ServerState DataAccessStatus { get { return ServerState.Connected; } }
        public override ServerState AlarmStatus { get { return ServerState.Connected; } }
        public override IDataServerGroup AddServerGroup(string groupName) { return null; }
        public override void RemoveServerGroup(IDataServerGroup group) { }
        public override int GetNumberOfTags(bool onlyActive) { return 0; }
        public override int GetNumberOfGroups(bool onlyActive) { return 0; }
    }
}
