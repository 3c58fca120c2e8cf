using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DRAVEVIO.Robotics.Paint.IO.FileSystem;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.FTP;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Local;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.TempStorage;
using Xunit;
using FileSystemInfo = DRAVEVIO.Robotics.Paint.IO.FileSystem.FileSystemInfo;

namespace FileSystem.Tests
{
    /// <summary>The file services over local disk, FTP, SFTP and the temp storage.</summary>
    public class FileServiceTests
    {
        static string[] Names(Collection<FileSystemInfo> infos) => infos.Select(i => i.Name).OrderBy(n => n).ToArray();

        [Fact]
        public void LocalFileService_ListsWithPatternAndRecursion_ReadsWritesRenamesDeletes()
        {
            using (var dir = new TempDir())
            {
                FileService fs = new LocalFileService(dir.Path);
                fs.CreateDirectory("/prog/sub");
                fs.Put("/prog/a.mod", Text.Of("A"));
                fs.Put("/prog/sub/b.MOD", Text.Of("BB"), "alice", "new module");
                fs.Put("/prog/c.txt", Text.Of("C"));

                Collection<FileSystemInfo> modules = fs.GetDir("/prog", "*.mod", SearchOption.AllDirectories);
                Assert.Equal(new[] { "a.mod", "b.MOD" }, Names(modules));
                Assert.Equal("/prog/sub/b.MOD", modules.Single(m => m.Name == "b.MOD").Path);
                Assert.Equal(new[] { "a.mod", "c.txt", "sub" }, Names(fs.GetDir("/prog")));
                Assert.Equal("BB", Text.Read(fs.GetFile("/prog/sub/b.MOD")));

                fs.Rename("/prog/c.txt", "/prog/d.txt", "alice", "renamed");
                Assert.False(fs.FileExists("/prog/c.txt"));
                Assert.Equal("C", File.ReadAllText(dir["prog/d.txt"]));

                fs.DeleteFile("/prog/d.txt", "alice", "gone");
                fs.DeleteDirectory("/prog/sub");
                Assert.Equal(new[] { "a.mod" }, Names(fs.GetDir("/prog")));
                Assert.False(Directory.Exists(dir["prog/sub"]));
            }
        }

        /// <summary>A service that implements neither form of the listing and writing pairs.</summary>
        class Bare : FileService
        {
            public override string CommunicationType => "BARE";
            public override bool Connected => true;
            public override bool FileExists(string path) => false;
            public override bool DirectoryExists(string path) => false;
            public override Stream GetFile(string path) => null;
        }

        [Fact]
        public void FileService_ForwardingPairs_RefuseWhenNeitherFormIsImplemented()
        {
            var bare = new Bare();
            Assert.Throws<NotSupportedException>(() => bare.GetDir("/"));
            Assert.Throws<NotSupportedException>(() => bare.GetDir("/", true));
            Assert.Throws<NotSupportedException>(() => bare.DeleteFile("/a", "alice", "why"));
            Assert.Throws<NotSupportedException>(() => bare.Put("/a", Text.Of("A")));
        }

        [Fact]
        public void TempStorage_StoresFilesInNewFoldersAndListsThemRecursively()
        {
            using (var dir = new TempDir())
            {
                var storage = new TempStorage(dir["temp"]);
                storage.Put("/machine1/prog/a.mod", Text.Of("A"));
                storage.Put("/machine1/b.mod", Text.Of("B"));
                storage.Put("/machine1/notes.txt", Text.Of("N"));

                Collection<FileSystemInfo> modules = storage.GetDir("/machine1", "*.mod", SearchOption.AllDirectories);
                Assert.Equal(new[] { "a.mod", "b.mod" }, Names(modules));
                Assert.Equal("A", Text.Read(storage.GetFile("/machine1/prog/a.mod")));

                storage.DeleteFile("/machine1/b.mod");
                storage.DeleteDirectory("/machine1/prog");
                Assert.Equal(new[] { "notes.txt" }, Names(storage.GetDir("/machine1")));
            }
        }

        /// <summary>The same work through an FTP or SFTP service; the files land in dir on this machine.</summary>
        static void WriteListReadRenameDelete(FileService fs, TempDir dir)
        {
            fs.CreateDirectory("/prog");
            fs.Put("/prog/a.mod", Text.Of("module A"));
            fs.Put("/prog/b.txt", Text.Of("notes"));
            Assert.Equal("module A", File.ReadAllText(dir["prog/a.mod"]));

            Assert.Equal(new[] { "a.mod", "b.txt" }, Names(fs.GetDir("/prog")));
            Collection<FileSystemInfo> modules = fs.GetDir("/", "*.mod", SearchOption.AllDirectories);
            Assert.Equal("/prog/a.mod", modules.Single().Path);
            Assert.Equal("module A", Text.Read(fs.GetFile("/prog/a.mod")));

            fs.Rename("/prog/b.txt", "/prog/c.txt");
            Assert.True(fs.FileExists("/prog/c.txt"));
            Assert.False(File.Exists(dir["prog/b.txt"]));

            fs.DeleteFile("/prog/c.txt");
            Assert.False(File.Exists(dir["prog/c.txt"]));
            fs.DeleteDirectory("/prog");
            Assert.False(Directory.Exists(dir["prog"]));
        }

        [Fact]
        public void FtpFileService_WorksOnAnFtpServer_AndRefusesABadLogin()
        {
            using (var dir = TestServer.SharedDir())
            using (var server = TestServer.Ftp())
            {
                var fs = new FtpFileService(server.Host, TestServer.User, TestServer.Password, dir.Path);
                try
                {
                    WriteListReadRenameDelete(fs, dir);
                }
                finally
                {
                    fs.Dispose();
                }

                var intruder = new FtpFileService(server.Host, TestServer.User, "wrong", dir.Path);
                Assert.Throws<FtpException>(() => intruder.GetDir("/"));
                intruder.Dispose();
            }
        }

        [Fact]
        public void SFtpFileService_WorksOnAnSftpServer()
        {
            using (var dir = TestServer.SharedDir())
            using (var server = TestServer.Sftp())
            {
                var fs = new SFtpFileService(server.Host, TestServer.User, TestServer.Password, dir.Path);
                try
                {
                    WriteListReadRenameDelete(fs, dir);
                }
                finally
                {
                    fs.Dispose();
                }
            }
        }
    }
}
