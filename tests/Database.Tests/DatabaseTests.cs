using System;
using System.Collections.Generic;
using System.Data;
using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.RobView.Database;
using DRAVEVIO.Robotics.Paint.RobView.Database.ChangeLog;
using DRAVEVIO.Robotics.Paint.RobView.Database.ErrorLog;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Histogram;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog;
using Xunit;
using ApiSeverity = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity;

namespace Database.Tests
{
    /// <summary>
    /// No SQL Server runs here: these tests run what the database jobs do before and after the
    /// server (settings, broker checks, row and body mapping, histogram levels, sample sets).
    /// </summary>
    public class DatabaseTests
    {
        internal class ControllerMessage : IElogMessage
        {
            public string Source { get; set; }
            public ApiSeverity Severity { get; set; }
            public string Body { get; set; }
            public string Title { get; set; }
            public string Description { get; set; }
            public string Consequences { get; set; }
            public string Actions { get; set; }
            public DateTime TimeStamp { get; set; }
            public Category Category { get; set; }
            public string Number { get; set; }
            public string Causes { get; set; }
        }

        internal static ControllerMessage Message(DateTime timeStamp)
        {
            return new ControllerMessage
            {
                Source = "Robot1", Severity = ApiSeverity.Error, Title = "Motor on lost", Description = "The motors were switched off.",
                Consequences = "Program stops.", Actions = "Press motors on.", Causes = "Stop input.",
                TimeStamp = timeStamp, Category = Category.Motion, Number = "50204"
            };
        }

        // Event log job: a controller message becomes the row the event view reads back.
        [Fact]
        public void EventLog_ControllerMessageBecomesRowWithReadableBody()
        {
            DateTime time = new DateTime(2024, 5, 6, 7, 8, 9);
            LoggerEventLogMessage row = new LoggerEventLogMessage(Message(time));

            Assert.Equal(time, row.TimeStamp);
            Assert.Equal("Robot1", row.Source);
            Assert.Equal(50204, row.Number);
            Assert.Equal((int)Category.Motion, row.Category);
            Assert.Equal((int)ApiSeverity.Error, row.Severity);
            Assert.Equal("The motors were switched off.", row.Description);
        }

        // Rule: a live message more than the allowed offset away from this computer's clock is flagged.
        [Fact]
        public void EventLog_LiveMessageClockOffsetIsChecked()
        {
            var handler = new EventLogMessageTimeOffsetHandler();
            Assert.True(handler.Check(new LoggerEventLogMessage(Message(DateTime.Now))));
            Assert.False(handler.Check(new LoggerEventLogMessage(Message(DateTime.Now.AddMinutes(10)))));
            Assert.False(handler.Check(new LoggerEventLogMessage(Message(DateTime.Now.AddMinutes(-10)))));
        }

        // Histogram job: the drill-down level follows what the collection was asked for.
        [Fact]
        public void Histogram_ResolutionFollowsTheSelectedPeriod()
        {
            Assert.Equal(HistogramResolution.Month, new HistogramDataCollection(2024).GetDataResolution());
            Assert.Equal(HistogramResolution.Day, new HistogramDataCollection(2024, Month.February).GetDataResolution());
            Assert.Equal(HistogramResolution.Hour, new HistogramDataCollection(2024, Month.February, 29).GetDataResolution());
            Assert.Equal(HistogramResolution.Minute, new HistogramDataCollection(2024, Month.February, 29, 13).GetDataResolution());
        }

        // Signal log job: samples wait in the set SaveTDS bulk-copies, one value per signal and time.
        [Fact]
        public void SignalLog_SampleSetHoldsOneValuePerSignalAndTime()
        {
            var tds = new SignalLogTDS();
            tds.AnalogValue.AddAnalogValueRow(3, 1000, 1.5);
            tds.DigitalValue.AddDigitalValueRow(3, 1000, true);

            Assert.NotNull(tds.AnalogValue.FindBySignalIdTimestamp(3, 1000));
            Assert.Null(tds.AnalogValue.FindBySignalIdTimestamp(3, 1001));
            Assert.Equal(1, tds.AnalogValue.Count);
            Assert.Equal(new[] { "SignalId", "Timestamp", "Value" }, new[] { tds.AnalogValue.Columns[0].ColumnName, tds.AnalogValue.Columns[1].ColumnName, tds.AnalogValue.Columns[2].ColumnName });
            Assert.Throws<ConstraintException>(() => tds.AnalogValue.AddAnalogValueRow(3, 1000, 2.0));
        }

        // Settings rule: a prefixed key ("rv", "SignalLog") wins over the bare key.
        [Fact]
        public void Settings_PrefixedKeyWinsOverBareKey()
        {
            Assert.Equal("DRAVEVIO_Robotics_Paint_RobView_DB", new InternalDatabaseSettigns("rv").DatabaseName);
            Assert.Equal("SignalLog", new InternalDatabaseSettigns("SignalLog").DatabaseName);
            Assert.Equal("MSSQL$SQLEXPRESS", new InternalDatabaseSettigns("SignalLog").ServiceName);
        }

        // Broker checks without a server: every log reports the error, and the error log sink
        // switches itself off instead of throwing into the logging.
        [Fact]
        public void Brokers_WithoutServer_ReportErrorAndLoggingStaysOff()
        {
            Assert.Equal(DatabaseBrokerStatus.Error, DatabaseBrokerFactory.Current.RobView.GetBrokerStatus());
            Assert.Null(DatabaseBrokerFactory.Current.RobView.ConnectionBroker.GetConnection());
            Assert.Null(DatabaseBrokerFactory.Current.RobView.GetDatabaseStatus());
            Assert.Equal(TableStatus.Error, DatabaseBrokerFactory.Current.RobView.CheckForTable("ErrorLog"));
            Assert.Equal("Unknown", DatabaseBrokerFactory.GetServerVersion());

            Assert.True(ErrorLogBrokerFactory.Current.Error);
            new DatabaseErrorLog(true).Show(new List<MsgType> { new MsgType { message = "m", source = "s", timestamp = DateTime.Now, severity = DRAVEVIO.Robotics.Paint.Logging.Log.Severity.Error } });
            Assert.True(ChangeLogBrokerFactory.Error);
            Assert.True(EventLogBrokerFactory.Current.Error);
        }
    }
}
