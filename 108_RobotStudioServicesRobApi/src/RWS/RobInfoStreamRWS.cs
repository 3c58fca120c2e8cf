/*
 * Controls the controller's information stream through /rw/_istream: connecting, choosing the
 * protocol, defining signal, event and motion streams, starting and stopping, and subscribing to
 * the data. Each Define call posts a definition and takes the new stream id from the response
 * Location. The id and its location are kept in _idToLocation so that UndefineStream can later
 * delete that exact resource. Subscribe registers two decoders, one for text items and one for
 * protobuf byte payloads, and both pass the decoded data to the same callback.
 */
using Google.Protobuf;
using RobotStudio.Services.RobApi.Internal;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RWS
{
    internal class RobInfoStreamRWS : IRobInfoStream
    {
        RobControllerConnectionRWS _conn;
        private const string _url = "/rw/_istream";
        private const string _intUrl = "/rw/_istream";
        /// <summary>
        /// Maps stream ids to the resource location returned when they were defined. Only ids
        /// defined through this instance can be undefined one at a time, and UndefineAll empties
        /// the map.
        /// </summary>
        ConcurrentDictionary<uint, string> _idToLocation = new ConcurrentDictionary<uint, string>();

        public RobInfoStreamRWS(RobControllerConnectionRWS conn)
        {
            _conn = conn;
        }

        public RobControllerConnection Connection { get => _conn; }

        public Task Connect(int timeOut)
        {
            return _conn.RwsClient.PostAsync("/rw/_istream/streamconnect");
        }

        public async Task<uint> DefineEio(string signalName, RobInfoStreamEioSigType signalType, double deltaValue = 0)
        {
            // The invariant culture keeps the '.' decimal separator in delta-value whatever the
            // local culture is.
            string payload = String.Format(CultureInfo.InvariantCulture,
                "signal-name={0}&type={1}&delta-value={2}", signalName, signalType == RobInfoStreamEioSigType.Analog ? "analog" : "digital", deltaValue);
            IRwsResponse response = await _conn.RwsClient.PostAsync("/rw/_istream/eio", payload).ConfigureAwait(false);
            return GetStreamId(response);
        }

        public async Task<uint> DefineEvent(RobInfoStreamEventType type)
        {
            // The event type is sent as the numeric value of the enum.
            IRwsResponse response = await _conn.RwsClient.PostAsync("/rw/_istream/event", "event-type=" + ((int)type).ToString()).ConfigureAwait(false);
            return GetStreamId(response);
        }

        public async Task<uint> DefineMoc(int channel, RobInfoStreamMocSignalType signal, string mechUnit, int axis, int sampleRate, int logPeriod)
        {
            if (_conn.CheckVersion(6, 9, 0))
                sampleRate *= 8; // to be conform with the "sample-rate" parameter for versions below 6.09

            string payload = String.Format("signal-number={0}&mech-unit={1}&axis-number={2}&sample-rate={3}&log-period={4}",
                (int)signal, mechUnit, axis, sampleRate, logPeriod);
            IRwsResponse response = await _conn.RwsClient.PostAsync("/rw/_istream/moc", payload).ConfigureAwait(false);
            return GetStreamId(response);
        }

        public Task<RobInfoStreamDefineMocResult> DefineMoc2(int channel, RobInfoStreamMocSignalType signal, string mechUnit, int axis, int sampleRate, int logPeriod)
        {
            // This is delegated to the RobApi1Connection info stream rather than to an RWS
            // request.
            return _conn.RobApi1Connection.InfoStream.DefineMoc2(channel, signal, mechUnit, axis, sampleRate, logPeriod);
        }

        private uint GetStreamId(IRwsResponse response)
        {
            var location = response.Location;
            // The id is the last segment of Location, so ".../_istream/eio/7" gives 7. The
            // location is stored under that id and replaces any earlier entry with the same id.
            var id = uint.Parse(location.Split(new char[] { '/' }).Last());
            _idToLocation[id]= location;
            return id;
        }

        public Task Disconnect()
        {
            return _conn.RwsClient.PostAsync("/rw/_istream/streamdisconnect");
        }

        public Task Start()
        {
            return _conn.RwsClient.PostAsync("/rw/_istream/startstream");
        }

        public Task Stop()
        {
            return _conn.RwsClient.PostAsync("/rw/_istream/stopstream");
        }

        public Task SetProtocol(RobInfoStreamProtocol protocol)
        {
            // Any protocol other than Protobuf selects "ascii".
            string url = "/rw/_istream/" + (protocol == RobInfoStreamProtocol.Protobuf ? "protobuf" : "ascii");
            return _conn.RwsClient.PutAsync(url);
        }

        public Task<uint> Subscribe(Action<IEnumerable<IRobInfoStreamData>> callback, SynchronizationContext ctx)
        {
            Action<IRwsResponseItem> internalCb = item =>
            {
                // Text payloads come in the item's "stream" field and are decoded by the decoder
                // set in RobApiSetup.
                var data = RobApiSetup.InfoStreamStringDecoder(item["stream"]);
                if (RobApiSettings.TraceInfoStream)
                {
                    foreach (IRobInfoStreamData el in data)
                    {
                        InternalLoggerHelper.AddToRobApiLog($"{_conn.ControllerInfo.Name} InfoStream {el.TimeStamp}/{el.Channel}/{el.ObjValue}");
                    }
                }

                callback(data);
            };

            // Protobuf payloads come as raw bytes and take a separate decoder, but they reach the
            // same callback.
            Action<byte[]> pbCb = data =>
            {
                var items = RobApiSetup.InfoStreamProtobufDecoder(data);
                if (RobApiSettings.TraceInfoStream)
                {
                    foreach (IRobInfoStreamData el in items)
                    {
                        InternalLoggerHelper.AddToRobApiLog($"{_conn.ControllerInfo.Name} InfoStream {el.TimeStamp}/{el.Channel}/{el.ObjValue}");
                    }
                }

                callback(items);
            };

            // The synchronization context is passed to the connection so it can decide where the
            // callbacks run.
            return _conn.Subscribe(_url, internalCb, ctx, pbCallback: pbCb);
        }

        public Task UndefineAll()
        {
            // The local map is cleared before the request is sent, so the ids are forgotten even
            // if the request fails.
            _idToLocation.Clear();
            return _conn.RwsClient.PostAsync("/rw/_istream/undefineall");
        }

        public Task UndefineStream(uint streamId)
        {
            // A stream is deleted through the exact Location it was created at; ids this instance
            // does not know throw ArgumentException synchronously instead of giving a faulted
            // task.
            if (_idToLocation.TryGetValue(streamId, out var location))
            {
                return _conn.RwsClient.DeleteAsync(location);
            }
            else
            {
                throw new ArgumentException("streamId not defined");
            }
        }

        public Task SetLatency(uint latency)
        {
            return _conn.RwsClient.PostAsync("/rw/_istream/latency", "latency=" + latency.ToString());
        }

        public Task DisconnectServer(int clientType)
        {
            return _conn.RwsClient.PostAsync("/rw/_istream/disconnectclient", "client-type=" + clientType.ToString());
        }
    }
}
