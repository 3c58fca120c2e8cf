using System;
using System.IO;
using System.Threading;
using DRAVEVIO.Robotics.Paint.Logging.Log4Net;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PluginApi.Tests
{
    /// <summary>The logger: internal messages reach the log file, operator messages reach the host.</summary>
    public class LoggerTests
    {
        static string ReadShared(string path)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        [Fact]
        public void InternalMessagesAreWrittenToTheInternalLogFile()
        {
            string marker = Guid.NewGuid().ToString("N");
            Logger.Internal.LogWarningMessage("LoggerTests", "pressure {0} too low ({1})", 3, marker);

            string file = Log4NetLog.Current.FileName;
            string text = "";
            for (int i = 0; i < 100 && !text.Contains(marker); i++)
            {
                Thread.Sleep(100);
                if (File.Exists(file)) text = ReadShared(file);
            }
            string line = Array.Find(text.Split('\n'), l => l.Contains(marker));
            Assert.NotNull(line);
            Assert.Contains("WARN", line);
            Assert.Contains("[LoggerTests] pressure 3 too low", line);
        }

        [Fact]
        public void OperatorMessagesGoToTheHostAndAreDroppedWithoutOne()
        {
            Logger.Operator.LogErrorMessage("Pump", "no host yet");

            var host = new TestHost();
            RobView.API = host;
            try
            {
                Logger.Operator.LogErrorMessage("Pump", "Pump {0} stopped", 2);
                Logger.Operator.LogInformationMessage(true, "Pump", "started");
            }
            finally
            {
                RobView.API = null;
            }

            Assert.Equal(2, host.OperatorMessages.Count);
            Assert.Equal(new object[] { false, Severity.Error, "Pump", "Pump 2 stopped" }, host.OperatorMessages[0]);
            Assert.Equal(new object[] { true, Severity.Info, "Pump", "started" }, host.OperatorMessages[1]);
        }
    }
}
