namespace DRAVEVIO.Robotics.RobApi2.Paint.FileServices
{
    #region 

    using DRAVEVIO.Robotics.RobApi2.Parser;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    #endregion

    public class FileServicesDomain
    {
        private RobApi2Connection robApi2Connection;

        private readonly RwsTransport _transport;
        /// <summary>
        /// This stays null until the first GetDeviceListAsync call and is returned unchanged
        /// afterwards, so devices that appear on the controller later are not seen by this
        /// instance.
        /// </summary>
        private List<FsDevice> _fsDeviceList;

        internal FileServicesDomain(RwsTransport _transport, RobApi2Connection robApi2Connection)
        {
            this._transport = _transport;
            this.robApi2Connection = robApi2Connection;
        }

        /// <summary>
        /// can be 127.0.0.1:8080, etc. Usually it resides in a virtual image of an RC.
        /// </summary>
        private string _baseUrl;

        /// <summary>
        /// in a virtual RC it is the HOME/fileservice/ directory of the system
        /// </summary>
        private string _baseHref = "fileservice/";

        #region Properties

        public string BaseUrl { get => _baseUrl; set => _baseUrl = value; }
        internal RwsTransport Transport { get => _transport; }
        /// <summary>
        /// Changing BaseHref affects every later FixRootPath call, but the cached device list keeps
        /// what the old base returned.
        /// </summary>
        public string BaseHref { get => _baseHref; set => _baseHref = value; }

        #endregion Properties

        /// <summary>
        /// Looks for devices accessed through the relative url BaseHref
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<FsDevice>> GetDeviceListAsync()
        {
            // Only the first call queries the controller. It reads the resources of BaseHref
            // itself, without going through FixRootPath.
            if (_fsDeviceList == null)
            {
                // Get the base directory
                var state = await this._transport.GetAppStateAsync(BaseHref);

                this._fsDeviceList = new List<FsDevice>();

                // The staten are resources in this implementation
                foreach (var item in (state.State as ResourceState).Resources)
                {
                    this._fsDeviceList.Add(new FsDevice(new FileInfo(this._transport, item)));
                }
            }

            return this._fsDeviceList;
        }

        /// <summary>
        /// Gets the first device where name = hd0a
        /// </summary>
        /// <returns></returns>
        public async Task<FsDevice> GetDefaultDeviceAsync()
        {
            // Only a found device is cached. A null result, when no hd0a exists, is not kept, so
            // later calls search the list again.
            if (_hd0a == null)
            {
                _hd0a = await GetDeviceAsync("hd0a", StringComparison.OrdinalIgnoreCase);
            }

            return _hd0a;
        }

        /// <summary>
        /// gets a disk with the given name and stringComparison
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="stringComparison">stringComparison</param>
        /// <returns></returns>
        public async Task<FsDevice> GetDeviceAsync(string name, StringComparison stringComparison = StringComparison.OrdinalIgnoreCase)
        {
            var list = await GetDeviceListAsync();
            // Matches by name with the given comparison and returns null when nothing matches; for
            // example "HD0A" finds hd0a under the default OrdinalIgnoreCase.
            return list.Where(fi => fi.Name.Equals(name, stringComparison)).FirstOrDefault();
        }

        private FsDevice _hd0a; // cache default do optimize repetitive access

