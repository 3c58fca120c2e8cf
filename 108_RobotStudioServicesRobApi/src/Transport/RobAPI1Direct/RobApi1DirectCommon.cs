/*
 * Turns the controller's raw byte stream into RobApiMessage objects and supplies the logging
 * helpers used by the direct client. AsyncRobApiStreamReader starts a chain of asynchronous reads;
 * each completed read appends bytes to the ReadStateObject buffer and extracts every complete
 * message from it. Finished messages go into the state object's concurrent queue and its event is
 * set, which wakes the client's receive loop, while end of stream or a read error sets the
 * disconnected flag and signals the same event. Multi-byte fields are read by reversing their
 * bytes before BitConverter, so they decode as big-endian on a little-endian host.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.Transport.RobAPI1Direct
{
    internal static class RobApi1DirectCommon
    {
        /// <summary>
        /// Trace lines are written only when RobApiSettings.TraceTraffic is on; the other levels
        /// are always logged.
        /// </summary>
        internal static void LogTrace(string text, string address = "")
        {
            if (RobApiSettings.TraceTraffic)
            {
                // A non-empty address gives "RobAPI1Direct: host:port, TRACE: text"; an empty one
                // drops the prefix and its comma.
                address = String.IsNullOrEmpty(address) ? "" : address + ", ";
                InternalLoggerHelper.AddToRobApiLog($"RobAPI1Direct: {address}TRACE: {text}");
            }
        }

        internal static void LogInfo(string text, string address = "")
        {
            address = String.IsNullOrEmpty(address) ? "" : address + ", ";
            InternalLoggerHelper.AddToRobApiLog($"RobAPI1Direct: {address}INFO: {text}");
        }

        internal static void LogError(string text, string address = "")
        {
            address = String.IsNullOrEmpty(address) ? "" : address + ", ";
            InternalLoggerHelper.AddToRobApiLog($"RobAPI1Direct: {address}ERROR: {text}");
        }

        internal static void LogWarning(string text, string address = "")
        {
            address = String.IsNullOrEmpty(address) ? "" : address + ", ";
            InternalLoggerHelper.AddToRobApiLog($"RobAPI1Direct: {address}WARNING: {text}");
        }
    }

    // State object for reading client data asynchronously  
    public class ReadStateObject
    {
        // Client stream.
        public Stream stream = null;
        // Size of receive buffer.  
        public const int rcvBufferSize = 2048;
        // Receive buffer.  
        public byte[] rcvBuffer = new byte[2048];
        // Received data.  
        public byte[] response = new byte[] { };//data.reponse have data from the response
        //New message or message with data
        public bool header = true;
        /// <summary>
        /// Written by the read callbacks on I/O threads and drained by the client's receive loop,
        /// hence a concurrent queue.
        /// </summary>
        public ConcurrentQueue<RobApiMessage> robapiMessages = new ConcurrentQueue<RobApiMessage>();
        /// <summary>
        /// Manual-reset, so it stays set until the receive loop resets it after waking.
        /// </summary>
        public ManualResetEvent signal = new ManualResetEvent(false);
        /// <summary>
        /// Set by the reader on end of stream or a read error; the receive loop checks it after
        /// each wake.
        /// </summary>
        public bool disconnected = false;
        /// <summary>
        /// Header of the message being assembled; meaningful only while header is true.
        /// </summary>
        public RLMHeader rlm;
    }

    /// <summary>
    /// Reassembles messages from arbitrary read chunks: one read may hold part of a message,
    /// exactly one, or several.
    /// </summary>
    public class AsyncRobApiStreamReader
    {
        /// <summary>
        /// Byte length of the RLM header; the RAM header starts at this offset.
        /// </summary>
        private const int _RLMHdrSize = 12;

        /// <summary>
        /// Returns first followed by the first slen bytes of second, e.g. 10 leftover bytes plus a
        /// full 2048-byte read give 2058 bytes.
        /// </summary>
        private byte[] Combine(byte[] first, byte[] second, int slen)
        {
            var bytes = new byte[first.Length + slen];
            Buffer.BlockCopy(first, 0, bytes, 0, first.Length);
            Buffer.BlockCopy(second, 0, bytes, first.Length, slen);
            return bytes;
        }

        /// <summary>
        /// Resets the header and disconnected flags and starts the read chain; a failure to start
        /// is reported the same way as a disconnect.
        /// </summary>
        public void Receive(Stream stream, ReadStateObject state)
        {
            //Used in EnqueueCompleteMessage. It's set into true when the first packet of Rlm is received
            try
            {
                state.stream = stream;
                state.header = false; ;
                state.disconnected = false;

                // Start the first async read
                stream.BeginRead(state.rcvBuffer, 0, ReadStateObject.rcvBufferSize,
                    new AsyncCallback(ReceiveCallback), state);
            }
            catch (Exception ex)
            {
                InternalLoggerHelper.AddToRobApiLog($"RobApi1Direct: Exception {ex.Message}");
                state.disconnected = true;
                state.signal.Set();  // kick the main loop
            }
        }

        private void EnqueueCompleteMessage(ReadStateObject state)
        {
            // The RLM header is parsed only when more than 12 bytes are buffered; with exactly 12
            // it waits for the next read.
            if (!state.header && state.response.Length > _RLMHdrSize)
            {
                state.rlm = ReadRLMHeader(state.response);
                state.header = true;
            }

            //Start enqueue messages after RLM part of protocol has been readed
            if (state.header && state.response.Length >= state.rlm.RLMLength)
            {
                // RLMLength counts the whole message, headers included, since leftover bytes below
                // are cut at that offset.
                var ram = ReadRAMHeader(state.response);

                // offset starts at the first RAD, past the 12-byte RLM header and the RAM header
                // whose size is read from byte 12.
                var offset = _RLMHdrSize + ram.RAMHdrSize;
                var radMsg = new byte[state.rlm.RLMLength - offset];
                byte padding = 0;
                //Possibly more than one couplings into the same packet
                RAD rad = null;
                List<RAD> rads = new List<RAD> { };

                for (int i = 0; i < ram.RAMNoOfRad; i++)
                {
                    // Each pass copies from the current offset to the message end into radMsg, so
                    // ReadRAD always finds its RAD at index 0.
                    Buffer.BlockCopy(state.response, offset, radMsg, 0, (int)(state.rlm.RLMLength - offset));
                    rad = ReadRAD(radMsg, ref padding);
                    rads.Add(rad);
                    // The next RAD starts after this one and its padding, e.g. RADLength 30 with
                    // padding 2 moves offset from 36 to 68.
                    offset += rad.RADLength + padding;
                }
                //If remaining bytes in rcvBuffer > than expected in message length
                if (state.response.Length > state.rlm.RLMLength)
                {
                    // Bytes beyond RLMLength belong to the next message and are kept: a 150-byte
                    // buffer with RLMLength 100 leaves 50 bytes.
                    byte[] buffer = new byte[state.response.Length - state.rlm.RLMLength];
                    Buffer.BlockCopy(state.response, (int)state.rlm.RLMLength, buffer, 0, (int)(state.response.Length - state.rlm.RLMLength));
                    state.response = buffer;
                }
                else
                    state.response = new byte[] { };

                //Queue Robapi message with one coupling per message
                //one message can have more than one coupling inside as messages arrive in different packets with same transaction number
                RobApiMessage robapiMessage = RobApiMessageFactory.Create(state.rlm, ram, rads);
                state.robapiMessages.Enqueue(robapiMessage);
                // The next call parses a fresh RLM header from the leftover bytes.
                state.header = false;//Set new message
                state.signal.Set();
                // Handles several messages arriving in one read; a leftover of 12 bytes or fewer
                // waits for more data.
                if (state.response.Length > _RLMHdrSize)
                {
                    EnqueueCompleteMessage(state); //Recursive to manage multiple RLM messages inside same package
                }
            }
        }

        private void ReceiveCallback(IAsyncResult ar)
        {
            // Callbacks never overlap because each starts the next read only after parsing its
            // chunk, so the buffer and header fields are touched by one callback at a time.
            ReadStateObject state = (ReadStateObject)ar.AsyncState;
            Stream stream = state.stream;
            try
            {
                // EndRead returns 0 only at end of stream, which is taken as the peer closing the
                // connection.
                int numBytes = stream.EndRead(ar);

                //There were no more bytes to read - connection has been closed - exit thread
                if (numBytes == 0)
                {
                    stream.Close();
                    state.disconnected = true;
                    state.signal.Set();    // Wake up the RunReceiveLoop to detect disconnection
                    return;
                }

                //New message or message with data
                state.response = Combine(state.response, state.rcvBuffer, numBytes);
                //Enqueue robapiMessages
                EnqueueCompleteMessage(state);
                // Start another async read for more data
                stream.BeginRead(state.rcvBuffer, 0, ReadStateObject.rcvBufferSize,
                    new AsyncCallback(ReceiveCallback), state);
            }
            catch (Exception exc)
            {
                // Any read or parse error closes the stream and signals a disconnect; the client's
                // loop then fails its pending requests.
                stream.Close();
                InternalLoggerHelper.AddToRobApiLog($"RobApi1Direct: Exception {exc.Message}");
                state.disconnected = true;
                state.signal.Set();  // Wake up the RunReceiveLoop to detect disconnection
            }
            return;
        }

        #region Read of different headers and data of the protocol
        /// <summary>
        /// Layout: byte 2 version, 3 header size, 4-7 length, 8-9 transaction number, 10 service,
        /// 11 reserved; the start marker is set here, not read from bytes 0-1.
        /// </summary>
        private RLMHeader ReadRLMHeader(byte[] msg)
        {
            RLMHeader rlm = new RLMHeader();
            rlm.RLMHdrStart = 0xA1A2;
            rlm.RLMVersion = msg[2];
            rlm.RLMHdrSize = msg[3];//Size of the rlm header should be also RLMHeaderSize

            //Data conversions (reverse of the protocol)
            byte[] rlmlen = new byte[] { msg[7], msg[6], msg[5], msg[4] };
            // Bytes 00 00 01 2C at positions 4 to 7 give RLMLength 300.
            rlm.RLMLength = BitConverter.ToUInt32(rlmlen, 0);

            byte[] tranno = new byte[] { msg[9], msg[8] };
            rlm.RLMTransactNo = BitConverter.ToUInt16(tranno, 0);
            rlm.RLMService = (RLMService)(msg[10]);
            rlm.RLMReserved = msg[11];
            return rlm;
        }

        /// <summary>
        /// Reads the RAM header at offset 12: size, reserved, cause, RAD count, then two 4-byte
        /// control words at 16 and 20.
        /// </summary>
        private RAMHeader ReadRAMHeader(byte[] msg)
        {
            RAMHeader ram = new RAMHeader();
            ram.RAMHdrSize = msg[_RLMHdrSize];
            ram.RAMReserved = msg[13];
            ram.RAMCauseOfTrans = (RAMCauseOfTransmission)msg[14];
            ram.RAMNoOfRad = msg[15];

            byte[] control1 = new byte[] { msg[19], msg[18], msg[17], msg[16] };
            ram.RAMControl1 = BitConverter.ToUInt32(control1, 0);

            // The same array is reused for the second control word.
            control1[0] = msg[23];
            control1[1] = msg[22];
            control1[2] = msg[21];
            control1[3] = msg[20];
            ram.RAMControl2 = BitConverter.ToUInt32(control1, 0);

            return ram;
        }

        /// <summary>
        /// Expects msg to start at a RAD; byte 2 holds header size (top 5 bits) and padding (low 3
        /// bits), byte 3 holds format (bits 1-5) and encoding (bits 6-7).
        /// </summary>
        private RAD ReadRAD(byte[] msg, ref byte padding)
        {
            RAD rad = new RAD();
            byte[] radlength = new byte[] { msg[1], msg[0] };
            rad.RADLength = BitConverter.ToUInt16(radlength, 0);

            byte hdrdata1 = msg[2];
            // E.g. byte 0x22 gives header size 4 and padding 2.
            rad.RADHdrSize = (byte)((hdrdata1 >> 3) & 0x1F);
            padding = (byte)(hdrdata1 & 0x7);

            byte hdrdata2 = msg[3];
            rad.RADFormatType = (RADFormatType)((hdrdata2 >> 1) & 0x1F);
            rad.RADEncoding = (RADEncodingType)((hdrdata2 >> 6) & 0x3);
            // Only format types 1, 2 and 4 set Data here.
            switch (rad.RADFormatType)
            {
                case RADFormatType.FormatType_1:
                    rad.Data = new byte[rad.RADLength - rad.RADHdrSize];
                    // Format 1: payload follows the 4-byte RAD header directly.
                    Buffer.BlockCopy(msg, 4, rad.Data, 0, (int)(rad.RADLength - rad.RADHdrSize));
                    break;
                case RADFormatType.FormatType_2:
                    // Format 2: a 4-byte response status, then payload from byte 8.
                    byte[] resStatus = new byte[] { msg[7], msg[6], msg[5], msg[4] };
                    rad.ResponseStatus = BitConverter.ToInt32(resStatus, 0);
                    rad.Data = new byte[rad.RADLength - rad.RADHdrSize - 4];
                    Buffer.BlockCopy(msg, 8, rad.Data, 0, (int)(rad.RADLength - rad.RADHdrSize - 4));
                    break;
                case RADFormatType.FormatType_4:
                    // Format 4: status, event id and two time words fill bytes 4 to 19, so the
                    // payload starts at 20 and is 16 bytes shorter.
                    byte[] evState = new byte[] { msg[7], msg[6], msg[5], msg[4] };
                    rad.EventStatus = BitConverter.ToInt32(evState, 0);

                    byte[] evId = new byte[] { msg[11], msg[10], msg[9], msg[8] };
                    rad.EventId = BitConverter.ToInt32(evId, 0);

                    var lowBytes = new byte[] { msg[15], msg[14], msg[13], msg[12] };
                    var highBytes = new byte[] { msg[19], msg[18], msg[17], msg[16] };

                    // Each 4-byte time word is reversed, then low and high are joined low first
                    // into an 8-byte tick count before the year offset is added.
                    var time = new DateTime(BitConverter.ToInt64(lowBytes.Concat(highBytes).ToArray(), 0)).AddYears(1600);
                    rad.EventTime = time;

                    rad.Data = new byte[rad.RADLength - rad.RADHdrSize - 16];
                    Buffer.BlockCopy(msg, 20, rad.Data, 0, (int)(rad.RADLength - rad.RADHdrSize - 16));
                    break;
            }
            return rad;
        }
        #endregion Read of different headers
    }
}
