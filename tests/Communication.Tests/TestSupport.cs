using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using Moq;
using Xunit;

// The replica factory, the cache factory, the RobICI transport and the discovery ports are
// process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Communication.Tests
{
    /// <summary>A fresh folder under the temp folder, removed afterwards.</summary>
    sealed class TempDir : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "commtest-" + Guid.NewGuid().ToString("N"));

        public TempDir()
        {
            Directory.CreateDirectory(Path);
        }

        public string this[string relative] => System.IO.Path.Combine(Path, relative.TrimStart('/'));

        public void Dispose()
        {
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }

    static class Text
    {
        public static Stream Of(string text) => new MemoryStream(Encoding.UTF8.GetBytes(text));
    }

    static class Wait
    {
        public static void Until(Func<bool> condition, int seconds = 20)
        {
            for (int i = 0; i < seconds * 10 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(condition());
        }
    }

    /// <summary>
    /// The host the program sets as RobView.API, with an empty plant structure (the replica's
    /// temp storage waits for it).
    /// </summary>
    static class Host
    {
        private static readonly object _lock = new object();

        public static void Set()
        {
            lock (_lock)
            {
                if (RobView.API != null) return;
                var plant = new Mock<IPlantStructure>();
                plant.Setup(p => p.GetAllElements<IMachine>()).Returns(new List<IMachine>());
                var host = new Mock<IRobView>();
                host.Setup(h => h.PlantStructure).Returns(plant.Object);
                RobView.API = host.Object;
            }
        }
    }
}
