using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Local;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator.VersionControl;
using DRAVEVIO.Robotics.Paint.RobView.Replica;
using DRAVEVIO.Robotics.Paint.RobView.Replica.TempStorage;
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

        internal static IReplica Create(string remote, string root, string name, params string[] exclusionFilter)
        {
            var machine = new Mock<IMachine>();
            machine.Setup(m => m.Name).Returns("Machine1");
            return RobViewReplicaFactory.CreateReplica(new LocalFileService(remote), machine.Object, name, ReplicatorElement.Controller, root, exclusionFilter);
        }

        internal static void GoOnline(IReplica replica)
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

        [Fact]
        public void OfflineWork_GoesToTempStorage_AndIsPublishedOnceOnline()
        {
            using (var remote = new TempDir())
            using (var root = new TempDir())
            {
                Directory.CreateDirectory(remote["PROG"]);
                string name = "rob2@" + Guid.NewGuid().ToString("N");
                IReplica replica = Create(remote.Path, root.Path, name);
                var failed = new List<OperationFailedEventArgs>();
                ((RobViewReplica)replica).OperationFailed += (s, e) => failed.Add(e);
                var stored = new List<TempStorageChangedEventArgs>();
                EventHandler<TempStorageChangedEventArgs> onStored = (s, e) => stored.Add(e);
                RobViewTempStorage.Current.TempStorageChanged += onStored;
                try
                {
                    replica.SetFileServiceState(FileServiceState.Offline);
                    replica.Save("/PROG/X.MOD", Text.Of("X"));
                    Assert.Equal(ReplicaOperation.Save, failed.Single().ReplicaOperation);
                    Assert.Null(replica.CreateFileObject("/PROG/X.MOD"));
                    Assert.False(File.Exists(remote["PROG/X.MOD"]));

                    ITempStorageFile file = replica.TempStorage.CreateFile("/PROG/X.MOD");
                    file.Write(Text.Of("X"));
                    file.NotifyOnReplicaOnline = true;
                    Assert.Equal(ReplicaOperation.PutFile, stored.Single().Operation);
                    Assert.True(replica.TempStorage.GetFile("/PROG/X.MOD").NotifyOnReplicaOnline);
                    RobViewTempStorageInfo info = RobViewTempStorage.Current.GetAll().Single(i => i.ReplicaId == name);
                    Assert.Equal("Machine1", info.MachineName);

                    GoOnline(replica);
                    RobViewTempStorage.Current.Publish(name, "/PROG/X.MOD");
                    Assert.Equal("X", File.ReadAllText(remote["PROG/X.MOD"]));
                    Assert.False(replica.TempStorage.FileExists("/PROG/X.MOD"));
                    Assert.Equal(ReplicaOperation.DeleteFile, stored.Last().Operation);
                }
                finally
                {
                    RobViewTempStorage.Current.TempStorageChanged -= onStored;
                    RobViewReplicaFactory.DeleteReplica(replica);
                }
                Assert.DoesNotContain(RobViewTempStorage.Current.GetAll(), i => i.ReplicaId == name);
            }
        }

        [Fact]
        public void AFailedSave_EndsItsBeforePutWithAnAfterPut()
        {
            using (var remote = new TempDir())
            using (var root = new TempDir())
            {
                Directory.CreateDirectory(remote["INTERNAL"]);
                string name = "rob5@" + Guid.NewGuid().ToString("N");
                IReplica replica = Create(remote.Path, root.Path, name, "internal");
                var events = new List<string>();
                EventHandler<ReplicaUpdateEventArgs> before = (s, e) => { if (e.CacheId == name) events.Add("before " + e.Path); };
                EventHandler<ReplicaUpdateEventArgs> after = (s, e) => { if (e.CacheId == name) events.Add("after " + e.Path); };
                RobViewReplicaFactory.BeforePut += before;
                RobViewReplicaFactory.AfterPut += after;
                try
                {
                    GoOnline(replica);
                    // The cache refuses the excluded folder; the save progress the host shows from
                    // before-put must still end.
                    replica.Save("/INTERNAL/X.TXT", Text.Of("X"));
                    Assert.Equal(new[] { "before /INTERNAL/X.TXT", "after /INTERNAL/X.TXT" }, events);
                }
                finally
                {
                    RobViewReplicaFactory.BeforePut -= before;
                    RobViewReplicaFactory.AfterPut -= after;
                    RobViewReplicaFactory.DeleteReplica(replica);
                }
            }
        }

        [Fact]
        public void VersionControl_CommitsThroughTheGitCache_AndListsTheHistory()
        {
            using (var remote = new TempDir())
            using (var root = new TempDir())
            {
                Directory.CreateDirectory(remote["PROG"]);
                File.WriteAllText(remote["PROG/A.MOD"], "v1");
                string name = "rob3@" + Guid.NewGuid().ToString("N");
                GitSettingsManager.UserName = "operator";
                IReplica replica = Create(remote.Path, root.Path, name);
                try
                {
                    GoOnline(replica);
                    // The first pass commits what it fetched right after it reports completion.
                    Wait.Until(() => replica.VersionControlRepositoryExists);

                    CacheFileService cache = CacheFactory.Current.GetCacheFileService(name);
                    IVersionControlTransaction transaction = replica.VersionControlCreateTransaction();
                    replica.Save("/PROG/A.MOD", Text.Of("v2"));
                    // What the git cache does when it sees a change made inside a transaction.
                    ((IGitTransaction)transaction).AddFileToTransaction("/PROG/A.MOD", replica.Name);
                    cache.UpdateCache();
                    transaction.CommitTransaction("batch");

                    // A change nobody commits is committed by the next pass that fetches it.
                    replica.Save("/PROG/A.MOD", Text.Of("v3"));
                    cache.UpdateCache();

                    var history = new List<IVersionControlFile>();
                    EventHandler<VersionControlFoundFileInHistoryEventArgs> found = (s, e) => history.Add(e.VersionControlFile);
                    replica.VersionControlFoundFileInHistory += found;
                    replica.VersionControlGetHistory("/PROG/A.MOD", false);
                    replica.VersionControlFoundFileInHistory -= found;
                    // Commits made within one second keep no order between them.
                    Assert.Equal(new[] { "External", "Initial", "operator" }, history.Select(h => h.AuthorName).OrderBy(a => a));
                    Assert.Equal("batch", history.Single(h => h.AuthorName == "operator").Comment.Trim());
                    Assert.Equal("v3", replica.VersionControlGetNewestVersion("/PROG/A.MOD"));

                    IList<IFileServiceInfo>[] dir = replica.VersionControlDir("/PROG");
                    Assert.Equal(new[] { "A.MOD" }, dir[0].Select(f => f.Name));
                    Assert.Empty(dir[1]);
                }
                finally
                {
                    replica.VersionControlDisposeRepository();
                    RobViewReplicaFactory.DeleteReplica(replica);
                }
            }
        }

        [Fact]
        public void Replica_KeepsExcludedFoldersOut_RefusesACacheAsItsService_AndVersionControlWhenOff()
        {
            using (var remote = new TempDir())
            using (var root = new TempDir())
            {
                Directory.CreateDirectory(remote["INTERNAL"]);
                File.WriteAllText(remote["INTERNAL/KEY.TXT"], "K");
                File.WriteAllText(remote["OPEN.TXT"], "O");
                string name = "ips4@" + Guid.NewGuid().ToString("N");
                GitSettingsManager.WatcherOn = false;
                IReplica replica = Create(remote.Path, root.Path, name, "internal");
                try
                {
                    GoOnline(replica);
                    Assert.Equal(new[] { "OPEN.TXT" }, replica.GetFiles("/").Select(f => f.Name));
                    Assert.Empty(replica.Dir("/INTERNAL"));

                    Assert.Throws<ReplicaException>(() => replica.VersionControlStageAndCommit("/OPEN.TXT", "c", "alice"));
                    Assert.Throws<ReplicaException>(() => replica.VersionControlFoundFileInHistory += (s, e) => { });

                    var machine = new Mock<IMachine>();
                    Assert.Throws<ArgumentException>(() => RobViewReplicaFactory.CreateReplica(CacheFactory.Current.GetCacheFileService(name), machine.Object, name + "-again", ReplicatorElement.IPS, root.Path));
                }
                finally
                {
                    GitSettingsManager.WatcherOn = true;
                    RobViewReplicaFactory.DeleteReplica(replica);
                }
            }
        }
    }
}
