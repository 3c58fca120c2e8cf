/*
 * Moves files between this program and a robot controller over the controller's HTTP web service,
 * using HttpWebRequest with per-instance credentials, cookies and connection group. Every public
 * transfer method runs its work through Execute, which uses a thread-pool task and holds one
 * process-wide semaphore, so only one such body runs at a time across all instances. BuildPath and
 * BuildUrl turn controller paths into URLs. CreateRequest sets the headers, and CheckVersion(7, 0)
 * decides between an action suffix on the URL and an fs-action form field for create, rename and
 * copy. Directory listings follow "next" links page by page into the nested Fs data contracts.
 */
using RobotStudio.Services.RobApi.Internal;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Transport.RWS
{
	public class RobFileTransferLegacyRWS : IRobFileTransfer
	{
		/// <summary>
		/// Appended as "v=2.0" to media types, but only for controllers that pass CheckVersion(7,
		/// 0).
		/// </summary>
		internal const string DefaultRwsApiVersion = "2.0";

		/// <summary>
		/// Static with a count of 1, so every Execute call in the process, from any instance, waits
		/// for the one before it.
		/// </summary>
		static SemaphoreSlim _semaphore = new SemaphoreSlim(1);
		System.Net.NetworkCredential _creds;
		string _connectionGroup;
		CookieContainer _cookies;
		RobControllerConnection _conn;
		private static Encoding _encodingLatin1 = Encoding.GetEncoding("iso-8859-1");
		int _port;

		public RobFileTransferLegacyRWS(RobControllerConnection conn, NetworkCredential creds)
		{
			_conn = conn;
			_creds = creds;
			// A new GUID per instance gives this object its own connection group, so its pooled
			// connections are not shared with other instances.
			_connectionGroup = Guid.NewGuid().ToString("N");
			// Kept for the object's lifetime so cookies the controller sets are sent back on later
			// requests from this instance.
			_cookies = new CookieContainer();
			_port = conn.ControllerInfo.RwsPort;
			// A port of 0 is treated as unset and falls back to 80, which BuildUrl then leaves out
			// of the URL.
			if (_port == 0)
				_port = 80;
		}

		HttpWebRequest CreateRequest(string url, string method, CancellationToken ct, string apiVer = DefaultRwsApiVersion)
		{
			if (RobApiSettings.TraceCommands)
				InternalLoggerHelper.AddToRobApiLog($"WebFileTransfer: Method={method} Url={url}");

			var r = (HttpWebRequest)WebRequest.Create(url);
			r.Method = method;
			r.Credentials = _creds;
			r.Proxy = null;
			r.ConnectionGroupName = _connectionGroup;
			r.CookieContainer = _cookies;
			// 10 * 60 * 1000 ms is a ten-minute timeout per request.
			r.Timeout = 10 * 60 * 1000;
			// On version 7.0 and later controllers, PUT gets an octet-stream content type, POST a
			// form content type, and every other method (GET, HEAD, DELETE) a hal+json Accept
			// header. Older controllers get none of these headers.
			if (_conn.CheckVersion(7, 0))
			{
				if (method == "PUT")
					r.ContentType = "application/octet-stream;v=" + apiVer;
				else if (method == "POST")
					r.ContentType = "application/x-www-form-urlencoded;v=" + apiVer;
				else
					r.Accept = "application/hal+json;v=" + apiVer;
			}

			if (ct.CanBeCanceled)
			{
				// Cancelling ct aborts the request, so a blocking GetResponse on it throws a
				// WebException instead of waiting for the timeout.
				ct.Register(() =>
				{
					r.Abort();
				});
			}

			return r;
		}

		/// <summary>
		/// Adapts a void operation to Execute&lt;T&gt; by returning null, so both forms share the
		/// same locking and error handling.
		/// </summary>
		private Task Execute(Action a)
		{
			return Execute<object>(() =>
			{
				a();
				return null;
			});
		}
		/// <summary>
		///     Executes an operation in an SemaphoreSlim.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="f">The method to execute.</param>
		/// <returns></returns>
		private Task<T> Execute<T>(Func<T> f)
		{
			// The semaphore's Wait blocks a pool thread rather than awaiting, and the whole body
			// of f, including any nested requests, runs while it is held.
			return Task.Run(() =>
			{
				_semaphore.Wait();
				try
				{
					// A 503 reply triggers one retry of f while the semaphore is still held. An
					// exception from that retry leaves the catch block directly, without the Data
					// entries added below.
					return f();
				}
				catch (WebException ex) when (GetHttpStatusCode(ex) == HttpStatusCode.ServiceUnavailable)
				{
					// On legacy controllers, we can get 503 ServiceUnavailable once, because of
					// a default HttpGetAutoRetryWindow registry setting. This could be handled better
					// and use the managed HTTP client.

					return f(); // Retry
				}
				catch (WebException ex)
				{
					// Failures that carry an HTTP response are tagged with method, URI and status
					// in ex.Data and logged. Failures without a response, such as timeouts, are
					// rethrown as they are.
					var resp = ex.Response as HttpWebResponse;
					if (resp != null)
					{
						ex.Data.Add("HttpMethod", resp.Method);
						ex.Data.Add("HttpUri", resp.ResponseUri);
						ex.Data.Add("HttpStatusCode", resp.StatusCode);

						InternalLoggerHelper.AddToRobApiLog($"WebException: Method={resp.Method} Url={resp.ResponseUri} StatusCode={resp.StatusCode}");
					}
					throw;
				}
				finally
				{
					// Released in finally so a failing operation cannot block every later call.
					_semaphore.Release();
				}
			});
		}

		/// <summary>
		/// Example: if FixPath yields "/$HOME/my file.txt", the regex turns "/$HOME" into "/~home".
		/// EscapeDataString then gives "/~home/my%20file.txt", and "/" is restored after escaping
		/// so the separators survive.
		/// </summary>
		string BuildPath(string path)
		{
			path = RwsHelper.FixPath(path);

			// Make $REF paths lower-case
			path = Regex.Replace(path, @"\/\$\w+", m => "/~" + m.Value.Substring(2).ToLowerInvariant());
			// The backslash replacement runs after the regex, so the regex only sees "$" segments
			// that already follow a forward slash.
			path = path.Replace('\\', '/');
			path = Uri.EscapeDataString(path).Replace("%2F", "/");
			return path;
		}

		string BuildUrl(string path, string pars = null, bool json = true)
		{
			var ctrlName = _conn.ControllerInfo.IPAddress;
			if (_port != 80)
				ctrlName += $":{_port}";
			path = BuildPath(path);
			if (json)
			{
				if (pars != null)
					pars += "&json=1";
				else
					pars = "json=1";
			}
			pars = pars != null ? "?" + pars : "";
			return $"http://{ctrlName}{path}{pars}";
		}

		/// <summary>
		/// The serializer is always built for FsResult and its result is cast to T, so callers here
		/// pass FsResult.
		/// </summary>
		T GetJsonResponse<T>(HttpWebRequest r)
		{
			using (var resp = r.GetResponse())
			{
				using (var stm = resp.GetResponseStream()) // Content stream
				{
					var settings = new DataContractJsonSerializerSettings()
					{
						UseSimpleDictionaryFormat = true // avoids bug when deserializing a dictionary
					};
					// Simple dictionary format reads "_links" as a JSON object keyed by relation
					// name, which Links.TryGetValue("next") depends on.
					var ser = new DataContractJsonSerializer(typeof(FsResult), settings);
					return (T)ser.ReadObject(stm);
				}
			}
		}

		/// <summary>
		/// Returns 0 when there is no HTTP status to report. No caller matches 0 against 503 or the
		/// 4xx range, so such errors are never retried or swallowed as "not found".
		/// </summary>
		HttpStatusCode GetHttpStatusCode(WebException wex)
		{
			if (wex.Status != WebExceptionStatus.ProtocolError)
				return 0;

			var r = wex.Response as HttpWebResponse;
			if (r == null)
				return 0;

			return r.StatusCode;
		}

		Regex WildcardToRegex(string pattern)
		{
			// Example: "*.mod" escapes to "\*\.mod" and becomes "^.*\.mod$". The match is
			// case-sensitive and must cover the whole name.
			var escaped = Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".");
			return new Regex("^" + escaped + "$");
		}

		public Task<string> GetText(string remoteFile, Encoding encoding = null)
		{
			return Execute(() =>
			{
				var req = CreateRequest(BuildUrl(remoteFile), "GET", CancellationToken.None);
				// With no encoding given, StreamReader decodes as UTF-8 and still honors a
				// byte-order mark.
				using (var resp = (HttpWebResponse)req.GetResponse())
				using (var respStm = resp.GetResponseStream())
				using (var respReader = encoding == null ? new StreamReader(respStm) : new StreamReader(respStm, encoding))
				{
					return respReader.ReadToEnd();
				}
			});
		}

		public Task<byte[]> GetBytes(string remoteFile)
		{
			return Execute(() =>
			{
				var req = CreateRequest(BuildUrl(remoteFile), "GET", CancellationToken.None);
				using (var resp = (HttpWebResponse)req.GetResponse())
				using (var respStm = resp.GetResponseStream())
				using (var buf = new MemoryStream())
				{
					respStm.CopyStream(buf, null, null, CancellationToken.None);
					return buf.ToArray();
				}
			});
		}

		public Task<byte[]> GetBytes(string remoteFile, int numBytes)
		{
			return Execute(() =>
			{
				var req = CreateRequest(BuildUrl(remoteFile), "GET", CancellationToken.None);
				using (var resp = (HttpWebResponse)req.GetResponse())
				using (var respStm = resp.GetResponseStream())
				using (var buf = new MemoryStream())
				{
					byte[] data = new byte[numBytes];
					// Reads until numBytes are received or the stream ends, so the result is shorter
					// than numBytes only for a shorter file; zero bytes gives an empty array.
					int got = 0, n;
					while (got < numBytes && (n = respStm.Read(data, got, numBytes - got)) > 0)
						got += n;
					if (got == numBytes)
						return data;
					// Copies only the received bytes, so a shorter file gives a shorter array.
					return data.Take(got).ToArray();
				}
			});
		}

		public Task<Stream> GetStream(string remoteFile)
		{
			return Execute(() =>
			{
				// The response is not disposed here: the caller owns the returned stream and must
				// dispose it. The semaphore is released as soon as the stream is returned, before
				// any of it is read.
				var req = CreateRequest(BuildUrl(remoteFile), "GET", CancellationToken.None);
				var resp = (HttpWebResponse)req.GetResponse();
				return resp.GetResponseStream();
			});
		}

		public Task PutText(string remoteFile, string text, Encoding encoding)
		{
			return Execute(() =>
			{
				// With a null encoding the text is written as Latin-1, and characters outside that
				// set cannot round-trip.
				var req = CreateRequest(BuildUrl(remoteFile), "PUT", CancellationToken.None);
				// The writer is disposed before GetResponse so the body is complete and the
				// request stream closed. GetResponse then throws a WebException for an error
				// status.
				using (var reqStm = req.GetRequestStream())
				using (var reqWriter = new StreamWriter(reqStm, encoding ?? _encodingLatin1))
				{
					reqWriter.Write(text);
				}
				using (var resp = req.GetResponse())
				{
				}
			});
		}

		public Task PutBytes(string remoteFile, byte[] data)
		{
			return Execute(() =>
			{
				var req = CreateRequest(BuildUrl(remoteFile), "PUT", CancellationToken.None);
				// The request stream is closed before GetResponse sends the request and reads the
				// reply.
				using (var reqStm = req.GetRequestStream())
				using (var dataStm = new MemoryStream(data))
				{
					dataStm.CopyStream(reqStm, null, null, CancellationToken.None);
				}
				using (var resp = req.GetResponse())
				{
				}
			});
		}

		/// <summary>
		/// Delete file
		/// </summary>
		public Task DeleteFile(string remoteFile, CancellationToken ct)
		{
			// Files and directories share one DELETE request, and RemoveDirectory's non-empty rule
			// is left to the controller.
			return Execute(() => DeleteFileResourceInternal(remoteFile, ct));
		}

		/// <summary>
		/// Delete a directory, fails if it is not empty.
		/// </summary>
		public Task RemoveDirectory(string remotePath, CancellationToken ct)
		{
			return Execute(() => DeleteFileResourceInternal(remotePath, ct));
		}

		/// <summary>
		/// Takes no lock of its own, so it must only be called inside Execute.
		/// </summary>
		private void DeleteFileResourceInternal(string remoteFile, CancellationToken ct)
		{
			var req = CreateRequest(BuildUrl(remoteFile), "DELETE", ct);
			using (var resp = req.GetResponse())
			{
			}
		}


		/// <summary>
		/// Recursively delete a directory, including all its contents.
		/// </summary>
		public Task RemoveDirectoryRecursive(string remotePath, CancellationToken ct)
		{
			// Contents are deleted first, then the directory itself.
			return Execute(() => RemoveDirectoryRecursiveInternal(remotePath, ct));
		}

		/// <summary>
		/// Recurses depth-first inside a single Execute, calling the Internal helpers rather than
		/// the public methods. The semaphore is not reentrant, so a nested public call would wait
		/// on it forever.
		/// </summary>
		private void RemoveDirectoryRecursiveInternal(string remotePath, CancellationToken ct)
		{
			// Each entry's Path is remotePath + "/" + title, which becomes the path for the next
			// level of recursion.
			foreach (var fi in ListDirectoryInternal(remotePath, ct))
			{
				if (fi.IsDirectory)
					RemoveDirectoryRecursiveInternal(fi.Path, ct);
				else
					DeleteFileResourceInternal(fi.Path, ct);
			}
			DeleteFileResourceInternal(remotePath, ct);
		}

		/// <summary>
		/// Lists a remote directory.
		/// </summary>
		public Task<RobFileInfo[]> ListDirectory(string remoteDir)
		{
			return Execute(() =>
			{
				return ListDirectoryInternal(remoteDir, CancellationToken.None);
			});
		}

		public Task<RobFileInfo[]> ListDirectory(string remoteDir, CancellationToken ct, string searchPattern)
		{
			return Execute(() =>
			{
				// Every page is fetched first, and the wildcard then filters the complete list on
				// the client.
				var res = ListDirectoryInternal(remoteDir, ct);
				if (!string.IsNullOrEmpty(searchPattern))
				{
					var re = WildcardToRegex(searchPattern);
					return res.Where(fi => re.IsMatch(fi.Name)).ToArray();
				}
				else
					return res;
			});
		}

		private RobFileInfo[] ListDirectoryInternal(string remoteDir, CancellationToken ct)
		{
			var ret = new List<RobFileInfo>();

			// json is false so the base URL carries no query. The first page uses "?json=1", and
			// each later page appends the decoded "next" href to the same base URL.
			string url = BuildUrl(remoteDir, null, false);
			string pars = "?json=1";
			while (true)
			{
				// Cancellation is checked before each page request, and ct also aborts a page
				// request already in flight.
				ct.ThrowIfCancellationRequested();

				var req = CreateRequest(url + pars, "GET", ct);
				var result = this.GetJsonResponse<FsResult>(req);
				// Modified is not read here, but RobFileInfo's setter calls it for every entry, so
				// a date string in the wrong format fails the whole listing.
				var resultInfo = result.Embedded.State.Select(s => new RobFileInfo
				{
					IsDirectory = s.IsDirectory,
					Path = remoteDir + "/" + s.Title,
					Modified = s.Modified,
					IsReadOnly = s.ReadOnly,
					Size = s.Size,
				});
				ret.AddRange(resultInfo);

				FsLink link;
				if (!result.Links.TryGetValue("next", out link))
				{
					break;
				}
				else
				{
					// The href arrives HTML-encoded, e.g. "&amp;" for "&", and must be decoded
					// before being appended to the base URL.
					pars = WebUtility.HtmlDecode(link.HRef);
				}
			}
			return ret.ToArray();
		}

		public Task CreateDirectory(string remotePath)
		{
			return Execute(() =>
			{
				// Example: "/hd/a/b/" is trimmed to "/hd/a/b", giving basePath "/hd/a" and
				// childName "b". A path with no "/" throws ArgumentException.
				if (remotePath.EndsWith("/"))
				{
					// Don't do this operation on the directory itself (we could end up creating a directory with the same name)
					remotePath = remotePath.Substring(0, remotePath.Length - 1);
				}
				int lastSep = remotePath.LastIndexOf('/');
				if (lastSep < 0)
					throw new ArgumentException();
				string basePath = remotePath.Substring(0, lastSep);
				string childName = remotePath.Substring(lastSep + 1, remotePath.Length - lastSep - 1);

				var postData = $"fs-newname={EncodePostDataItem(childName)}";
				// Newer controllers POST "fs-newname=b" to "/hd/a/create". Older ones POST
				// "fs-newname=b&fs-action=create" to "/hd/a".
				if (_conn.CheckVersion(7, 0))
				{
					// RWS2 behavior
					basePath += "/create";
				}
				else
				{
					// RWS1 behavior
					postData += "&fs-action=create";
				}

				var req = CreateRequest(BuildUrl(basePath), "POST", CancellationToken.None);
				SetPostData(req, postData);
				using (var resp = req.GetResponse())
				{
					// OK: Nothing to do
				}
			});
		}

		/// <summary>
		/// Must be called before GetResponse, since it writes and closes the request body.
		/// </summary>
		void SetPostData(HttpWebRequest r, string contentText, string apiVer = DefaultRwsApiVersion)
		{
			if (_conn.CheckVersion(7, 0))
				r.ContentType = "application/x-www-form-urlencoded;v=" + apiVer;
			else
				r.ContentType = "application/x-www-form-urlencoded";

			// ContentLength counts UTF-8 bytes, not characters: "fs-newname=ä" is 12 characters
			// but 13 bytes.
			var contentBytes = Encoding.UTF8.GetBytes(contentText);
			r.ContentLength = contentBytes.Length;
			using (var rstm = r.GetRequestStream())
				rstm.Write(contentBytes, 0, contentBytes.Length);
		}

		string EncodePostDataItem(string data)
		{
			// Only "&" is encoded, so "a&b" becomes "a%26b" and is not split into a new form
			// field. Other characters are sent as they are.
			return data.Replace("&", "%26");
		}

		public Task RenameFile(string remotePath, string newName)
		{
			return Execute(() =>
			{
				var postData = $"fs-newname={EncodePostDataItem(newName)}";
				if (_conn.CheckVersion(7, 0))
				{
					// RWS2 behavior
					remotePath += "/rename";
				}
				else
				{
					// RWS1 behavior
					postData += "&fs-action=rename";
				}
				// A 404 reply is swallowed, so renaming a missing path completes without error.
				// Any other failure propagates.
				var req = CreateRequest(BuildUrl(remotePath), "POST", CancellationToken.None);
				SetPostData(req, postData);
				try
				{
					using (var resp = req.GetResponse())
					{
					}
				}
				catch (WebException ex) when ((ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
				{
					// A 404 Not Found response is ignored.
				}
			});
		}

		public Task<bool> FileExists(string remoteFile)
		{
			return Execute(() =>
			{
				try
				{
					// HEAD asks for headers only, and any successful reply counts as the file
					// existing.
					var req = CreateRequest(BuildUrl(remoteFile), "HEAD", CancellationToken.None);
					using (var resp = req.GetResponse())
					{
						return true;
					}
				}
				catch (WebException ex) when (ex.Status == WebExceptionStatus.ServerProtocolViolation)
				{
					// Early embedded Webserver may close the TCP connection
					// if some file is missing; try again.

					try
					{
						// The retry first requests the top level, then repeats the HEAD, and
						// reports true if both succeed.
						using (var r = CreateRequest(BuildUrl(""), "GET", CancellationToken.None).GetResponse())
						{
						}
						using (var r = CreateRequest(BuildUrl(remoteFile), "HEAD", CancellationToken.None).GetResponse())
						{
						}
						return true;
					}
					catch (WebException ex2)
					{
						// 4xx replies mean the file is missing. Everything else, including errors
						// with no status (0), is rethrown.
						if (Not4XXException(ex2))
							throw;
						SendDummyRequest();
						return false;
					}
				}
				catch (WebException ex)
				{
					if (Not4XXException(ex))
						throw;
					SendDummyRequest();
					return false;
				}
			});
		}

		/// <summary>
		/// Example: 404 gives false (a missing file), while 503 or 0 gives true.
		/// </summary>
		bool Not4XXException(WebException wex)
		{
			var sc = (int)GetHttpStatusCode(wex);
			return sc < 400 || sc >= 500;
		}

		void SendDummyRequest()
		{
			// Send a request to the top level to reset the connection state
			// after a failed file request.
			try
			{
				// Its own failure is ignored so that FileExists can still return false.
				using (CreateRequest(BuildUrl(""), "GET", CancellationToken.None).GetResponse())
				{
				}
			}
			catch (WebException)
			{
				// Nothing to do
			}
		}

		public Task<bool> DirectoryExists(string remotePath)
		{
			return Execute(() =>
			{
				// if the path points to the root
				if (string.IsNullOrEmpty(remotePath) || remotePath.Trim(' ', '\\', '/').Equals("ctrl:", StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}
				try
				{
					// Any exception, including timeouts and server errors, is reported as false,
					// not only "not found".
					var req = CreateRequest(BuildUrl(remotePath, null, false), "GET", CancellationToken.None);
					using (var resp = req.GetResponse())
					{
						return true;
					}
				}
				catch
				{
					return false;
				}

			});
		}

		public Task CopyFile(string sourcePath, string destPath)
		{
			// Files and directories use the same copy request.
			return Execute(() => CopyFileResource(sourcePath, destPath));
		}

		public Task CopyDirectory(string sourcePath, string destPath)
		{
			return Execute(() => CopyFileResource(sourcePath, destPath));
		}

		private void CopyFileResource(string sourcePath, string destPath)
		{
			// The built destination goes in the form body, while the source becomes the URL.
			// fs-overwrite=true asks the controller to replace an existing target.
			destPath = BuildPath(destPath);

			var postData = $"fs-overwrite=true&fs-newname={EncodePostDataItem(destPath)}";
			if (_conn.CheckVersion(7, 0))
			{
				sourcePath += "/copy";
			}
			else
			{
				postData += "&fs-action=copy";
			}

			var req = CreateRequest(BuildUrl(sourcePath), "POST", CancellationToken.None);
			SetPostData(req, postData);
			using (var resp = req.GetResponse())
			{
			}
		}

		/// <summary>
		/// Maps the HAL-style listing reply: "_links" holds navigation such as "next", and
		/// "_embedded" holds the entries.
		/// </summary>
		[DataContract]
		public class FsResult
		{
			[DataMember(Name = "_links")]
			public Dictionary<string, FsLink> Links { get; set; }

			[DataMember(Name = "_embedded")]
			public FsEmbedded Embedded { get; set; }
		}

		[DataContract]
		public class FsLink
		{
			[DataMember(Name = "href")]
			public string HRef { get; set; }
		}

		[DataContract]
		public class FsEmbedded
		{
			[DataMember(Name = "_state")]
			public FsState[] State { get; set; }
		}

		[DataContract]
		public class FsState
		{
			[DataMember(Name = "_type")]
			public string Type { get; set; }

			[DataMember(Name = "_title")]
			public string Title { get; set; }

			/// <summary>
			/// DataContract serialization fills these private members too, and Modified reads them.
			/// </summary>
			[DataMember(Name = "fs-cdate")]
			string CDateString { get; set; }

			[DataMember(Name = "fs-mdate")]
			string MDateString { get; set; }

			[DataMember(Name = "fs-size")]
			public long Size { get; set; }

			[DataMember(Name = "fs-readonly")]
			public bool ReadOnly { get; set; }

			/// <summary>
			/// Only "fs-dir" counts as a directory, so every other type listed is treated as a
			/// file.
			/// </summary>
			public bool IsDirectory
			{
				get
				{
					// fs-reg, fs-lnk1, fs-file, fs-dir, fs-dev, fs-appl or fs-unknown
					return Type == "fs-dir";
				}
			}

			/// <summary>
			/// Falls back to the creation date when no modification date is present. With neither,
			/// ParseExact throws ArgumentNullException. The literal " T " requires the spaces
			/// around T, and the result has DateTimeKind.Unspecified.
			/// </summary>
			public DateTime Modified
			{
				get
				{
					// RWS2 Example: "2020-06-12 T 23:49:07"
					return DateTime.ParseExact(MDateString ?? CDateString, "yyyy-MM-dd T HH:mm:ss",
						System.Globalization.CultureInfo.InvariantCulture);
				}
			}
		}

		/// <summary>
		/// Checks if an object name is valid
		/// </summary>
		/// <param name="name">Name to validate</param>
		/// <returns>Boolean</returns>
		public bool IsValidName(string name)
		{
			// A name is valid only when the check reports PathError.None.
			return FileUtils.CheckControllerFileName(name) == PathError.None;
		}

		/// <summary>
		/// Checks if a fully qualified controller object path is valid
		/// </summary>
		/// <param name="path">Path to validate, file or folder</param>
		/// <param name="isFile">for file verification</param>
		/// <returns>PathError</returns>
		public PathError CheckPath(string path, bool isFile)
		{
			return FileUtils.CheckControllerPath(path, isFile);
		}
	}

}
