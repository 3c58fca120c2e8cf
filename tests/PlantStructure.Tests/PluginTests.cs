using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.Common;
using DRAVEVIO.Robotics.Paint.RobView.Plugin;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using Moq;
using Rss;
using Xunit;

namespace PlantStructure.Tests
{
    /// <summary>
    /// The logic of the home page (news feed), the file manager (local tree and copy), the alias
    /// editor (segment picking) and the shared progress panel.
    /// </summary>
    public class PluginTests
    {
        public PluginTests()
        {
            TestHost.Start();
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void HomePageReadsTheNewsFeed()
        {
            int port = FreePort();
            string feed = "<rss version=\"2.0\"><channel><title>News</title>" +
                          "<item><title>Release 5.2</title><description>New brush editor</description><pubDate>Tue, 10 Jun 2003 04:00:00 GMT</pubDate></item>" +
                          "<item><title>Service pack</title><description>Fixes</description><pubDate>Wed, 11 Jun 2003 10:30:00 +0200</pubDate></item>" +
                          "</channel></rss>";
            using (var server = new HttpListener())
            {
                server.Prefixes.Add("http://127.0.0.1:" + port + "/");
                server.Start();
                ThreadPool.QueueUserWorkItem(o =>
                {
                    HttpListenerContext context = server.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes(feed);
                    context.Response.ContentType = "application/rss+xml";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });

                var reader = new RssManager { Url = "http://127.0.0.1:" + port + "/rss/rss.xml" };
                reader.GetRSSFeed();
                Assert.Equal(new[] { "Release 5.2", "Service pack" }, reader.RssItems.Select(i => i.Title));
                Assert.Equal("New brush editor", reader.RssItems[0].Description);
                Assert.Equal(new DateTime(2003, 6, 10, 4, 0, 0), reader.RssItems[0].Date);
                Assert.Equal(new DateTime(2003, 6, 11, 8, 30, 0), reader.RssItems[1].Date);
            }

            // An unreachable feed gives no news instead of an error.
            var offline = new RssManager { Url = "http://127.0.0.1:" + FreePort() + "/rss.xml" };
            offline.GetRSSFeed();
            Assert.Empty(offline.RssItems);
        }

        [Fact]
        public void FileManagerListsFoldersFirstAndCopiesWithoutOverwriting()
        {
            string root = TestHost.NewFolder("files");
            Directory.CreateDirectory(Path.Combine(root, "b-dir"));
            Directory.CreateDirectory(Path.Combine(root, "target"));
            File.WriteAllText(Path.Combine(root, "a.prg"), "program");

            var folder = new FileItem(root);
            Assert.Equal(ElementType.Directory, folder.Element);
            Assert.False(folder.ChildrenLoaded);
            folder.GetChildren();
            Assert.Equal(new[] { "b-dir", "target", "a.prg" }, folder.Children.Select(c => c.Name));
            Assert.Equal("7", folder.Children[2].Size);

            IFileItem file = folder.Children[2], target = folder.Children[1];
            Assert.True(FileTransfer.Copy(file, target));
            Assert.Equal("program", File.ReadAllText(Path.Combine(root, "target", "a.prg")));
            Assert.True(target.HasChild("a.prg"));
            // The copy never replaces a file that is there already.
            Assert.False(FileTransfer.Copy(file, target));
            Assert.False(new FileItem(Path.Combine(root, "missing")).LoadedSuccessfully);
        }

        /// <summary>
        /// A read stream that hands out at most three bytes a call, as a network stream may.
        /// </summary>
        private class TrickleStream : MemoryStream
        {
            public TrickleStream(byte[] data) : base(data) { }

            public override int Read(byte[] buffer, int offset, int count)
            {
                return base.Read(buffer, offset, Math.Min(count, 3));
            }
        }

        [Fact]
        public void FileManagerCopiesAControllerFileWholeWhenItsStreamReadsInParts()
        {
            string root = TestHost.NewFolder("machinefiles");
            var file = new Mock<IFile>();
            file.Setup(f => f.Name).Returns("a.prg");
            file.Setup(f => f.Path).Returns("/a.prg");
            file.Setup(f => f.GetReadStream()).Returns(() => new TrickleStream(Encoding.ASCII.GetBytes("program")));
            var replica = new Mock<IReplica>();
            replica.Setup(r => r.Dir("/", "*.*")).Returns(new List<IFileServiceInfo> { file.Object });
            replica.Setup(r => r.GetFile("/a.prg")).Returns(file.Object);
            var controller = new Mock<IController>();
            controller.Setup(c => c.Replica).Returns(replica.Object);
            var machine = new Mock<IMachine>();
            machine.Setup(m => m.Controller).Returns(controller.Object);

            IFileItem source = MachineFileItem.CreateMachineFileItem(machine.Object).Children[0].Children[0];
            Assert.True(FileTransfer.Copy(source, new FileItem(root)));
            Assert.Equal("program", File.ReadAllText(Path.Combine(root, "a.prg")));
        }

        private class Program : IProgram
        {
            public int Index { get; set; }
            public string Alias { get; set; }
            public int CompareTo(object obj) { return Index.CompareTo(((IProgram)obj).Index); }
        }

        [Fact]
        public void AliasEditorSegmentsAreTheCheckedProgramsOfTheMachine()
        {
            var programs = new Mock<IPrograms>();
            programs.Setup(p => p.GetEnumerator()).Returns(() => new List<IProgram>
            {
                new Program { Index = 1, Alias = "Door" }, new Program { Index = 2, Alias = "Roof" }, new Program { Index = 3, Alias = "Hood" }
            }.GetEnumerator());
            var paint = new Mock<IPaint>();
            paint.Setup(p => p.Programs).Returns(programs.Object);
            var machine = new Mock<IMachine>();
            machine.Setup(m => m.GetProcess<IPaint>()).Returns(paint.Object);

            using (var form = new EditSegmentsForm("3, 9", machine.Object))
            {
                var list = form.Controls.OfType<System.Windows.Forms.CheckedListBox>().Single();
                Assert.Equal(new[] { "1 - Door", "2 - Roof", "3 - Hood", "9" }, list.Items.Cast<string>());
                // Program 9 is not on the machine but stays in the segments.
                Assert.Equal("3,9", form.Segments);
                list.SetItemChecked(0, true);
                list.SetItemChecked(2, false);
                Assert.Equal("1,9", form.Segments);
            }
        }

        [Fact]
        public void ProgressPanelShowsTheLatestRequestUntilEveryPluginHidesIt()
        {
            var first = new Mock<IPlugin>().Object;
            var second = new Mock<IPlugin>().Object;
            using (var window = new System.Windows.Forms.Form())
            {
                var progress = new ProgressControl();
                window.Controls.Add(progress);
                window.Show();
                progress.ShowProgressIndicator("Loading programs", first, null, -1);
                progress.ShowProgressIndicator("Copying", second, window, 40);
                Assert.Equal("Copying", progress.Message);
                Assert.Equal(40, progress.Percent);

                progress.HideProgressIndicator(second);
                Assert.True(progress.Visible);
                Assert.Equal("Loading programs", progress.Message);
                Assert.Equal(-1, progress.Percent);

                progress.HideProgressIndicator(first);
                Assert.False(progress.Visible);
            }
        }
    }
}
