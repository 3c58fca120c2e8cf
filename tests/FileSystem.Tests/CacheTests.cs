using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DRAVEVIO.Robotics.Paint.IO.FileSystem;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Local;
using Xunit;
using FileSystemInfo = DRAVEVIO.Robotics.Paint.IO.FileSystem.FileSystemInfo;

namespace FileSystem.Tests
{
    /// <summary>The local cache of a file service and its git variant.</summary>
    public class CacheTests
    {
        [Fact]
        public void LocalCache_MirrorsAFileService_UpdatesAndReportsTheChanges()
        {
            using (var remote = new TempDir())
            using (var local = new TempDir())
            {
                var source = new LocalFileService(remote.Path);
                source.CreateDirectory("/prog");
                source.Put("/prog/a.mod", Text.Of("A"));
                source.Put("/b.txt", Text.Of("B"));

                string id = "cache-" + Guid.NewGuid().ToString("N");
                var fetched = new List<CacheFileChangedEventArgs>();
                EventHandler<CacheFileChangedEventArgs> onChanged = (s, e) => { if (e.CacheId == id) fetched.Add(e); };
                CacheFactory.CacheFileChanged += onChanged;
                try
                {
                    CacheFileService cache = CacheFactory.Current.CreateLocalCache(source, id, local.Path, true);
                    Assert.Same(cache, CacheFactory.Current.GetCacheFileService(id));
                    var passes = new List<CacheUpdateCompletedEventArgs>();
                    cache.CacheUpdateComplete += (s, e) => passes.Add(e);

                    cache.UpdateCache();
                    Assert.Equal("A", File.ReadAllText(local["prog/a.mod"]));
                    Assert.Equal("B", File.ReadAllText(local["b.txt"]));
                    Assert.Equal(new[] { "/b.txt", "/prog/a.mod" }, fetched.Where(e => e.Action == CacheAction.Get).Select(e => e.Path).OrderBy(p => p));
                    Assert.Equal(3, passes.Single().CachActionInfos.Count(a => a.Actions == CacheAction.Get));

                    source.Put("/prog/a.mod", Text.Of("AA"));
                    source.DeleteFile("/b.txt");
                    cache.UpdateCache();

                    CacheActionInfoCollection changes = passes.Last().CachActionInfos;
                    Assert.Equal(CacheAction.Update, changes.Single(a => a.FileSystemInfo.Name == "a.mod").Actions);
                    Assert.Equal(CacheAction.Delete, changes.Single(a => a.FileSystemInfo.Name == "b.txt").Actions);
                    Assert.Equal("AA", File.ReadAllText(local["prog/a.mod"]));
                    Assert.False(File.Exists(local["b.txt"]));
                    Assert.Equal(new[] { "a.mod" }, cache.GetDirCached("/prog").Select(i => i.Name));
                }
                finally
                {
                    CacheFactory.CacheFileChanged -= onChanged;
                    CacheFactory.Current.DeleteCache(id);
                }
                Assert.Null(CacheFactory.Current.GetCacheFileService(id));
                Assert.False(Directory.Exists(local.Path));
            }
        }

        /// <summary>A local service that can be switched off line.</summary>
        class Unplugged : LocalFileService
        {
            public bool Offline;

            public Unplugged(string root) : base(root) { }

            public override Collection<FileSystemInfo> GetDir(string path)
            {
                if (Offline) throw new FileServiceOfflineException("unplugged");
                return base.GetDir(path);
            }
        }

        [Fact]
        public void Cache_ServesReadsWhileTheServiceIsOffline_OnlyAfterOneCompletedUpdate()
        {
            using (var remote = new TempDir())
            using (var local = new TempDir())
            {
                var source = new Unplugged(remote.Path);
                source.Put("/a.mod", Text.Of("A"));
                string id = "offline-" + Guid.NewGuid().ToString("N");
                CacheFileService cache = CacheFactory.Current.CreateLocalCache(source, id, local.Path, true);
                try
                {
                    source.Offline = true;
                    Assert.Throws<FileServiceOfflineException>(() => cache.GetDir("/"));

                    source.Offline = false;
                    cache.UpdateCache();
                    source.Offline = true;
                    Assert.Equal(new[] { "a.mod" }, cache.GetDir("/").Select(i => i.Name));
                }
                finally
                {
                    CacheFactory.Current.DeleteCache(id);
                }
            }
        }

        [Fact]
        public void Cache_RefusesWritesIntoExcludedFolders_AndLeavesThemOutOfTheMirror()
        {
            using (var remote = new TempDir())
            using (var local = new TempDir())
            {
                var source = new LocalFileService(remote.Path);
                source.CreateDirectory("/secret");
                source.Put("/secret/key.txt", Text.Of("K"));
                source.Put("/open.txt", Text.Of("O"));
                string id = "excluded-" + Guid.NewGuid().ToString("N");
                CacheFileService cache = CacheFactory.Current.CreateLocalCache(source, id, local.Path, true);
                try
                {
                    cache.AddExclusionFilter("/secret");
                    Assert.Throws<CacheException>(() => cache.Put("/secret/new.txt", Text.Of("N")));
                    Assert.Empty(cache.GetDir("/secret"));
                    Assert.False(source.FileExists("/secret/new.txt"));

                    cache.UpdateCache();
                    Assert.True(File.Exists(local["open.txt"]));
                    Assert.False(File.Exists(local["secret/key.txt"]));
                }
                finally
                {
                    CacheFactory.Current.DeleteCache(id);
                }
            }
        }

