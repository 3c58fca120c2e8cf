/*
 * Decodes one framed message from a stream. It skips to the start bytes 161 and 162, then reads
 * two headers, the number of records the second header gives, and bytes up to the trailer 222. The
 * parts then go to the message factory. Multi-byte fields are big-endian and are read through
 * helpers that demand the exact byte count, so a short stream throws; the top-level reader logs
 * that and returns null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RobotStudio.Services.RobApi.Internal;
 
namespace RobotStudio.Services.RobApi.Transport.RobAPI1Direct
{
    public static class BinaryReaderExtensions
    {
        #region Reader methods - RobApi messages
        /// <summary>Read directly from the binary stream and build RobApiMessage.</summary>
        public static RobApiMessage ReadRobApiMessage( this BinaryReader reader )
        {
            // Any exception, including end of stream partway through a message, is logged and
            // becomes a null result; bytes already consumed stay consumed.
            try
            {
                byte srbChar = reader.ReadByte();
                // Skip all values until single RAP Message header (161)
                while (srbChar != 161)
                {
                    srbChar = reader.ReadByte();
                }
                
                // If the byte after 161 is not 162, nothing more is read and null is returned.
                srbChar = reader.ReadByte();
                // Check for the second header start byte (162)
                if (srbChar == 162)
                {
                    RLMHeader rlmHeader = ReadRLMHeader(reader);
                    RAMHeader ramHeader = ReadRAMHeader(reader);

                    List<RAD> rads = new List<RAD>();
                    // RAMNoOfRad is a byte, so at most 255 records are read; zero gives an empty
                    // list.
                    for (int i = 0; i < ramHeader.RAMNoOfRad; i++)
                    {
                        RAD rad = ReadRAD(reader);
                        rads.Add( rad );
                    }
                    
                    // Skip all values until single RAP Message trailer (222)
                    while ((srbChar = reader.ReadByte()) != 222)
                    {
                    }

                    return RobApiMessageFactory.Create(rlmHeader, ramHeader, rads);
                }

            } catch (IOException iOException) {
                InternalLoggerHelper.AddToRobApiLog("RobApi1Direct: IOException " + iOException.Message);
            } catch (Exception exception) {
                InternalLoggerHelper.AddToRobApiLog("RobApi1Direct: Exception " + exception.Message);
            }
            return null;
        }

        private static RLMHeader ReadRLMHeader( this BinaryReader reader )
        {
            // 41378 is 0xA1A2, the start bytes 161 and 162 already consumed by the caller, so it
            // is set here rather than read.
            return new RLMHeader {
                RLMHdrStart     = 41378,
                RLMVersion      = reader.ReadByte(),
                RLMHdrSize      = reader.ReadByte(),
                RLMLength       = reader.ReadUInt32BE(),
                RLMTransactNo   = reader.ReadUInt16BE(),
                RLMService      = (RLMService)reader.ReadByte(),
                RLMReserved     = reader.ReadByte(),
            };
        }

        private static RAMHeader ReadRAMHeader( this BinaryReader reader )
        {
            RAMHeader res = new RAMHeader();
            res.RAMHdrSize = reader.ReadByte();
            res.RAMReserved = reader.ReadByte();
            res.RAMCauseOfTrans = (RAMCauseOfTransmission)reader.ReadByte();
            res.RAMNoOfRad = reader.ReadByte();
            res.RAMControl1 = reader.ReadUInt32BE();
            res.RAMControl2 = reader.ReadUInt32BE();
            return res;
        }

        private static RAD ReadRAD( this BinaryReader reader )
        {
            RAD res = new RAD();
            res.RADLength = reader.ReadUInt16BE();
            // This byte packs the header size into its top five bits and the trailer size into its
            // low three; for 0x2B that is header 5, trailer 3.
            byte b2 = reader.ReadByte();
            res.RADHdrSize = (byte)((b2 >> 3) & 0x1f);
            byte RADTrailerSize = (byte)(b2 & 0x07);
            b2 = reader.ReadByte();
            // The format type comes from bits 1 to 5 and the encoding from bits 6 and 7; bit 0 is
            // ignored.
            res.RADFormatType = (RADFormatType)((byte)((b2 >> 1) & 0x1f));
            res.RADEncoding = (RADEncodingType)((byte)((b2 >> 6) & 0x03));

            // The payload is RADLength minus the header size and the fixed fields read here;
            // RADLength 40, header 4, format 4 leaves 40-4-16 = 20 bytes. Other format types read
            // no payload.
            switch (res.RADFormatType)
            {
                case RADFormatType.FormatType_1:
                    res.Data = reader.ReadBytes(res.RADLength - res.RADHdrSize);
                    break;

                case RADFormatType.FormatType_2:
                    res.ResponseStatus = reader.ReadInt32BE();
                    res.Data = reader.ReadBytes(res.RADLength - res.RADHdrSize - 4);
                    break;

                case RADFormatType.FormatType_4:
                    res.EventStatus = reader.ReadInt32BE();
                    res.EventId = reader.ReadInt32BE();
                    DateTime eventTime = reader.ReadFileTime();
                    res.EventTime = eventTime;
                    res.Data = reader.ReadBytes(res.RADLength - res.RADHdrSize - 16);
                    break;
            }

            // The trailer bytes are discarded so that the next record starts at the right offset.
            if (RADTrailerSize > 0)
            {
                for (int i = 0; i < RADTrailerSize; i++)
                {
                    reader.ReadByte();
                }
            }
            return res;
        }

        /// <summary>
        /// Reverses in place and returns the same array; this overload matches byte[] exactly, so
        /// it is chosen over LINQ's Reverse.
        /// </summary>
        public static byte[] Reverse( this byte[] b )
        {
            Array.Reverse( b );
            return b;
        }

        /// <summary>
        /// Reversing the bytes before BitConverter gives the big-endian value on a little-endian
        /// host; bytes 01 02 give 0x0102 = 258.
        /// </summary>
        public static UInt16 ReadUInt16BE(this BinaryReader reader)
        {
            return BitConverter.ToUInt16(reader.ReadBytesRequired(2).Reverse(), 0);
        }

        public static Int16 ReadInt16BE(this BinaryReader reader)
        {
            return BitConverter.ToInt16(reader.ReadBytesRequired(2).Reverse(), 0);
        }

        public static UInt32 ReadUInt32BE(this BinaryReader reader)
        {
            return BitConverter.ToUInt32(reader.ReadBytesRequired(4).Reverse(), 0);
        }

        public static Int32 ReadInt32BE(this BinaryReader reader)
        {
            return BitConverter.ToInt32(reader.ReadBytesRequired(4).Reverse(), 0);
        }

        public static UInt64 ReadUInt64BE(this BinaryReader reader)
        {
            return BitConverter.ToUInt64(reader.ReadBytesRequired(8).Reverse(), 0);
        }

        public static Int64 ReadInt64BE(this BinaryReader reader)
        {
            return BitConverter.ToInt64(reader.ReadBytesRequired(8).Reverse(), 0);
        }

        public static DateTime ReadFileTime(this BinaryReader reader)
        {
            // Each half is reversed on its own, so the first four bytes read become the low 32
            // bits of the count and the next four the high 32 bits.
            byte[] _s1 = reader.ReadBytesRequired(4).Reverse();
            byte[] _s2 = reader.ReadBytesRequired(4).Reverse();
            var s3 = _s1.Concat(_s2).ToArray();
            // The count is taken as ticks from year 1 and moved forward 1600 years, so zero maps
            // to 1 January 1601.
            return new DateTime(BitConverter.ToInt64(s3, 0)).AddYears(1600);
        }

        /// <summary>Reads the given number of bytes from the stream, throwing EndOfStreamException if that number of bytes cannot be read.</summary>
        public static byte[] ReadBytesRequired( this BinaryReader reader, int byteCount ) {
            byte[] result = reader.ReadBytes( byteCount );

            // ReadBytes returns a shorter array at end of stream instead of failing, so this check
            // is what makes truncated input throw.
            if (result.Length != byteCount)
                throw new EndOfStreamException(
                    String.Format( "{0} bytes required from stream, but only {1} returned.", byteCount, result.Length ) );

            return result;
        }
 
        #endregion
    }
}
