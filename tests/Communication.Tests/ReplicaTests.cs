using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Local;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.Replica;
using Moq;
using Xunit;

namespace Communication.Tests
{
    /// <summary>
    /// The replica of a machine's files (096) as the plant structure creates it: a cache of the
    /// element's file service under the element's folder.
    /// </summary>
    public class ReplicaTests
    {
        public ReplicaTests()
        {
            Host.Set();
        }

        private static IReplica Create(string remote, string root, string name)
        {
            var machine = new Mock<IMachine>();
            machine.Setup(m => m.Name).Returns("Machine1");
            return RobViewReplicaFactory.CreateReplica(new LocalFileService(remote), machine.Object, name, ReplicatorElement.Controller, root);
        }

        private static void GoOnline(IReplica replica)
        {
            using (var updated = new ManualResetEvent(false))
            {
                EventHandler<EventArgs> done = (s, e) => updated.Set();
                replica.CacheUpdateComplete += done;
                replica.SetFileServiceState(FileServiceState.Online);
                Assert.True(updated.WaitOne(30000));
                replica.CacheUpdateComplete -= done;
            }
        }

        [Fact]
        public void Replica_ListsReadsSavesRenamesDeletes_AndReportsRemoteChanges()
        {
            using (var remote = new TempDir())
            using (var root = new TempDir())
            {
                Directory.CreateDirectory(remote["PROG"]);
                File.WriteAllText(remote["PROG/A.MOD"], "A");
                string name = "rob1@" + Guid.NewGuid().ToString("N");
                IReplica replica = Create(remote.Path, root.Path, name);
                try
                {
                    GoOnline(replica);
                    Assert.Same(replica, RobViewReplicaFactory.GetReplica(name));
                    Assert.Equal(new[] { "A.MOD" }, replica.GetFiles("/PROG").Select(f => f.Name));
                    Assert.Equal("A", replica.GetFile("/PROG/A.MOD").ReadToEnd());

                    using (var writer = new StreamWriter(replica.CreateFileObject("/PROG/B.MOD").GetWriteStream()))
                    {
                        writer.Write("B");
                    }
                    Assert.Equal("B", File.ReadAllText(remote["PROG/B.MOD"]));
                    replica.Rename("/PROG/B.MOD", "/PROG/C.MOD");
                    Assert.Equal("B", File.ReadAllText(remote["PROG/C.MOD"]));
                    Assert.False(File.Exists(remote["PROG/B.MOD"]));
                    replica.DeleteFile("/PROG/C.MOD");
                    Assert.False(File.Exists(remote["PROG/C.MOD"]));

                    var changes = new List<FileChangedEventArgs>();
                    IFile file = replica.GetFile("/PROG/A.MOD");
                    file.FileChanged += (s, e) => changes.Add(e);
                    File.WriteAllText(remote["PROG/A.MOD"], "AA");
                    File.SetLastWriteTime(remote["PROG/A.MOD"], DateTime.Now.AddMinutes(1));
                    CacheFactory.Current.GetCacheFileService(name).UpdateCache();
                    Assert.Equal(FileChangedType.Changed, changes.Single().FileChangeType);
                    Assert.Equal("AA", file.ReadToEnd());
                }
                finally
                {
                    RobViewReplicaFactory.DeleteReplica(replica);
                }
                Assert.Null(RobViewReplicaFactory.GetReplica(name));
                Assert.False(Directory.Exists(root.Path));
            }
        }
    }
}