        [Fact]
        public void Cache_WritesGoToTheConfiguredVersionLog_WithUserAndComment()
        {
            using (var remote = new TempDir())
            using (var local = new TempDir())
            using (var logs = new TempDir())
            {
                VersionLogFactory.Current.Configure(new VersionLogSettings { Type = "FILE", PlantStructurePath = logs.Path });
                string id = "logged-" + Guid.NewGuid().ToString("N");
                try
                {
                    CacheFileService cache = CacheFactory.Current.CreateLocalCache(new LocalFileService(remote.Path), id, local.Path, true);
                    cache.Put("/a.mod", Text.Of("A"), "alice", "tuned the brush");
                    cache.DeleteFile("/a.mod", "bob", "not needed");

                    string[] lines = File.ReadAllLines(logs["ChangeLog.txt"]);
                    Assert.Contains(lines, l => l.Contains("alice") && l.Contains("PUT") && l.Contains("/a.mod") && l.Contains("tuned the brush"));
                    Assert.Contains(lines, l => l.Contains("bob") && l.Contains("DELETE") && l.Contains("not needed"));
                    Assert.False(File.Exists(remote["a.mod"]));
                }
                finally
                {
                    VersionLogFactory.Current.Configure(new VersionLogSettings());
                    CacheFactory.Current.DeleteCache(id);
                }
            }
        }

        [Fact]
        public void Cache_LogsTheFilesOfAChangeSetWrittenBeforeAnExcludedPath()
        {
            using (var remote = new TempDir())
            using (var local = new TempDir())
            using (var logs = new TempDir())
            {
                VersionLogFactory.Current.Configure(new VersionLogSettings { Type = "FILE", PlantStructurePath = logs.Path });
                string id = "partial-" + Guid.NewGuid().ToString("N");
                try
                {
                    CacheFileService cache = CacheFactory.Current.CreateLocalCache(new LocalFileService(remote.Path), id, local.Path, true);
                    cache.AddExclusionFilter("/secret");
                    var changes = new ChangeSet { UserName = "alice", UserComment = "tuned the brush" };
                    changes.AddFile("/a.mod", Text.Of("A"));
                    changes.AddFile("/secret/b.mod", Text.Of("B"));
                    Assert.Throws<CacheException>(() => cache.Put(changes));

                    Assert.Equal("A", File.ReadAllText(remote["a.mod"]));
                    Assert.True(File.Exists(logs["ChangeLog.txt"]), "the uploaded /a.mod is not in the version log");
                    Assert.Contains(File.ReadAllLines(logs["ChangeLog.txt"]), l => l.Contains("alice") && l.Contains("PUT") && l.Contains("/a.mod"));
                }
                finally
                {
                    VersionLogFactory.Current.Configure(new VersionLogSettings());
                    CacheFactory.Current.DeleteCache(id);
                }
            }
        }

        [Fact]
        public void Cache_HandsAWriteInASubfolderToTheConfiguredVersionLogScript()
        {
            using (var remote = new TempDir())
            using (var local = new TempDir())
            using (var logs = new TempDir())
            {
                File.WriteAllText(logs["log.sh"], "echo \"$@\" >> '" + logs["calls.txt"] + "'\n");
                VersionLogFactory.Current.Configure(new VersionLogSettings { Type = "CMD", CmdProcessPath = "/bin/sh", CmdScriptPath = logs["log.sh"] });
                string id = "script-" + Guid.NewGuid().ToString("N");
                try
                {
                    var source = new LocalFileService(remote.Path);
                    source.CreateDirectory("/prog");
                    source.CreateDirectory("/prog/sub");
                    CacheFileService cache = CacheFactory.Current.CreateLocalCache(source, id, local.Path, true);
                    cache.Put("/prog/sub/a.mod", Text.Of("A"), "alice", "tuned the brush");

                    Assert.Equal("A", File.ReadAllText(remote["prog/sub/a.mod"]));
                    Assert.Contains(File.ReadAllLines(logs["calls.txt"]), l => l.Contains("PUT") && l.Contains("/prog/sub/a.mod") && l.Contains("alice"));
                }
                finally
                {
                    VersionLogFactory.Current.Configure(new VersionLogSettings());
                    CacheFactory.Current.DeleteCache(id);
                }
            }
        }

