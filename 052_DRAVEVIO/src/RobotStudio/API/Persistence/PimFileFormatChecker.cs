/*
 * Identifies a stream's container format from its first two bytes and rewinds the stream so the
 * caller reads from the start.
 */
using System;
using System.IO;

namespace RobotStudio.API.Persistence
{
    internal static class PimFileFormatChecker
    {
        internal static PimFileFormat GetFileFormat(Stream fs)
        {
            try
            {
                // A stream that cannot seek is taken as Zip without reading any bytes.
                fs.Seek(0, SeekOrigin.Begin);
            }
            catch (NotSupportedException)
            {
                return PimFileFormat.Zip;
            }
            try
            {
                var byte1 = fs.ReadByte();
                var byte2 = fs.ReadByte();
                if (byte1 == 'P' && byte2 == 'K')
                ////https://en.wikipedia.org/wiki/ZIP_(file_format)
                {
                    return PimFileFormat.Zip;
                }
                // These two leading bytes are the ones this code maps to StructuredStorage.
                if (byte1 == 0xD0 && byte2 == 0xCF)
                {
                    return PimFileFormat.StructuredStorage;
                }
                return PimFileFormat.Unknown;
            }
            catch
            {
                return PimFileFormat.Unknown;
            }
            finally
            {
                fs.Seek(0, SeekOrigin.Begin);
            }
        }
    }
}
