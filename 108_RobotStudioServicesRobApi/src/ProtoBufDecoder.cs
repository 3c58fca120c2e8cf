/*
 * Turns a binary stream message into a lazy sequence of timestamped samples. ParseMessage checks
 * for an ASCII "protobuf" tag, skips four bytes, then reads type-length-value records until an end
 * marker. Each record's payload is parsed as a Logsrv float, int or string message, and the
 * matching CreateInfoStreamData overload expands it into one item per sample. GetBinaryUnpacker
 * hands out ParseMessage as a delegate bound to a fresh instance.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using RobotStudio.Services.RobApi.Logsrv;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Runtime.CompilerServices;

namespace RobotStudio.Services.RobApi
{
    class ProtoBufDecoder
    {
        /// <summary>
        /// Record type codes are read from the first byte of each record; pbEnd is the byte that
        /// ends the record loop.
        /// </summary>
        const byte pbFloat = 1;
        const byte pbInt = 2;
        const byte pbString = 3;
        const byte pbEnd = 100;

        private static readonly byte[] _protobuf = System.Text.Encoding.ASCII.GetBytes("protobuf");

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Func<byte[], IEnumerable<IRobInfoStreamData>> GetBinaryUnpacker() => new ProtoBufDecoder().ParseMessage;

        /// <summary>
        /// Being an iterator, it reads nothing until the result is enumerated, so exceptions from
        /// bad input surface during enumeration rather than at the call.
        /// </summary>
        public IEnumerable<IRobInfoStreamData> ParseMessage(byte[] message)
        {
            if (message.Length == 0)
                yield break;

            int offset = 0;

            // A mismatch in any of the eight tag bytes ends the sequence with no items.
            while (offset < _protobuf.Length)
            {
                if (message[offset] != _protobuf[offset])
                    yield break;

                offset++;
            }

            offset += 4;

            while (message[offset] != pbEnd)
            {
                byte curType = message[offset];

                offset++;

                // The length is two bytes, high byte first: bytes 0x01 0x02 give 256 * 1 + 2 = 258
                // payload bytes.
                ushort length = (ushort)(256 * message[offset] + message[offset + 1]);
                offset += sizeof(ushort);

                byte[] v = new byte[length];

                Buffer.BlockCopy(message, offset, v, 0, length);
                offset += length;


                switch (curType)
                {
                    case pbFloat:
                        foreach (var f in CreateInfoStreamData(LogsrvFloatMsg.Parser.ParseFrom(v)))
                            yield return f;

                        break;

                    case pbInt:
                        foreach (var f in CreateInfoStreamData(LogsrvIntMsg.Parser.ParseFrom(v)))
                            yield return f;

                        break;

                    case pbString:
                        foreach (var f in CreateInfoStreamData(LogsrvStringMsg.Parser.ParseFrom(v)))
                            yield return f;

                        break;

                    // An unknown type code ends enumeration with an exception, but items already
                    // yielded from earlier records have been delivered.
                    default:
                        throw new Exception();
                }
            }
        }

        IEnumerable<IRobInfoStreamData> CreateInfoStreamData(LogsrvFloatMsg logsrvFloatMsg)
        {
            // Zip pairs each sample with the time at the same index and stops at the shorter list,
            // so 5 samples with 3 times yield 3 items.
            return logsrvFloatMsg.Samples.Zip(logsrvFloatMsg.SampleTimes, (s, t) =>
                new RobInfoStreamData<float>()
                {
                    Protocol = RobInfoStreamProtocol.Protobuf,
                    Channel = logsrvFloatMsg.Channel,
                    TimeStamp = t,
                    Value = s
                }
            );
        }
        IEnumerable<IRobInfoStreamData> CreateInfoStreamData(LogsrvIntMsg logsrvIntMsg)
        {
            return logsrvIntMsg.Samples.Zip(logsrvIntMsg.SampleTimes, (s, t) =>
               new RobInfoStreamData<int>()
               {
                   Protocol = RobInfoStreamProtocol.Protobuf,
                   Channel = logsrvIntMsg.Channel,
                   TimeStamp = t,
                   Value = s
               }
            );
        }
        IEnumerable<IRobInfoStreamData> CreateInfoStreamData(LogsrvStringMsg logsrvStringMsg)
        {
            return logsrvStringMsg.Strings.Zip(logsrvStringMsg.SampleTimes, (s, t) =>
                new RobInfoStreamData<string>()
                {
                    Protocol = RobInfoStreamProtocol.Protobuf,
                    Channel = logsrvStringMsg.Channel,
                    TimeStamp = t,
                    Value = s
                }
            );
        }

    }
}
