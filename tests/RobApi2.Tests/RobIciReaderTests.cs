using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RobApi2.Tests
{
    public partial class RobIciTests
    {
        [Fact]
        public void ReadReplyQueuedBehindANotificationIsNotLost()
        {
            using (var connection = Connect())
            using (var writer = Connect())
            {
                var flow = connection.Signals.GetSignals().First();
                var pressure = connection.Signals.GetSignals().Last();
                var held = new ManualResetEventSlim();
                var values = new BlockingCollection<object>();
                // The first change notice holds the connection's reader, so what the node sends
                // meanwhile (a change notice, then the read's reply) arrives in one receive.
                flow.Changed += (s, e) =>
                {
                    values.Add(e.Value);
                    if (!held.IsSet)
                    {
                        held.Set();
                        Thread.Sleep(600);
                    }
                };
                Assert.True(held.Wait(10000));
                writer.Signals.GetSignals().First().Value = 7.5;
                Thread.Sleep(300);

                Assert.Equal(300L, pressure.Value);
                object value;
                do
                {
                    Assert.True(values.TryTake(out value, 10000));
                }
                while (!value.Equals(7.5));
            }
        }

        [Fact]
        public void RepliesWithMultiByteCharactersAreReadWhole()
        {
            using (var connection = Connect())
            {
                Assert.Equal("Kabine-ü€", connection.ConfigDomain.SetHostname("Kabine-ü€"));
                Assert.Equal("Kabine-ü€", connection.ConfigDomain.GetHostname());
            }
        }

        /// <summary>Keeps the parameters of each request the client writes.</summary>
        private class SentParameters : JsonConverter
        {
            public readonly ConcurrentQueue<JObject> Sent = new ConcurrentQueue<JObject>();
            public override bool CanRead => false;
            public override bool CanConvert(Type objectType) => objectType == typeof(JObject);
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) => null;

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                Sent.Enqueue((JObject)value);
                ((JObject)value).WriteTo(writer);
            }
        }

        [Fact]
        public void ReadsAndWritesCarryTheHandleOnlyOnceTheSignalHasOne()
        {
            var spy = new SentParameters();
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings { Converters = { spy } };
            try
            {
                using (var connection = Connect())
                {
                    var enable = connection.Signals.GetSignals().ToList()[1];
                    enable.Value = true;
                    Assert.Equal(true, enable.Value);
                    enable.Changed += (s, e) => { };
                    enable.Value = false;
                }
                var sent = spy.Sent.Where(p => (string)p["path"] == "dev:1/enable").ToList();
                // Write, read and subscribe go without a handle; the write after subscribing names it.
                Assert.Equal(new[] { false, false, false, true }, sent.Select(p => p.ContainsKey("handle")));
                Assert.Equal(2, (int)sent.Last()["handle"]);
            }
            finally
            {
                JsonConvert.DefaultSettings = null;
            }
        }
    }
}
