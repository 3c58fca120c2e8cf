/*
 * Wraps an unparsed HTTP reply so that callers read the body themselves, as a stream, a byte array
 * or text. RwsClient sets Error only when the status is not a success.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Transport.RWS
{
    /// <summary>
    /// RWS response without CT or XML - raw bytes (good for uploads and downloads)
    /// </summary>
    public class RwsResponseRaw : IRwsResponseRaw
    {
        private HttpResponseMessage _msg;

        public RwsResponseRaw(HttpResponseMessage msg)
        {
            _msg = msg;
        }

        public IRwsError Error { get; internal set; }
        public Task<Stream> GetStreamAsync()
        {
            return _msg.Content.ReadAsStreamAsync();
                    }

        /// <summary>
        /// A negative numBytes reads the whole body. Otherwise reading goes on until numBytes bytes
        /// have arrived or the stream ends: asking for 10 from a 6-byte body returns a 6-byte
        /// array, and 0 returns an empty array without reading.
        /// </summary>
        public async Task<byte[]> GetBytesAsync(int numBytes)
        {
            if (numBytes < 0)
                return await _msg.Content.ReadAsByteArrayAsync().ConfigureAwait(false);

            using (var stream = await _msg.Content.ReadAsStreamAsync().ConfigureAwait(false))
            {
                byte[] bytes = new byte[numBytes];
                int bytesRead = 0;
                int n;
                while (bytesRead < numBytes && (n = await stream.ReadAsync(bytes, bytesRead, numBytes - bytesRead).ConfigureAwait(false)) > 0)
                    bytesRead += n;
                if (bytesRead == numBytes)
                    return bytes;
                return bytes.Take(bytesRead).ToArray();
            }
        }

        public Task<string> GetTextAsync()
        {
            return _msg.Content.ReadAsStringAsync();
        }
    }
}