        /// <summary>
        /// Writes with StreamWriter's default UTF-8 encoding and rewinds to position 0 so the
        /// upload reads from the start. The writer is not disposed, because disposing it would
        /// close the stream before it is sent.
        /// </summary>
        private static Stream GenerateStreamFromString(string s)
        {
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Uploads a cs file to the controller
        /// </summary>
        /// <param name="path">full path in the controller</param>
        /// <param name="content">stream containgn the file to upload</param>
        /// <returns>HttpResult.IsSuccessStatusCode</returns>
        public async Task<bool> UploadAsync(string path, string content)
        {
            // The stream is disposed once the upload has finished.
            using (Stream stream = GenerateStreamFromString(content))
            {
                return await UploadAsync(path, stream);
            }
        }

        /// <summary>
        /// Uploads a cs file to the controller
        /// </summary>
        /// <param name="path">full path in the controller</param>
        /// <param name="stream">stream containgn the file to upload</param>
        /// <returns>HttpResult.IsSuccessStatusCode</returns>
        public async Task<bool> UploadAsync(string path, Stream stream)
        {
            return await TransportPutAsync(path, stream);
        }

        public async Task<FileInfo> GetFileInfo(string path, StringComparison stringComparison = StringComparison.OrdinalIgnoreCase)
        {
            // After prefixing, the path splits into its last segment and everything before it; for
            // example "hd0a/temp/a.csv" gives directory "fileservice/hd0a/temp/" and name "a.csv".
            FixRootPath(ref path);

            string fileName = System.IO.Path.GetFileName(path);
            string directory = path.Substring(0, path.Length - fileName.Length);

            // The parent listing is requested with an empty form body.
            List<KeyValuePair<string, string>> content = new List<KeyValuePair<string, string>>();

            var list = await this.GetDirectoryListAsync(directory, content);
            // The entry is found by scanning its parent directory's listing, and the result is
            // null when no name matches.
            return list.Where(fi => fi.Name.Equals(fileName, stringComparison)).FirstOrDefault();
        }

        public async Task<IEnumerable<FileInfo>> GetDirectoryListAsync(string url, List<KeyValuePair<string, string>> content)
        {
            FixRootPath(ref url);

            // Get the base directory
            var fileInfoList = new List<FileInfo>();
            // Only the response of this POST is disposed, without its status being read. The
            // entries come from the GET of the app state that follows.
            using (await this.Transport.PostAsync(url, content))
            {
                var stateStateResource = await this.Transport.GetAppStateAsync(url);
                // If the state is not a ResourceState, an empty list is returned and the shared
                // list is left as it was.
                if (stateStateResource.State is ResourceState)
                {
                    // The staten are resources in this implementation
                    var rs = (ResourceState)stateStateResource.State;
                    foreach (var item in rs.Resources)
                    {
                        var fi = new FileInfo(_transport, item);
                        // Entries with any other type name are left out of the result.
                        switch (fi.TypeName)
                        {
                            case "fs-device":
                                fileInfoList.Add(new FsDevice(fi));
                                break;
                            case "fs-dir":
                                fileInfoList.Add(new FsDir(fi));
                                break;
                            case "fs-file":
                                fileInfoList.Add(new FsFile(fi));
                                break;
                        }
                    }

                    // check next
                    if (rs.HasNext())
                    {
                        // Further pages are fetched recursively and added to this listing.
                        fileInfoList.AddRange(await this.GetDirectoryListAsync(rs.Next, content));
                    }

                    // _fileInfoList holds the entries of the most recent listing.
                    lock (_fileInfoList)
                    {
                        // Each recursive page call also replaces the shared list. The outer call
                        // writes last, so the list ends up holding all pages combined.
                        _fileInfoList.Clear();
                        _fileInfoList.AddRange(fileInfoList);
                    }
                }
            }

            // Returns a read-only view of this listing.
            return fileInfoList.AsReadOnly();
        }
        /// <summary>
        /// This is created at construction so the lock in GetDirectoryListAsync always has an
        /// object to lock on.
        /// </summary>
        private List<FileInfo> _fileInfoList = new List<FileInfo>();

        public async Task<FsFile> GetFileAsync(string path)
        {
            // BaseHref is prefixed before GetFileInfo is called. A path that already starts with
            // it is left alone, so the prefix is never doubled.
            if (!path.StartsWith(_baseHref))
            {
                path = System.IO.Path.Combine(_baseHref, path);
            }

            var fi = await this.GetFileInfo(path, StringComparison.OrdinalIgnoreCase);
            if (fi != null)
            {
                // The found entry is wrapped again as FsFile, which reads its fs-cdate, fs-size
                // and fs-readonly properties.
                return new FsFile(fi);
            }

            return null;
        }

        public async Task<FsDir> GetDirectoryAsync(string path)
        {
            
            var fi = await this.GetFileInfo(path);
            if (fi != null)
            {
                return new FsDir(fi);
            }

            return null;
        }

        public async Task<bool> RenameAsync(string path, string newname)
        {
            List<KeyValuePair<string, string>> content = new List<KeyValuePair<string, string>>();
            content.Add(new KeyValuePair<string, string>("fs-action", "rename"));
            content.Add(new KeyValuePair<string, string>("fs-newname", newname));
            // The POST goes to the entry's own path, with the action and the new name as form
            // fields, and the result is true only for a success status.
            return await TransportPostAsync(path, content);
        }

        public async Task<bool> DeleteAsync(string path)
        {
            return await TransportDeleteAsync(path);
        }

        public async Task<bool> CreateDirectoryAsync(string path, string newname)
        {
            List<KeyValuePair<string, string>> content = new List<KeyValuePair<string, string>>();
            content.Add(new KeyValuePair<string, string>("fs-action", "create"));
            content.Add(new KeyValuePair<string, string>("fs-newname", newname));
            // This is posted to path with the create action and newname as form fields.
            return await TransportPostAsync(path, content);
        }

        public async Task<bool> CopyAsync(string path, string newname, bool ovewrite = false)
        {
            List<KeyValuePair<string, string>> content = new List<KeyValuePair<string, string>>();
            content.Add(new KeyValuePair<string, string>("fs-action", "copy"));
            content.Add(new KeyValuePair<string, string>("fs-newname", newname));
            // bool.ToString gives "True" or "False", and ToLower turns that into "true" or "false"
            // for the form field.
            content.Add(new KeyValuePair<string, string>("fs-overwrite", ovewrite.ToString().ToLower()));
            return await TransportPostAsync(path, content);
        }

        private async Task<bool> TransportPostAsync(string path, List<KeyValuePair<string, string>> kvp)
        {
            FixRootPath(ref path);
            // Each private helper fixes the path, sends one request and disposes the response
            // after reading IsSuccessStatusCode.
            using (var resultado = await this.Transport.PostAsync(path, kvp))
            {
                return resultado.IsSuccessStatusCode;
            }
        }

        private async Task<bool> TransportDeleteAsync(string path)
        {
            FixRootPath(ref path);
            using (var resultado = await this.Transport.DeleteAsync(path))
            {
                return resultado.IsSuccessStatusCode;
            }
        }

        private async Task<bool> TransportPutAsync(string path, Stream stream)
        {
            FixRootPath(ref path);
            using (var resultado = await this.Transport.PutAsync(path, stream))
            {   
                return resultado.IsSuccessStatusCode;
            }
        }

        private void FixRootPath(ref string path)
        {
            // if its not a full address to another host then concat the paths
            if (!path.StartsWith(_baseHref) && !path.StartsWith("http://"))
            {
                // With the trailing-slash base, "hd0a/x.txt" becomes "fileservice/hd0a/x.txt". A
                // rooted path such as "/hd0a" makes Path.Combine return it unchanged, so the base
                // is dropped.
                path = System.IO.Path.Combine(_baseHref, path);
            }
        }

    }
}
