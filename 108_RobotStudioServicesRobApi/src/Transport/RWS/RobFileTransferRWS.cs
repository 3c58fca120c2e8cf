/*
 * Carries out file operations on a controller through an IRwsClient: reading, writing, listing,
 * copying, renaming, creating and deleting remote files and directories. Most request bodies run
 * inside Execute, which lets one call through at a time across all instances, retries once on HTTP
 * 503, and tags other web failures with method, URL and status before rethrowing. Paths pass
 * through BuildPath, which normalizes slashes, maps to a virtual URL when _virtualRoot is set, and
 * URL-encodes the result. Paths for which GetRegistryUrl returns a URL are read from that URL
 * instead of the file path.
 */
namespace RobotStudio.Services.RobApi.Transport.RWS
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;

    internal class RobFileTransferRWS : IRobFileTransfer
    {
        /// <summary>
        /// Static with a count of one, so requests from every instance of this class are serialized
        /// process-wide.
        /// </summary>
        private static SemaphoreSlim _semaphore = new SemaphoreSlim(1);

        /// <summary>
        /// When true, BuildPath and the registry lookups map paths through FileTransferHelper, and
        /// CreateDirectory creates missing parents first.
        /// </summary>
        private bool _virtualRoot;
        /// <summary>
        /// Used by PutText when the caller passes no encoding.
        /// </summary>
        private static Encoding _encodingLatin1 = Encoding.GetEncoding("iso-8859-1");

        private IRwsClient RwsClient { get; }

        public RobFileTransferRWS(IRwsClient rwsClient, bool virtualRoot)
        {
            this.RwsClient = rwsClient;
            _virtualRoot = virtualRoot;
        }

        /// <summary>
        /// Wraps a result-less body so it shares the generic overload's locking, retry and logging.
        /// </summary>
        private async Task Execute(Func<Task> f)
        {
            await Execute(async () =>
            {
                await f().ConfigureAwait(false);
                return true;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// The semaphore is held for the whole call, including the retry, and is not reentrant, so
        /// f must not call another Execute-wrapped method or it waits forever. A 503 gets exactly
        /// one retry; if that retry throws, the exception leaves directly, because the sibling
        /// catch below only handles exceptions from the try block.
        /// </summary>
        private async Task<T> Execute<T>(Func<Task<T>> f)
        {
            await _semaphore.WaitAsync().ConfigureAwait(false);

            try
            {
                return await f().ConfigureAwait(false);
            }
            catch (WebException e) when (GetHttpStatusCode(e) == HttpStatusCode.ServiceUnavailable)
            {
                return await f().ConfigureAwait(false);
            }
            catch (WebException e)
            {
                if (e.Response is HttpWebResponse r)
                {
                    e.Data.Add("HttpMethod", r.Method);
                    e.Data.Add("HttpUri", r.ResponseUri);
                    e.Data.Add("HttpStatusCode", r.StatusCode);

                    Internal.InternalLoggerHelper.AddToRobApiLog($"WebException: Method={r.Method} Url={r.ResponseUri} StatusCode={r.StatusCode}");
                }

                // A bare throw keeps the original stack trace after the Data entries are added.
                throw;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Returns 0 for failures without an HTTP response, such as timeouts, so the 503 filter in
        /// Execute does not match them.
        /// </summary>
        private HttpStatusCode GetHttpStatusCode(WebException wex)
        {
            if (wex.Status != WebExceptionStatus.ProtocolError) return 0;

            if (!(wex.Response is HttpWebResponse r)) return 0;

            return r.StatusCode;
        }

        public PathError CheckPath(string path, bool isFile)
        {
            return Internal.FileUtils.CheckControllerPath(path, isFile);
        }

        public Task CopyDirectory(string sourcePath, string destPath)
        {
            return CopyFileResource(sourcePath, destPath);
        }

        public Task CopyFile(string sourcePath, string destPath)
        {
            return CopyFileResource(sourcePath, destPath);
        }

        /// <summary>
        /// Posts to the source's "/copy" action with the destination in the form body, always
        /// overwriting. If, after FixEnvironmentVariables and trimming, dest is "/hd0a/x", the body
        /// carries "/fileservice/hd0a/x"; a dest starting with "$" gets "/fileservice/" in front
        /// instead.
        /// </summary>
        private async Task CopyFileResource(string sourcePath, string destPath)
        {
            await Execute(async () =>
            {
                string dest = RwsHelper.FixEnvironmentVariables(destPath);
                dest = dest.TrimEnd('/');
                dest = EncodePostData(dest);
                dest = dest.StartsWith("/") ? "/fileservice" + dest : dest;
                dest = dest.StartsWith("$") ? "/fileservice/" + dest : dest;
                string postData = "fs-overwrite=true&fs-newname=" + dest;

                string source = sourcePath.TrimEnd('/') + "/copy";
                source = BuildPath(source);

                await RwsClient.PostAsync(source, postData).ConfigureAwait(false);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Splits at the last '/' into parent and new name, then posts the name to the parent's
        /// "/create" action; a path with no '/' throws ArgumentException. With a virtual root,
        /// "$HOME/a/b" becomes parent "$HOME/a" and name "b", and if "$HOME/a" is missing it is
        /// created first by recursion, which stops at a parent with no '/'.
        /// </summary>
        public async Task CreateDirectory(string remotePath)
        {
            remotePath = remotePath.TrimEnd('/');

            int idx = remotePath.LastIndexOf('/');
            if (idx < 0) throw new ArgumentException();

            string parentDir = remotePath.Substring(0, idx);
            if (_virtualRoot)
            {
                // Runs outside Execute, so the semaphore is free for DirectoryExists and the
                // recursive call.
                if (parentDir.IndexOf('/') != -1 && !await DirectoryExists(parentDir).ConfigureAwait(false))
                    await CreateDirectory(parentDir).ConfigureAwait(false);
            }

            await Execute(async () =>
            {
                string name = remotePath.Substring(idx + 1, remotePath.Length - idx - 1);
                string postData = "fs-newname=" + EncodePostData(name);

                string parentDirPath = parentDir.TrimEnd('/') + "/create";
                parentDirPath = BuildPath(parentDirPath);

                await RwsClient.PostAsync(parentDirPath, postData).ConfigureAwait(false);
            }).ConfigureAwait(false);
        }

        public Task DeleteFile(string remoteFile, CancellationToken ct)
        {
            return DeleteFileResourceInternal(remoteFile, ct);
        }

        /// <summary>
        /// A path that answers as a file is never a directory; otherwise any failure to list it,
        /// not only not-found, yields false.
        /// </summary>
        public async Task<bool> DirectoryExists(string remotePath)
        {
            var fileExists = await FileExists(remotePath).ConfigureAwait(false);
            if (fileExists) return false;

            try
            {
                var res = await ListDirectory(remotePath).ConfigureAwait(false);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Existence means the request returned no error: a registry GET for registry paths,
        /// otherwise a HEAD request on the file URL.
        /// </summary>
        public async Task<bool> FileExists(string remoteFile)
        {
            return await Execute(async () =>
            {
                var registryUrl = FileTransfer.FileTransferHelper.GetRegistryUrl(remoteFile, _virtualRoot);
                if (registryUrl != null)
                {
                    var res = await RwsClient.TryGetAsync(registryUrl).ConfigureAwait(false);
                    return res.Error == null;
                }

                string url = BuildPath(remoteFile);
                var rws = await RwsClient.SendRequestAsync(url, "HEAD").ConfigureAwait(false);
                return rws.Error == null;
            }).ConfigureAwait(false);
        }

        public async Task<byte[]> GetBytes(string remoteFile)
        {
            return await Execute(async () =>
            {
                string url = BuildPath(remoteFile);
                IRwsResponseRaw rws = await RwsClient.SendRequestRawAsync(url).ConfigureAwait(false);
                RwsHelper.ThrowOnError(rws.Error, url);
                return await rws.GetBytesAsync().ConfigureAwait(false);
            }).ConfigureAwait(false);
        }

        public async Task<byte[]> GetBytes(string remoteFile, int numBytes)
        {
            return await Execute(async () =>
            {
                string url = BuildPath(remoteFile);
                IRwsResponseRaw rws = await RwsClient.SendRequestRawAsync(url).ConfigureAwait(false);
                RwsHelper.ThrowOnError(rws.Error, url);
                return await rws.GetBytesAsync(numBytes).ConfigureAwait(false);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// The registry branch runs outside Execute; Single throws unless the response has exactly
        /// one item with exactly one value, and its string is returned as UTF-8 bytes. The caller
        /// owns the returned stream.
        /// </summary>
        public async Task<Stream> GetStream(string remoteFile)
        {
            var registryUrl = FileTransfer.FileTransferHelper.GetRegistryUrl(remoteFile, _virtualRoot);
            if (registryUrl != null)
            {
                var rws = await RwsClient.GetAsync(registryUrl).ConfigureAwait(false);
                string str = rws.Items.Single().Data.Values.Single() as string;
                return new MemoryStream(Encoding.UTF8.GetBytes(str));
            }

            return await Execute(async () =>
            {
                string url = BuildPath(remoteFile);
                IRwsResponseRaw rws = await RwsClient.SendRequestRawAsync(url).ConfigureAwait(false);
                RwsHelper.ThrowOnError(rws.Error, url);
                return await rws.GetStreamAsync().ConfigureAwait(false);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Registry text is returned as is; otherwise the stream is read with the given encoding,
        /// or StreamReader's UTF-8 default with byte-order-mark detection when encoding is null.
        /// </summary>
        public async Task<string> GetText(string remoteFile, Encoding encoding = null)
        {
            var registryUrl = FileTransfer.FileTransferHelper.GetRegistryUrl(remoteFile, _virtualRoot);
            if (registryUrl != null)
            {
                var rws = await RwsClient.GetAsync(registryUrl).ConfigureAwait(false);
                string str = rws.Items.Single().Data.Values.Single() as string;
                return str;
            }

            Stream s = await GetStream(remoteFile).ConfigureAwait(false);
            try
            {
                using (StreamReader sr = encoding == null ? new StreamReader(s) : new StreamReader(s, encoding))
                {
                    return sr.ReadToEnd();
                }
            }
            finally
            {
                s?.Dispose();
            }
        }

        public bool IsValidName(string name)
        {
            return Internal.FileUtils.CheckControllerFileName(name) == PathError.None;
        }

        public Task<RobFileInfo[]> ListDirectory(string remoteDir)
        {
            return ListDirectoryInternal(remoteDir, CancellationToken.None);
        }

        /// <summary>
        /// An empty or null pattern returns the full listing; otherwise names are matched
        /// case-sensitively against the wildcard regex.
        /// </summary>
        public async Task<RobFileInfo[]> ListDirectory(string remoteDir, CancellationToken ct, string searchPattern)
        {
            var info = await ListDirectoryInternal(remoteDir, ct).ConfigureAwait(false);

            if (!string.IsNullOrEmpty(searchPattern))
            {
                Regex r = WildcardToRegex(searchPattern);
                return info.Where(fi => r.IsMatch(fi.Name)).ToArray();
            }

            return info;
        }

        private async Task<RobFileInfo[]> ListDirectoryInternal(string remoteDir, CancellationToken ct)
        {
            IRwsResponse rws = await Execute(async () =>
            {
                string url = BuildPath(remoteDir);
                IRwsResponse response = await RwsClient.SendRequestAsync(url, "GET", null, ct).ConfigureAwait(false);
                RwsHelper.ThrowOnError(response.Error, url);
                return response;
            }).ConfigureAwait(false);

            // Each item's path is built under remoteDir as passed, not the encoded URL.
            return rws.Items.Select(i => ResponseItemToFileInfo(remoteDir, i)).ToArray();
        }

        /// <summary>
        /// The timestamp falls back from fs-mdate to fs-cdate to DateTime's default, which formats
        /// as "0001-01-01 T 00:00:00" and parses back to DateTime.MinValue. ParseExact applies no
        /// time-zone conversion, so the value keeps the controller's clock with Kind Unspecified.
        /// </summary>
        private RobFileInfo ResponseItemToFileInfo(string baseDir, IRwsResponseItem item)
        {
            string modifiedUtc = item.Data.ContainsKey("fs-mdate") ? item["fs-mdate"] : null;
            if (string.IsNullOrEmpty(modifiedUtc)) modifiedUtc = item["fs-cdate"];
            if (string.IsNullOrEmpty(modifiedUtc)) modifiedUtc = new DateTime().ToString("yyyy-MM-dd T HH:mm:ss");
            DateTime modifiedLocal = DateTime.ParseExact(modifiedUtc, "yyyy-MM-dd T HH:mm:ss", CultureInfo.InvariantCulture);

            // A device counts as a directory unless its fs-file attribute is exactly "true".
            var fileInfo = new RobFileInfo
            {
                IsDirectory = (item.Type == "fs-dir" || (item.Type == "fs-device" && item["fs-file"] != "true")),
                Path = baseDir.TrimEnd('/') + "/" + item.Title,
                Modified = modifiedLocal,
                IsReadOnly = string.Equals(item["fs-readonly"], "true", StringComparison.OrdinalIgnoreCase)
            };

            // Files report fs-size; items without it but with fs-total-space 1000 and
            // fs-free-space 400 report 600 used. If neither parses, Size stays at its default.
            if (long.TryParse(item["fs-size"], out long size))
            {
                fileInfo.Size = size;
            }
            else
            {
                if (long.TryParse(item["fs-free-space"], out var freeSpace) && long.TryParse(item["fs-total-space"], out var totalSpace))
                {
                    fileInfo.Size = totalSpace - freeSpace;
                }
            }

            return fileInfo;
        }

        public async Task PutBytes(string remoteFile, byte[] data)
        {
            await Execute(async () =>
            {
                string url = BuildPath(remoteFile);
                IRwsResponseRaw rws = await RwsClient.SendRequestRawAsync(url, "PUT", data).ConfigureAwait(false);
                RwsHelper.ThrowOnError(rws.Error, url);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Characters the chosen encoding cannot represent become the encoding's replacement
        /// character rather than throwing, which for Latin-1 means anything above U+00FF.
        /// </summary>
        public async Task PutText(string remoteFile, string text, Encoding encoding)
        {
            await Execute(async () =>
            {
                if (encoding == null) encoding = _encodingLatin1;
                byte[] data = encoding.GetBytes(text);

                string url = BuildPath(remoteFile);
                IRwsResponseRaw rws = await RwsClient.SendRequestRawAsync(url, "PUT", data).ConfigureAwait(false);
                RwsHelper.ThrowOnError(rws.Error, url);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// RemoveDirectory, RemoveDirectoryRecursive and DeleteFile send the same single DELETE
        /// request; this class does not walk the tree.
        /// </summary>
        public Task RemoveDirectory(string remotePath, CancellationToken ct)
        {
            return DeleteFileResourceInternal(remotePath, ct);
        }

        private async Task DeleteFileResourceInternal(string remotePath, CancellationToken ct)
        {
            await Execute(async () =>
            {
                string url = BuildPath(remotePath);
                IRwsResponseRaw rws = await RwsClient.SendRequestRawAsync(url, "DELETE", ct).ConfigureAwait(false);
                RwsHelper.ThrowOnError(rws.Error, url);
            }).ConfigureAwait(false);
        }

        public Task RemoveDirectoryRecursive(string remotePath, CancellationToken ct)
        {
            return DeleteFileResourceInternal(remotePath, ct);
        }

        /// <summary>
        /// "/rename" is appended after BuildPath, so it stays unencoded, and the form data is
        /// passed to ThrowOnError along with the URL.
        /// </summary>
        public async Task RenameFile(string remotePath, string newName)
        {
            await Execute(async () =>
            {
                string url = BuildPath(remotePath);
                string pars = "fs-newname=" + EncodePostData(newName);
                url = url.TrimEnd('/') + "/rename";
                var rws = await RwsClient.PostAsync(url, pars).ConfigureAwait(false);
                RwsHelper.ThrowOnError(rws.Error, url, pars);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// "\\hd0a\\a b" becomes "/hd0a/a b", is mapped and fixed, then WebUtility.UrlEncode turns
        /// '/' into "%2F" and spaces into '+'. Suffixes appended before this call, such as "/copy"
        /// and "/create", are encoded too.
        /// </summary>
        private string BuildPath(string path)
        {
            path = path.Replace('\\', '/');
            path = FileTransfer.FileTransferHelper.GetVirtualUrl(path, _virtualRoot) ?? path;
            path = RwsHelper.FixPath(path, false);
            path = WebUtility.UrlEncode(path);
            return path;
        }

        /// <summary>
        /// Escapes the pattern, then restores '*' as ".*" and '?' as ".", anchored at both ends:
        /// "*.mod" becomes "^.*\.mod$".
        /// </summary>
        private Regex WildcardToRegex(string pattern)
        {
            return new Regex
                ("^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$");
        }

        /// <summary>
        /// Only '&amp;' is escaped, so it is not read as a field separator; other characters pass
        /// through unchanged.
        /// </summary>
        private string EncodePostData(string data)
        {
            return data.Replace("&", "%26");
        }
    }
}
