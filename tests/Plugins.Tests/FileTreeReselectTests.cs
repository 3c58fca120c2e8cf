using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

        /// <summary>
        /// Auto refresh turned back on, on the UI thread, with a file change pending: the file tree
        /// is rebuilt there and keeps its nodes.
        /// </summary>
        [Fact]
        public void FileTreeKeepsItsNodesWhenAutoRefreshIsTurnedBackOn()
        {
            var replica = new Mock<IReplica>();
            replica.Setup(r => r.Dir("/", "*.*")).Returns(new List<IFileServiceInfo> { TreeFile });
            using (var tree = new FileExplorerControl())
            {
                tree.SetMachine(TreeMachine(replica.Object));
                Pump(() => tree.Nodes.Count == 1 && tree.Nodes[0].Nodes.Count == 1);
                tree.AutoRefreshTree = false;
                replica.Raise(r => r.FileChanged += null, new FileChangedEventArgs(FileChangedType.Added, TreeFile));
                tree.AutoRefreshTree = true;
                Application.DoEvents();
                Assert.Equal("A.MOD", Assert.Single(Assert.Single(tree.Nodes.Cast<TreeNode>()).Nodes.Cast<TreeNode>()).Text);
            }
        }

        /// <summary>
        /// A file server whose replica is not set yet: the rebuild that meets the null reference is
        /// tried once more, not again and again until the stack overflows.
        /// </summary>
        [Fact]
        public void FileTreeRetriesARebuildThatMeetsANullReferenceOnce()
        {
            var fileServer = new Mock<IFileServer>();
            fileServer.Setup(s => s.Name).Returns("Files");
            var machine = new Mock<IMachine>();
            machine.Setup(m => m.Servers).Returns(new List<IServer> { fileServer.Object });
            using (var tree = new FileExplorerControl())
            {
                tree.SetMachine(machine.Object);
                Pump(() => tree.Nodes.Count == 1);
                for (int i = 0; i < 50; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                fileServer.VerifyGet(s => s.Name, Times.Exactly(2));
            }
        }

        /// <summary>
        /// A file changes while the tree that SetMachine started is still listing the controller: the
        /// rebuild the change starts waits for it, so each source gets one top node.
        /// </summary>
        [Fact]
        public void FileTreeRebuildsOneAtATimeWhenAFileChangesDuringARebuild()
        {
            var controller = new Mock<IReplica>();
            var ips = new Mock<IReplica>();
            ips.Setup(r => r.Dir("/", "*.*")).Returns(new List<IFileServiceInfo>());
            var secondListing = new ManualResetEvent(false);
            int listings = 0;
            controller.Setup(r => r.Dir("/", "*.*")).Returns(() =>
            {
                if (Interlocked.Increment(ref listings) == 1)
                {
                    ThreadPool.QueueUserWorkItem(o => controller.Raise(r => r.FileChanged += null, new FileChangedEventArgs(FileChangedType.Added, TreeFile)));
                    secondListing.WaitOne(2000);
                }
                else
                    secondListing.Set();
                return new List<IFileServiceInfo> { TreeFile };
            });
            IMachine machine = TreeMachine(controller.Object);
            Mock.Get(machine).Setup(m => m.IPS).Returns(Mock.Of<DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS.IIPS>(i => i.Name == "Ips" && i.Replica == ips.Object));
            using (var tree = new FileExplorerControl())
            {
                tree.SetMachine(machine);
                Pump(() => ips.Invocations.Count(c => c.Method.Name == "Dir") == 2);
                for (int i = 0; i < 25; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                Assert.Equal(new[] { "Robot", "Ips" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
            }
        }

        /// <summary>The version-control file tree, rebuilt on the UI thread after its replica's cache changed, keeps its nodes.</summary>
        [Fact]
        public void VersionControlFileTreeKeepsItsNodesWhenRebuiltOnTheUIThread()
        {
            var replica = new Mock<IReplica>();
            replica.Setup(r => r.VersionControlDir("/", "*.*")).Returns(new IList<IFileServiceInfo>[] { new List<IFileServiceInfo> { TreeFile }, new List<IFileServiceInfo>() });
            replica.Setup(r => r.GetFiles(string.Empty, "*", SearchOption.AllDirectories)).Returns(new List<IFile> { TreeFile });
            using (var tree = new VersionControlFileExplorerControl())
            {
                tree.SetMachine(TreeMachine(replica.Object));
                Pump(() => tree.IsReady);
                replica.Raise(r => r.CacheUpdateComplete += null, EventArgs.Empty);
                Application.DoEvents();
                Assert.Equal("A.MOD", Assert.Single(Assert.Single(tree.Nodes.Cast<TreeNode>()).Nodes.Cast<TreeNode>()).Text);
            }
        }

        private static readonly IFile TreeFile = Mock.Of<IFile>(f => f.Name == "A.MOD" && f.Path == "/A.MOD");

        /// <summary>A machine whose controller, named Robot, has the replica.</summary>
        private static IMachine TreeMachine(IReplica replica)
        {
            var machine = new Mock<IMachine>();
            machine.Setup(m => m.Servers).Returns(new List<IServer>());
            machine.Setup(m => m.Controller).Returns(Mock.Of<DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.IController>(c => c.Name == "Robot" && c.Replica == replica));
            return machine.Object;
        }
    }
}
