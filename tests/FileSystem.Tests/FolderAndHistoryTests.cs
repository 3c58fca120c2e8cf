using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.FTP;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.IPS;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Local;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.TempStorage;
using Xunit;

namespace FileSystem.Tests
{
    /// <summary>Git history of files named in any case, missing and renamed folders, the IPS share.</summary>
    public class FolderAndHistoryTests
    {
        [Fact]
        public void GitCache_CommitsLowerAndMixedCaseFiles_ListsTheirHistory_ReadsTheOlderVersion()
        {
            using (var remote = new TempDir())
            using (var repo = new TempDir())
            {
                var source = new LocalFileService(remote.Path);
                source.CreateDirectory("/prog");
                source.Put("/prog/main.mod", Text.Of("main 1"));
                source.Put("/prog/Paint.Mod", Text.Of("Paint 1"));
                string id = "gitcase-" + Guid.NewGuid().ToString("N");
                var git = (GitFileService)GitFactory.Current.CreateLocalCache(source, id, repo.Path, true);
                try
                {
                    // The first pass commits what it fetched, the next one each changed file.
                    git.UpdateCache();
                    foreach (string file in new[] { "prog/main.mod", "prog/Paint.Mod" })
                    {
                        File.WriteAllText(remote[file], Path.GetFileNameWithoutExtension(file) + " 2");
                        File.SetLastWriteTime(remote[file], DateTime.Now.AddMinutes(1));
                    }
                    git.UpdateCache();

                    // Asked for in upper case, as the replica's transactions name them.
                    foreach (string name in new[] { "main", "Paint" })
                    {
                        string path = "/PROG/" + name.ToUpperInvariant() + ".MOD";
                        var history = new List<GitFileInfo>();
                        EventHandler<GitFoundFileInHistoryEventArgs> found = (s, e) => history.Add(e.gitFile);
                        git.GitFoundFileInHistory += found;
                        git.GetVersionControlHistory(path, false);
                        git.GitFoundFileInHistory -= found;

                        Assert.Equal(new[] { "External", "Initial" }, history.Select(h => h.AuthorName).OrderBy(a => a));
                        Assert.Equal(name + " 1", git.GetFileContentFromHistory(path, history.Single(h => h.AuthorName == "Initial").SHA).Content);
                        Assert.Equal(name + " 2", git.GetNewestVersion(path));
                    }
                }
                finally
                {
                    git.Dispose();
                    CacheFactory.Current.DeleteCache(id);
                }
            }
        }

        [Fact]
        public void FtpFileService_AMissingFolderDoesNotExist_DeletingOrRenamingItDoesNothing()
        {
            using (var dir = TestServer.SharedDir())
            using (var server = TestServer.Ftp())
            {
                var fs = new FtpFileService(server.Host, TestServer.User, TestServer.Password, dir.Path);
                try
                {
                    fs.CreateDirectory("/prog");
                    Assert.True(fs.DirectoryExists("/prog"));
                    Assert.False(fs.DirectoryExists("/gone"));
                    fs.DeleteDirectory("/gone");
                    fs.RenameDir("/gone", "/went");
                    Assert.False(Directory.Exists(dir["went"]));
                }
                finally
                {
                    fs.Dispose();
                }
            }
        }

        [Fact]
        public void IpsFileService_ListsTheIpsDataFolder_WithPathsRelativeToIt()
        {
            using (var remote = new TempDir())
            using (var local = new TempDir())
            {
                var source = new LocalFileService(remote.Path);
                source.CreateDirectory("/ipsdata/node1/jobs");
                source.Put("/ipsdata/node1/jobs/a.job", Text.Of("A"));
                source.Put("/ipsdata/node1/b.cfg", Text.Of("B"));
                source.Put("/other.txt", Text.Of("O"));
                string id = "ips-" + Guid.NewGuid().ToString("N");
                var ips = new IpsFileService(CacheFactory.Current.CreateLocalCache(source, id, local.Path, true), id);
                try
                {
                    Assert.Equal(new[] { "/b.cfg", "/jobs" }, ips.GetDir("/").Select(i => i.Path).OrderBy(p => p));
                    Assert.Equal("/jobs/a.job", ips.GetDir("/jobs", "*.job").Single().Path);
                    Assert.Equal("/jobs/a.job", ips.GetDir("/", "*.job", SearchOption.AllDirectories).Single().Path);
                }
                finally
                {
                    CacheFactory.Current.DeleteCache(id);
                }
            }
        }

        [Fact]
        public void TempStorage_RenamesAFolder_AndLeavesAMissingOneAlone()
        {
            using (var dir = new TempDir())
            {
                var storage = new TempStorage(dir["temp"]);
                storage.Put("/machine1/prog/a.mod", Text.Of("A"));
                storage.RenameDir("/machine1/prog", "/machine1/old");
                Assert.Equal("A", Text.Read(storage.GetFile("/machine1/old/a.mod")));
                Assert.False(storage.DirectoryExists("/machine1/prog"));

                storage.RenameDir("/machine1/gone", "/machine1/went");
                Assert.False(storage.DirectoryExists("/machine1/went"));
            }
        }
    }
}
