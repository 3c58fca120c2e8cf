using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Local;
using DRAVEVIO.Robotics.Paint.RobView.Configuration;
using Xunit;
using ProgramSettings = DRAVEVIO.Robotics.Paint.RobView.Properties.Settings;

namespace MainProgram.Tests
{
    [Collection("Program settings")]
    public class VersionLogTests
    {
        [Fact]
        public void EveryCacheGetsItsOwnVersionLog_OfTheTypeTheProgramSettingsName()
        {
            ProgramSettings settings = ProgramSettings.Default;
            string plant = Path.Combine(Path.GetTempPath(), "vlog-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(plant);
            settings.CallUpgrade = false;
            // A rooted name stands for itself under the plant structures folder.
            settings.CurrentPlantStructure = plant;
            var caches = new List<CacheFileService>();
            CacheFileService Cache(string name)
            {
                string remote = Path.Combine(plant, name, "remote");
                Directory.CreateDirectory(Path.Combine(remote, "PROG"));
                caches.Add(CacheFactory.Current.CreateLocalCache(new LocalFileService(remote), name + "@" + Guid.NewGuid().ToString("N"), Path.Combine(plant, name, "cache"), true));
                return caches.Last();
            }
            try
            {
                settings.VersionLogType = "FILE";
                new Config();
                CacheFileService[] both = { Cache("rob1file"), Cache("rob2file") };
                foreach (CacheFileService cache in both)
                    cache.Put("/a.mod", new MemoryStream(Encoding.UTF8.GetBytes("A")), "alice", "by " + cache.CacheId.Substring(0, 4));
                string[] lines = File.ReadAllLines(Path.Combine(plant, "ChangeLog.txt"));
                Assert.All(both, c => Assert.Contains(lines, l => l.Contains(";" + c.CacheId + ";") && l.Contains("by " + c.CacheId.Substring(0, 4))));

                settings.VersionLogType = "GIT";
                new Config();
                foreach (string robot in new[] { "rob1", "rob2" })
                {
                    CacheFileService cache = Cache(robot + "git");
                    cache.Put("/PROG/" + robot + ".mod", new MemoryStream(Encoding.UTF8.GetBytes("A")), "bob", "first");
                    cache.Put("/PROG/" + robot + ".mod", new MemoryStream(Encoding.UTF8.GetBytes("B")), "bob", "second");
                    var commits = VersionLogFactory.Current.GetVersionLogHistory(cache).GetCommitChanges();
                    Assert.Equal(new[] { "second", "first" }, commits.Select(c => c.Comment.Trim()));
                    Assert.All(commits, c => Assert.Equal("PROG/" + robot + ".mod", c.Files.Keys.Single()));
                }
            }
            finally
            {
                settings.Reload();
                new Config();
                caches.ForEach(c => CacheFactory.Current.DeleteCache(c.CacheId));
                Directory.Delete(plant, true);
            }
        }

    }
}
