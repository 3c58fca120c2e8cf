/*
 * Wraps the controller event log endpoints under /rw/elog: clearing logs, counting events, listing
 * domains, reading messages and subscribing to new ones. GetMessages turns each response item into
 * a RobEventLogMessage by splitting the numeric code into domain and number and parsing the
 * timestamp, sequence number, type and arguments. Subscribe watches domain 0 and passes on only
 * the sequence number of each new event.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RWS
{
    internal class RobEventLogRWS : IRobEventLog
    {
        RobControllerConnectionRWS _conn;

        public RobEventLogRWS(RobControllerConnectionRWS conn)
        {
            _conn = conn;
        }

        public async Task ClearAllLogs()
        {
            await _conn.RwsClient.PostAsync("/rw/elog/clearall").ConfigureAwait(false);
        }

        public Task ClearLog(int elogDomain)
        {
            return _conn.RwsClient.PostAsync($"/rw/elog/{elogDomain}/clear");
        }

        public async Task<int> GetEventCount(int elogDomain)
        {
            var response = await _conn.RwsClient.GetSingleAsync($"/rw/elog/{elogDomain}?resource=info").ConfigureAwait(false);

            // The count is trimmed before parsing, and int.Parse throws if the field is missing or
            // not numeric.
            return int.Parse(response["numevts"].Trim());
        }

        public async Task<RobEventLogMessage[]> GetMessages(int elogDomain, uint startSeqNo = 0, int maxMessages = -1)
        {
            // Messages are asked for in FIFO order starting at startSeqNo + 1, so the default 0
            // starts at sequence number 1 and a caller can pass the last number it saw to get only
            // newer messages.
            var response = await _conn.RwsClient.GetAsync($"/rw/elog/{elogDomain}?order=fifo&elogseqnum={startSeqNo + 1}").ConfigureAwait(false);

            // A negative maxMessages means no limit; otherwise the count is capped by the number
            // of items returned.
            int numMessages = maxMessages < 0 ? response.Items.Count : Math.Min(maxMessages, response.Items.Count);
            var retval = new System.Collections.Generic.List<RobEventLogMessage>(numMessages);
            for (int j = 0; j < numMessages; j++)
            {
                var item = response.Items[j];
                var m = new RobEventLogMessage();
                int code = int.Parse(item["code"]);
                // The code holds both parts. For example, code 10012 gives Domain 1 (10012 /
                // 10000) and Number 12 (10012 - 10000).
                m.Domain = code / 10000;
                m.Number = code - m.Domain * 10000;
                m.TimeStamp = DateTime.Parse(item["tstamp"]);
                // The sequence number is the last non-empty segment of the item title.
                m.SeqNo = uint.Parse(item.Title.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Last());
                // Message types other than "1", "2" and "3" leave Type at its default value.
                switch (item["msgtype"])
                {
                    case "1":
                        m.Type = RobEventLogMessageType.StateChange;
                        break;
                    case "2":
                        m.Type = RobEventLogMessageType.Warning;
                        break;
                    case "3":
                        m.Type = RobEventLogMessageType.Error;
                        break;
                }

                string[] arguments = null;
                // Arguments are read from fields "arg1" to "argN"; when argc is 0, Arguments stays
                // null rather than an empty array.
                int argc = int.Parse(item["argc"]);
                if (argc > 0)
                {
                    arguments = Enumerable.Range(1, argc).Select(i => item[$"arg{i}"]).ToArray();
                }
                m.Arguments = arguments;

                retval.Add(m);
            }

            return retval.ToArray();
        }

        public Task<uint> Subscribe(Action<uint> callback)
        {
            return _conn.Subscribe("/rw/elog/0", item =>
            {
                // The callback gets only the parsed "seqnum", so a subscriber has to call
                // GetMessages to read the event itself.
                callback(uint.Parse(item["seqnum"]));
            }
            );
        }

        public async Task<int[]> GetDomainIds()
        {
            var response = await _conn.RwsClient.GetAsync("/rw/elog").ConfigureAwait(false);
            return response.Items.Select(item => int.Parse(item.Title)).ToArray();
        }
    }
}
