using System;
using System.Collections.Generic;
using System.Threading;

namespace RobotStudio.Services.RobApi.Internal
{
    /// <summary>
    /// The requests and responses of one connection or client: numbered, traced to the RobApi
    /// log when RobApiSettings.TraceCommands is set, passed to the user callback, and the last
    /// ones kept for error messages (GetLogText).
    /// </summary>
    public partial class RobCommandLogger
    {
        private const int HistoryLength = 20;
        private static int _nextSeqNo;
        private readonly string _name;
        private readonly bool _keepHistory;
        private readonly Queue<string> _history = new Queue<string>();

        public RobCommandLogger(string name, bool keepHistory)
        {
            _name = name;
            _keepHistory = keepHistory;
        }

        /// <summary>
        /// A RobApi1 command.
        /// </summary>
        public class RobLogCommandRequestDataRobApi1
        {
            public RobLogCommandRequestDataRobApi1(string url, string cmd, string prop, string args)
            {
                Url = url;
                Cmd = cmd;
                Prop = prop;
                Args = args;
            }

            public string Url { get; }
            public string Cmd { get; }
            public string Prop { get; }
            public string Args { get; }

            public override string ToString() => $"cmd:{Cmd} url:{Url} prop:{Prop} args:{Helper.HideUserInfo(Prop, Args)}";
        }

        /// <summary>
        /// An RWS request.
        /// </summary>
        public class RobLogCommandRequestRWS
        {
            public RobLogCommandRequestRWS(string method, string url, string payload)
            {
                Method = method;
                Url = url;
                Payload = payload;
            }

            public string Method { get; }
            public string Url { get; }
            public string Payload { get; }

            public override string ToString() => $"{Method} {Url}" + (string.IsNullOrEmpty(Payload) ? "" : " " + Payload);
        }

        /// <summary>
        /// Records a request and returns its sequence number for LogResponse.
        /// </summary>
        public int LogRequest(object request)
        {
            int seqNo = Interlocked.Increment(ref _nextSeqNo);
            Add($"SendCommand [{seqNo}] {request}");
            return seqNo;
        }

        public void LogResponse(int seqNo, RobApiResult result)
        {
            Add($"CommandResponse [{seqNo}] {result}");
        }

        /// <summary>
        /// The last requests and responses, oldest first, one a line.
        /// </summary>
        public string GetLogText()
        {
            lock (_history)
                return string.Join("\r\n", _history);
        }

        private void Add(string text)
        {
            if (RobApiSettings.TraceCommands)
                InternalLoggerHelper.AddToRobApiLog(_name + " " + text);
            if (!_keepHistory)
                return;
            lock (_history)
            {
                _history.Enqueue(text);
                while (_history.Count > HistoryLength)
                    _history.Dequeue();
            }
            LogMessage(text);
        }
    }

    internal static class SynchronizationContextExtensions
    {
        /// <summary>
        /// Posts to the context, or runs at once when there is none.
        /// </summary>
        internal static void TryPost(this SynchronizationContext ctx, SendOrPostCallback callback)
        {
            if (ctx != null)
                ctx.Post(callback, null);
            else
                callback(null);
        }
    }
}
