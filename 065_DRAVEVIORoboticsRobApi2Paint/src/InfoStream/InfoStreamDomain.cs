/*
 * Turns named controller signals into numbered info-stream channels and republishes their samples
 * as .NET events. StartLog first clears every channel on the controller and in the local map. It
 * then defines each motion signal and each I/O signal with a POST, and takes the channel number
 * from the reply's Location header. Last, it subscribes to the info-stream resource. Each callback
 * parses the bracketed samples, tags each one with the signal name and type stored for its
 * channel, estimates a local arrival time and raises InfoStreamData once per sample. The map is
 * filled before the subscription starts, so callbacks can find the channels defined in that run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.Robotics.RobApi2.Parser;

namespace DRAVEVIO.Robotics.RobApi2.Paint.InfoStream
{
    /// <summary>
    /// Carries one parsed sample to InfoStreamData subscribers; the handler creates one instance
    /// per sample.
    /// </summary>
    public class InfoStreamDataEventArgs : EventArgs
    {
        /// <summary>
        /// Info Stream Data
        /// </summary>
        public RobInfoStreamData RobInfoStreamData { get; set; }

        public InfoStreamDataEventArgs(RobInfoStreamData data)
        {
            this.RobInfoStreamData = data;
        }
    }

    /// <summary>
    /// Holds the channel map for one transport; channels are defined over HTTP and samples arrive
    /// through the transport's subscription mechanism.
    /// </summary>
    public class InfoStreamDomain
    {
        RwsTransport _transport;
        private const string _rw_istream = "/rw/_istream";
        private HttpEventSubscription _callback;
        /// <summary>
        /// Maps each channel number returned by the controller to the signal name and channel type
        /// it was defined for; cleared on each StartLog.
        /// </summary>
        private Dictionary<int, ChannelInfo> _channelInfo = new Dictionary<int, ChannelInfo>();
        /// <summary>
        /// Sent as the latency parameter of every motion-signal channel.
        /// </summary>
        private int buffer = 10;
        private long firstArrival = -1;
        private Dictionary<int, int> clockBuck = new Dictionary<int, int>();

        internal InfoStreamDomain(RwsTransport transport)
        {
            _transport = transport;
        }
        public event EventHandler<InfoStreamDataEventArgs> InfoStreamData;

        /// <summary>
        /// Motion names take the form "unit.axis.signal" and I/O names "name.type.delta". A
        /// definition that fails is skipped silently, because the helpers return -1 and this method
        /// ignores the result.
        /// </summary>
        public async Task StartLog(List<string> moc_signals, List<string> eio_signals = null)
        {
            // Undefines every channel on the controller and drops the earlier subscription, so
            // channel numbers the controller hands out again cannot meet stale map entries.
            await Stop();
            _channelInfo.Clear();

            foreach (var s in moc_signals)
            {
                // Awaited one at a time, so each channel is in the map before the next request is
                // sent.
                await AddMocSignal(s);
            }

            if (eio_signals != null)
            {
                foreach (var s in eio_signals)
                {
                    await AddEioSignal(s);
                }
            }

            await StartLog();
        }

        /// <summary>
        /// Expects "unit.axis.signal" with a 1-based axis. For example, "R1.2.5" posts mech-unit
        /// R1, axis-number 1 and signal-number 5, together with sample-rate 16 and the configured
        /// latency. A name with fewer than three parts throws IndexOutOfRangeException, and a
        /// non-numeric axis throws FormatException.
        /// </summary>
        private async Task<int> AddMocSignal(string signalName)
        {
            int channel = -1;
            
                List<KeyValuePair<string, string>> paramters = new List<KeyValuePair<string, string>>();

                paramters.Add(new KeyValuePair<string, string>("sample-rate", "16"));
                paramters.Add(new KeyValuePair<string, string>("latency", buffer.ToString()));

                var nameParts = signalName.Split('.');
                paramters.Add(new KeyValuePair<string, string>("mech-unit", nameParts[0]));
                // Converted to 0-based before sending, so axis 2 in the name is sent as 1.
                int axis = int.Parse(nameParts[1]) - 1;
                paramters.Add(new KeyValuePair<string, string>("axis-number", axis.ToString()));
                paramters.Add(new KeyValuePair<string, string>("signal-number", nameParts[2]));

                var res = await _transport.PostAsync("/rw/_istream/moc", paramters);
                if (res.IsSuccessStatusCode)
                {
                    var loc = res.LocationHeader();
                    // The channel number is the last path segment of the Location header; a header
                    // ending in "/moc/7" gives channel 7.
                    var clokapnr = loc.Substring(loc.LastIndexOf("/") + 1);
                    channel = Int32.Parse(clokapnr);

                    // Dictionary.Add throws if a channel number is already in the map.
                    _channelInfo.Add(channel, new ChannelInfo() { SignalName = signalName, channelId = channel, channelType = ChannelType.MOC });
                }
            // -1 means the POST failed and nothing was recorded.
            return channel;
        }


        /// <summary>
        /// Expects "name.type.delta"; the three parts go unchanged into signal-name, type and
        /// delta-value, and the channel number is read as in AddMocSignal.
        /// </summary>
        private async Task<int> AddEioSignal(string signalName)
        {
            int channel = -1;

            List<KeyValuePair<string, string>> paramters = new List<KeyValuePair<string, string>>();

            var nameParts = signalName.Split('.');
            paramters.Add(new KeyValuePair<string, string>("signal-name", nameParts[0]));
            paramters.Add(new KeyValuePair<string, string>("type", nameParts[1]));
            paramters.Add(new KeyValuePair<string, string>("delta-value", nameParts[2]));


            var res = await _transport.PostAsync("/rw/_istream/eio", paramters);
            if (res.IsSuccessStatusCode)
            {
                var loc = res.LocationHeader();
                var clokapnr = loc.Substring(loc.LastIndexOf("/") + 1);
                channel = Int32.Parse(clokapnr);

                _channelInfo.Add(channel, new ChannelInfo() { SignalName = signalName, channelId = channel, channelType = ChannelType.EIO });
            }
            return channel;
        }

        private async Task StartLog()
        {
            // From here on, every pushed state for the info-stream resource reaches
            // istreamHandler.
            _callback = new HttpEventSubscription(_rw_istream, new HtmlEventHandler(istreamHandler));
            await _transport.AddSubscription(_callback, new System.Threading.CancellationToken());
        }

         private object lockObject = new object();

        long[] diffBuffer = new long[100];

        private void istreamHandler(Parser.AppState data)
        {
            // Only _websocket_OnMessage stamps arrival ticks; states without them have no arrival
            // time to align with and are ignored.
            if (data.ArrivalTimeTicks == 0)
            {
                return;
            }
            // Whole milliseconds since DateTime's epoch, taken from local DateTime.Now ticks.
            long vTimeMs = data.ArrivalTimeTicks / TimeSpan.TicksPerMillisecond;

            // Serializes callbacks, so samples from one message are all raised before the next
            // message's samples.
            lock (lockObject)
            {
                var state = data.State as ResourceState;
                var istreams = state.GetResourceByTypeName("infostream-ev");
                if (istreams != null)
                {
                    foreach (var istream in istreams)
                    {
                        List<RobInfoStreamData> infoStreamDatas = new List<RobInfoStreamData>();
                        string s = istream.ToString();
                        // Removing "]" and splitting on "[" turns "[100 3 1.5][110 3 1.6]" into an
                        // empty leading part, "100 3 1.5" and "110 3 1.6"; the empty part is
                        // skipped below.
                        foreach (var stream in s.Replace("]", "").Split('['))
                        {
                            if (!string.IsNullOrWhiteSpace(stream))
                            {
                                // Fields are timestamp, channel and value separated by single
                                // spaces; the value is parsed with the invariant culture, so the
                                // decimal separator is a dot.
                                var parts = stream.Split(' ');
                                var infostreamData = new RobInfoStreamData()
                                {
                                    TimeStamp = UInt32.Parse(parts[0]),
                                    Channel = UInt32.Parse(parts[1]),
                                    Value = double.Parse(parts[2], CultureInfo.InvariantCulture)
                                };

                                // Looks the channel up in the map built by StartLog to attach the
                                // signal name and channel type.
                                var info = _channelInfo.Where(x => x.Key == infostreamData.Channel).FirstOrDefault().Value;
                                infostreamData.SignalName = info.SignalName;
                                infostreamData.ChannelType = info.channelType;

                                infoStreamDatas.Add(infostreamData);
                            }
                        }
                        // The newest sample in the resource is treated as arriving at vTimeMs, and
                        // older samples are placed back from it by their timestamp difference.
                        uint dataTimeStam = infoStreamDatas.Last().TimeStamp;
                        foreach (var infostr in infoStreamDatas)
                        {
                            // Example: vTimeMs 1000, newest timestamp 5000 and this timestamp 4990
                            // give 1000 - 10 + 40 = 1030.
                            infostr.ArrTime = vTimeMs - ((dataTimeStam - infostr.TimeStamp))+40;
                            if (InfoStreamData != null)
                                InfoStreamData(this, new InfoStreamDataEventArgs(infostr));
                        }

                    }
                }
            }
        }

       
        /// <summary>
        /// Undefines every channel on the controller and removes the subscription registered by
        /// StartLog; the POST result is not checked.
        /// </summary>
        public async Task Stop()
        {
            List<KeyValuePair<string, string>> paramters = new List<KeyValuePair<string, string>>();
            var res = await _transport.PostAsync("/rw/_istream/undefineall", paramters);

            await _transport.RemoveSubscription(_callback, new System.Threading.CancellationToken());
        }
    }

    public class RobInfoStreamData
    {
        public override string ToString()
        {
            return string.Format("{0}, {1}, {2}, {3}, {4}", TimeStamp, ArrTime, Channel, SignalName, Value);
        }
        /// <summary>
        /// Timestamp on controller in ms (1 ms)
        /// </summary>
        public UInt32 TimeStamp { get; set; }

        /// <summary>
        /// Time in ms when information arrived on PC.
        /// </summary>
        public long ArrTime { get; set; }

        /// <summary>
        /// Channel used when adding data.
        /// </summary>
        public UInt32 Channel { get; set; }
        /// <summary>
        /// Type of the channel.
        /// </summary>
        public ChannelType ChannelType { get; set; }

        /// <summary>
        /// The value. For the Moc signals this will be the in ticks of the motor.
        /// </summary>
        public double Value { get; set; }

        public string SignalName { get; set; }

        /// <summary>
        /// The TimeStamp as Date and Time.
        /// </summary>
        public DateTime TimeStampSynced { get { return ConvertRwInfoSteamToDateTime(this.TimeStamp); } }


        /// <summary>
        /// Places a controller timestamp on the wall clock by comparing it with the current UTC
        /// time expressed in the same 32-bit millisecond count. For example, if now converts to
        /// 1,000,500 and the timestamp is 1,000,000, the offset is -500 and the result is now minus
        /// half a second.
        /// </summary>
        static DateTime ConvertRwInfoSteamToDateTime(uint timestamp)
        {
            DateTime currentTime = DateTime.UtcNow; // Get the current UTC time for reference
            long currentRwInfoSteamTime = ConvertDateTimeToRwInfoStreamMs(currentTime); // Convert current time to RW-info stream representation
            long offsetMilliseconds = timestamp - currentRwInfoSteamTime; // Calculate the offset between the provided timestamp and current time

            // Apply the offset to the current time to obtain the desired DateTime value
            return currentTime.AddMilliseconds(offsetMilliseconds);
        }

        /// <summary>
        /// Unix epoch in UTC, the zero point for ConvertDateTimeToRwInfoStreamMs.
        /// </summary>
        static DateTimeOffset dto = new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero);

        // Function to convert current DateTime to RW stream timestamp in milliseconds
        static UInt32 ConvertDateTimeToRwInfoStreamMs(DateTime dateTime)
        {
            // Milliseconds since the Unix epoch. The cast keeps only the low 32 bits in C#'s
            // default unchecked context, so the value wraps about every 49.7 days.
            return (UInt32)((new DateTimeOffset(dateTime.ToUniversalTime()).Ticks - dto.Ticks) / TimeSpan.TicksPerMillisecond);
        }
    }
}
