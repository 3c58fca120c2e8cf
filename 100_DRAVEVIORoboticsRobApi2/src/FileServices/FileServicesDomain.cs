/*
 * Writes a text file into the controller's home folder by PUTting its UTF-8 bytes to
 * /fileservice/~home/ plus the given name.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobApi2.FileServices
{
    public class FileServicesDomain
    {
        private RwsTransport _transport;
        private RobApi2Connection robApi2Connection;

        internal FileServicesDomain(RwsTransport _transport, RobApi2Connection robApi2Connection)
        {
            this._transport = _transport;
            this.robApi2Connection = robApi2Connection;
        }

        public async Task WriteFile(string fileName, string content)
        {
            var url = "/fileservice/~home/" + fileName;

            MemoryStream fileContent = new MemoryStream();
            var contentBytes = System.Text.Encoding.UTF8.GetBytes(content);
            fileContent.Write(contentBytes, 0, contentBytes.Length);
            // Writing leaves the stream position at the end, so the stream is rewound to 0 before
            // it is handed to the PUT.
            fileContent.Seek(0, SeekOrigin.Begin);
            var res = await _transport.PutAsync(url, fileContent);
            res.EnsureSuccessStatusCode();
        }
    }
}
