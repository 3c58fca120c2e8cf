using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository;

namespace DRAVEVIO.Robotics.Paint.Logging.Log4Net
{
    /// <summary>
    /// The internal log file: an output of the log chain that writes every message to a rolling
    /// file through log4net. <see cref="Start()"/> creates the one instance.
    /// </summary>
    public class Log4NetLog : Log
    {
        private const string REPOSITORY = "DRAVEVIO.Robotics.Paint.Logging";

        private static readonly object _lock = new object();
        private static Log4NetLog _current;

        private readonly ILoggerRepository _repository;

        private Log4NetLog(string fileName)
        {
            FileName = fileName;
            _repository = LogManager.CreateRepository(REPOSITORY + "." + Guid.NewGuid().ToString("N"));

            var layout = new PatternLayout("%date{yyyy-MM-dd HH:mm:ss,fff} %-5level [%logger] %message%newline");
            layout.ActivateOptions();

            var appender = new RollingFileAppender
            {
                File = fileName,
                AppendToFile = true,
                RollingStyle = RollingFileAppender.RollingMode.Size,
                MaxSizeRollBackups = 5,
                MaximumFileSize = "10MB",
                StaticLogFileName = true,
                LockingModel = new FileAppender.MinimalLock(),
                Layout = layout
            };
            appender.ActivateOptions();
            log4net.Config.BasicConfigurator.Configure(_repository, appender);
        }

        /// <summary>The file the messages are written to.</summary>
        public string FileName { get; private set; }

        /// <summary>The running file log, or null before <see cref="Start()"/>.</summary>
        public static Log4NetLog Current
        {
            get { return _current; }
        }

        /// <summary>
        /// Starts the internal log file "Log/Internal.log" beside the program, once.
        /// </summary>
        public static Log4NetLog Start()
        {
            return Start(Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log"), "Internal.log"));
        }

        /// <summary>
        /// Starts the internal log file at <paramref name="fileName"/>; a later call returns the
        /// log already running.
        /// </summary>
        public static Log4NetLog Start(string fileName)
        {
            lock (_lock)
            {
                if (_current == null)
                {
                    _current = new Log4NetLog(fileName);
                }
                return _current;
            }
        }

        /// <summary>
        /// Runs on the log task; a failure is swallowed, since an exception here would end the
        /// log task for every output.
        /// </summary>
        public override void Show(List<MsgType> messages)
        {
            // The chain links this output in the base constructor, before the repository is set.
            if (_repository == null)
            {
                return;
            }
            foreach (MsgType msg in messages)
            {
                try
                {
                    var data = new LoggingEventData
                    {
                        TimeStampUtc = msg.timestamp.ToUniversalTime(),
                        Level = ToLevel(msg.severity),
                        LoggerName = string.IsNullOrEmpty(msg.source) ? "RobView" : msg.source,
                        Message = msg.message
                    };
                    _repository.Log(new LoggingEvent(data));
                }
                catch (Exception)
                {
                }
            }
        }

        private static Level ToLevel(Severity severity)
        {
            switch (severity)
            {
                case Severity.Error:
                    return Level.Error;
                case Severity.Warning:
                    return Level.Warn;
                case Severity.Debug:
                    return Level.Debug;
                default:
                    return Level.Info;
            }
        }
    }
}
