using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DRAVEVIO.Robotics.Paint.Logging;
using Xunit;

namespace RobView.Tests
{
    /// <summary>The log (060): messages posted anywhere reach every registered output on the logging thread.</summary>
    public class LoggingTests
    {
        class CollectingLog : Log
        {
            public readonly List<MsgType> Shown = new List<MsgType>();
            public override void Show(List<MsgType> messages)
            {
                lock (Shown) Shown.AddRange(messages);
            }
        }

        static MsgType WaitFor(CollectingLog log, string source)
        {
            for (int i = 0; i < 100; i++)
            {
                lock (log.Shown)
                {
                    var found = log.Shown.FirstOrDefault(m => m.source == source);
                    if (found != null) return found;
                }
                Thread.Sleep(100);
            }
            return null;
        }

        [Fact]
        public void PostedMessagesAreFormattedAndShownByTheOutput()
        {
            var log = new CollectingLog();
            Log.Msg(Log.Severity.Warning, "LoggingTests.Format", "robot {0} is {1}", 3, "down");
            Log.Msg(Log.Severity.Error, "LoggingTests.Verbatim", "bad {placeholder}", 1);

            var formatted = WaitFor(log, "LoggingTests.Format");
            Assert.NotNull(formatted);
            Assert.Equal("robot 3 is down", formatted.message);
            Assert.Equal(Log.Severity.Warning, formatted.severity);
            Assert.Equal("bad {placeholder}", WaitFor(log, "LoggingTests.Verbatim").message);
        }
    }
}