        [Fact]
        public void GitFileService_CommitsVersions_ListsTheHistory_ReadsAnOlderVersion()
        {
            using (var remote = new TempDir())
            using (var repo = new TempDir())
            {
                string id = "git-" + Guid.NewGuid().ToString("N");
                var git = (GitFileService)GitFactory.Current.CreateLocalCache(new LocalFileService(remote.Path), id, repo.Path, true);
                try
                {
                    Directory.CreateDirectory(repo["PROG"]);
                    File.WriteAllText(repo["PROG/MAIN.MOD"], "version 1");
                    git.StageAndCommit("/PROG/MAIN.MOD", "first", "alice");
                    File.WriteAllText(repo["PROG/MAIN.MOD"], "version 2");
                    git.StageAndCommit("/PROG/MAIN.MOD", "second", "bob");
                    Assert.True(git.GitEntriesExist);

                    var history = new List<GitFileInfo>();
                    git.GitFoundFileInHistory += (s, e) => history.Add(e.gitFile);
                    git.GetVersionControlHistory("/PROG/MAIN.MOD", false);

                    Assert.Equal(new[] { "second", "first" }, history.Select(h => h.Comment.Trim()));
                    Assert.Equal(new[] { "bob", "alice" }, history.Select(h => h.AuthorName));
                    Assert.Equal("version 1", git.GetFileContentFromHistory("/PROG/MAIN.MOD", history[1].SHA).Content);
                    Assert.Equal("version 2", git.GetNewestVersion("/PROG/MAIN.MOD"));

                    // A commit needs an author.
                    File.WriteAllText(repo["PROG/MAIN.MOD"], "version 3");
                    Exception refused = Assert.ThrowsAny<Exception>(() => git.StageAndCommit("/PROG/MAIN.MOD", "third", ""));
                    Assert.Equal("StageAndCommitIsNullException", refused.GetType().Name);
                    Assert.Equal("version 2", git.GetNewestVersion("/PROG/MAIN.MOD"));
                }
                finally
                {
                    git.Dispose();
                    CacheFactory.Current.DeleteCache(id);
                }
            }
        }

        [Fact]
        public void GitFileService_HistoryWalkStops_WhenTheLastListenerLeaves()
        {
            using (var remote = new TempDir())
            using (var repo = new TempDir())
            {
                string id = "gitstop-" + Guid.NewGuid().ToString("N");
                var git = (GitFileService)GitFactory.Current.CreateLocalCache(new LocalFileService(remote.Path), id, repo.Path, true);
                try
                {
                    Directory.CreateDirectory(repo["PROG"]);
                    File.WriteAllText(repo["PROG/MAIN.MOD"], "version 1");
                    git.StageAndCommit("/PROG/MAIN.MOD", "first", "alice");
                    // A branch merged back in lies below the versions the listener takes; the walk
                    // cannot read past a merge, so it must not get there.
                    using (var side = new LibGit2Sharp.Repository(repo.Path))
                    {
                        var sig = new LibGit2Sharp.Signature("bob", "bob", DateTimeOffset.Now);
                        LibGit2Sharp.Commit first = side.Head.Tip;
                        LibGit2Sharp.Commit branch = side.ObjectDatabase.CreateCommit(sig, sig, "branch", first.Tree, new[] { first }, true);
                        LibGit2Sharp.Commit merge = side.ObjectDatabase.CreateCommit(sig, sig, "merge", first.Tree, new[] { first, branch }, true);
                        side.Refs.UpdateTarget(side.Refs[side.Head.CanonicalName], merge.Id);
                    }
                    File.WriteAllText(repo["PROG/MAIN.MOD"], "version 2");
                    git.StageAndCommit("/PROG/MAIN.MOD", "second", "carol");
                    File.WriteAllText(repo["PROG/MAIN.MOD"], "version 3");
                    git.StageAndCommit("/PROG/MAIN.MOD", "third", "dave");

                    // The listener leaves after the newest version, which asks the walk to stop.
                    var history = new List<GitFileInfo>();
                    EventHandler<GitFoundFileInHistoryEventArgs> found = null;
                    found = (s, e) => { history.Add(e.gitFile); git.GitFoundFileInHistory -= found; };
                    git.GitFoundFileInHistory += found;
                    git.GetVersionControlHistory("/PROG/MAIN.MOD", false);

                    Assert.Equal(new[] { "third" }, history.Select(h => h.Comment.Trim()));
                }
                finally
                {
                    git.Dispose();
                    CacheFactory.Current.DeleteCache(id);
                }
            }
        }

        [Fact]
        public void GitCacheConverter_KeepsAServiceThatNeedsNoSwitch_InTheFactoryList()
        {
            using (var remote = new TempDir())
            using (var local = new TempDir())
            {
                string id = "cache-" + Guid.NewGuid().ToString("N");
                CacheFileService cache = CacheFactory.Current.CreateLocalCache(new LocalFileService(remote.Path), id, local.Path, true);
                try
                {
                    GitCacheConverter.BeforeGitCacheConverter();
                    Assert.Null(GitCacheConverter.Convert(false, cache));
                    GitCacheConverter.AfterGitCacheConverter();
                    Assert.Same(cache, CacheFactory.Current.GetCacheFileService(id));
                }
                finally
                {
                    CacheFactory.Current.DeleteCache(id);
                }
            }
        }
    }
}
