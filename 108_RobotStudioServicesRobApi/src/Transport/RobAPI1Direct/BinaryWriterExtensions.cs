/*
 * Turns a message into its wire bytes in this order: the RLM header, the RAM header, each RAD in
 * list order, then one trailing 0xDE byte. The message is built in a MemoryStream first, so the
 * target writer receives it in a single Write call. Fields wider than one byte go through WriteBE
 * and come out big-endian; single-byte fields are written as they are.
 */
namespace RobotStudio.Services.RobApi.Transport.RobAPI1Direct
{
    using RobotStudio.Services.RobApi.Internal;

    using System;
    using System.IO;

    /// <summary>
    /// Helper class for converting/writing a RobAPIMessage to binary
    /// </summary>
    public static class BinaryWriterExtensions
    {
        public static void Write(this BinaryWriter writer, RobApiMessage message)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter binaryWriter = new BinaryWriter(ms))
                {
                    if (RobApiSettings.TraceTraffic)
                    {
                        InternalLoggerHelper.AddToRobApiLog("RobAPI1Direct: Writing: " + message.ToString());
                    }
                    binaryWriter.Write(message.Rlm);
                    binaryWriter.Write(message.Ram);
                    for (int i = 0; i < message.Rads.Count; i++)
                    {
                        binaryWriter.Write(message.Rads[i]);
                    }

                    // This trailing byte is the one counted by the +1 in FillRLM's RLMLength.
                    binaryWriter.Write((byte)0xDE);

                    writer.Write(ms.ToArray());
                }
            }
        }

        /// <summary>
        /// Writes 2+1+1+4+2+1+1 = 12 bytes, which matches the RLMHdrSize of 12 that FillRLM sets.
        /// </summary>
        private static void Write(this BinaryWriter writer, RLMHeader rlm)
        {
            writer.WriteBE(rlm.RLMHdrStart);
            writer.Write(rlm.RLMVersion);
            writer.Write(rlm.RLMHdrSize);
            writer.WriteBE(rlm.RLMLength);
            writer.WriteBE(rlm.RLMTransactNo);
            writer.Write((byte)rlm.RLMService);
            writer.Write(rlm.RLMReserved);
        }

        /// <summary>
        /// Writes 1+1+1+1+4+4 = 12 bytes, which matches the RAMHdrSize of 12 that FillRAM sets.
        /// </summary>
        private static void Write(this BinaryWriter writer, RAMHeader ram)
        {
            writer.Write(ram.RAMHdrSize);
            writer.Write(ram.RAMReserved);
            writer.Write((byte)ram.RAMCauseOfTrans);
            writer.Write(ram.RAMNoOfRad);
            writer.WriteBE(ram.RAMControl1);
            writer.WriteBE(ram.RAMControl2);
        }

        private static void Write(this BinaryWriter writer, RAD rad)
        {
            // CreateFromRAD sets this length to the data length plus 4, which covers this 2-byte
            // length and the two header bytes that follow.
            writer.WriteBE(rad.RADLength);

            //Upper 5 bits define size
            //Lower 3 bits reserved
            byte b = (byte)(rad.RADHdrSize << 3);
            // For example, a RADHdrSize of 4 becomes 0x20.
            writer.Write(b);

            //Upper 6 bits define format
            //Lower 2 bits reserved
            b = (byte)((byte)rad.RADFormatType << 1);
            writer.Write(b);

            writer.Write(rad.Data);
        }

        public static void WriteBE(this BinaryWriter writer, ushort value)
        {
            if (BitConverter.IsLittleEndian)
            {
                // BitConverter returns bytes in host order, so they are reversed on little-endian
                // machines; 0x0102 is written as 01 then 02.
                writer.Write(BitConverter.GetBytes(value).Reverse());
            }
            else
            {
                writer.Write(value);
            }
        }

        public static void WriteBE(this BinaryWriter writer, uint value)
        {
            if (BitConverter.IsLittleEndian)
            {
                writer.Write(BitConverter.GetBytes(value).Reverse());
            }
            else
            {
                writer.Write(value);
            }
        }
    }
}
