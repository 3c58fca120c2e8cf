using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Local;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.Replica;
using Moq;
using Xunit;

namespace Plugins.Tests
{
    public partial class PluginTests
    {
        /// <summary>
        /// The generic editor's file tree over a controller's replica, as the editor renames the open
        /// file: once the folder is reloaded the renamed file is selected, and not opened anew.
        /// </summary>
        [Fact]
        public void GenericEditorTreeSelectsTheRenamedFileWithoutOpeningIt()
        {
            IRobView previous = UseWindowHost(false);
            string remote = Path.Combine(Path.GetTempPath(), "gfetree-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(remote, "PROG"));
            File.WriteAllText(Path.Combine(remote, "PROG", "A.MOD"), "A");
            var machine = new Mock<IMachine>();
            machine.Setup(m => m.Name).Returns("Machine3");
            machine.Setup(m => m.Servers).Returns(new List<IServer>());
            IReplica replica = RobViewReplicaFactory.CreateReplica(new LocalFileService(remote), machine.Object, "rob@" + Guid.NewGuid().ToString("N"),
                ReplicatorElement.Controller, remote + "-root", new string[0]);
            var controller = new Mock<DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.IController>();
            controller.Setup(c => c.Name).Returns("Robot");
            controller.Setup(c => c.Replica).Returns(replica);
            machine.Setup(m => m.Controller).Returns(controller.Object);
            try
            {
                using (var updated = new ManualResetEvent(false))
                {
                    replica.CacheUpdateComplete += (s, e) => updated.Set();
                    replica.SetFileServiceState(FileServiceState.Online);
                    Assert.True(updated.WaitOne(30000));
                }
                using (var tree = new FileExplorerControl())
                {
                    tree.SetMachine(machine.Object);
                    Pump(() => tree.Nodes.Count == 1 && tree.Nodes[0].Nodes.Count == 1 && tree.Nodes[0].Nodes[0].Nodes.Count == 1);
                    tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes[0];
                    replica.Rename(tree.GetSelectedFile(), "/PROG/C.MOD");

                    int selected = 0;
                    tree.AfterSelect += (s, e) => selected++;
                    tree.ReloadSelected(() => tree.SetSelectedNode(replica.CreateFileObject("/PROG/C.MOD")));
                    Pump(() => tree.SelectedNode != null && tree.SelectedNode.Text == "C.MOD");
                    Assert.Equal(0, selected);
                }
            }
            finally
            {
                RobViewReplicaFactory.DeleteReplica(replica);
                Directory.Delete(remote, true);
                RobView.API = previous;
            }
        }
    }
}
