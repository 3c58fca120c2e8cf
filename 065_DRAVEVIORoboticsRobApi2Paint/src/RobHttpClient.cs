/*
 * Wraps one HttpClient for GET, POST, PUT, DELETE, HEAD and OPTIONS calls, using network
 * credentials, no proxy, a 25-second timeout and keep-alive headers. Every call except DoOption
 * waits on a one-slot semaphore, so those requests run one at a time. After each response,
 * CheckCookie records a changed value of the named cookie. Failed responses have their body logged
 * first, and a 401 while that cookie is held becomes a RobApi2NotWorkingCorrectlyException. GET,
 * DELETE, HEAD and OPTIONS throw on non-success through EnsureSuccessStatusCode, while POST and
 * some PUT branches hand failed responses back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
	internal class RobHttpClient : IRobHttpClient, IDisposable
	{
		private HttpClient _httpClient;
		private CookieContainer _cookieContainer;
		private HttpClientHandler _httpClientHandler;
		private bool _disposed;
		/// <summary>
		/// Serializes requests across the Do methods except DoOption. Dispose sets it to null.
		/// </summary>
		private SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
		private NetworkCredential _httpUser;
		/// <summary>
		/// Last seen value of the checked cookie. It starts empty, so the first cookie seen counts
		/// as a new value.
		/// </summary>
		private string _clientId = string.Empty;

		/// <summary>
		/// The credential is built from username and password and attached to the handler, so
		/// requests can answer an authentication challenge.
		/// </summary>
		public RobHttpClient(string username, string password, string domain = "")
		{
			_httpUser = new NetworkCredential(username, password);
			SetupHttpClient();
		}

		private void SetupHttpClient()
		{
			Logger.LogDebugMessage("RobHttpClient", "SetupHttpClient", Severity.Debug);

			// every time, set up new httpClient, cookiecontainer, httpClinetHanderl
			_cookieContainer = new CookieContainer();
			_httpClientHandler = new HttpClientHandler();
			_httpClientHandler.UseProxy = false;
			_httpClientHandler.Credentials = this._httpUser;
			_httpClient = new HttpClient(_httpClientHandler);
			// Applies to each request. A request that runs longer is cancelled by HttpClient.
			_httpClient.Timeout = new TimeSpan(0, 0, 25);
			_httpClient.DefaultRequestHeaders.ConnectionClose = false;
			// DoGet removes this header around logout requests and then adds it back.
			_httpClient.DefaultRequestHeaders.Add("Keep-Alive", "timeout=5, max=50");
		}

		public CookieCollection GetCookies(Uri uri)
		{
			return _httpClientHandler.CookieContainer.GetCookies(uri);
		}

		private async Task ReadHttpResponseMessage(HttpResponseMessage response)
		{
			// A 401 while the named cookie exists for that URI throws here, before the body is
			// read. The caller then sees this exception rather than HttpRequestException.
			if (response.StatusCode == HttpStatusCode.Unauthorized)
			{
				Uri uri = response.RequestMessage.RequestUri;
				if (GetCookies(uri)["ABBCX"] != null)
				{
					throw new RobApi2NotWorkingCorrectlyException("have cookie and unauthorized, need to logout");
				}
			}

			// Reading the body is for logging only. Errors are logged and swallowed, so the
			// caller's own status check still decides the outcome.
			try
			{
				Logger.LogDebugMessage("RobHttpClient", "ClearCookieContainer", Severity.Debug);
				string content = await response.Content.ReadAsStringAsync();
				Logger.LogDebugMessage("RobHttpClient", string.Format("ClearCookieContainer:{0}", response.StatusCode.ToString()), Severity.Debug);
				Logger.LogDebugMessage("RobHttpClient", string.Format("ClearCookieContainer:{0}", content), Severity.Debug);
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);
			}
		}

		public async Task<HttpResponseMessage> DoGet(string uri)
		{
			
			try
			{
				await _semaphore.WaitAsync();
				// Plain substring match: any URI containing "logout" closes the connection after
				// the response and drops Keep-Alive. The finally block restores both, so later
				// requests reuse connections again.
				if(uri.IndexOf("logout") != -1)
				{
					_httpClient.DefaultRequestHeaders.ConnectionClose = true;
					if(_httpClient.DefaultRequestHeaders.Contains("Keep-Alive"))
					{
						_httpClient.DefaultRequestHeaders.Remove("Keep-Alive");
					}
				}

				HttpResponseMessage response = await _httpClient.GetAsync(uri);
				
				if (!response.IsSuccessStatusCode)
				{
					await ReadHttpResponseMessage(response);
				}
				// Runs before EnsureSuccessStatusCode, so a cookie change is recorded even for a
				// non-success response, unless the 401 check above has already thrown.
				CheckCookie(uri);
				return response.EnsureSuccessStatusCode();
			}
			finally
			{
				if (uri.IndexOf("logout") != -1)
				{
					_httpClient.DefaultRequestHeaders.ConnectionClose = false;
					if (!_httpClient.DefaultRequestHeaders.Contains("Keep-Alive"))
					{
						_httpClient.DefaultRequestHeaders.Add("Keep-Alive", "timeout=5, max=50");
					}
				}

				// In finally, so a failed or cancelled request still frees the slot for the next
				// caller.
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Compares the named cookie for the URI with _clientId and stores and logs a new value.
		/// For example, "" changing to a value logs once, and the same value seen again logs
		/// nothing. A malformed URI or any other error is logged, not thrown.
		/// </summary>
		private void CheckCookie(string uri)
		{
			try
			{
				Uri u = new Uri(uri);
				CookieCollection c = this._httpClientHandler.CookieContainer.GetCookies(u);
				if (c["ABBCX"] != null && c["ABBCX"].Value != this._clientId)
				{
					_clientId = c["ABBCX"].Value;
					Logger.LogMessage(Severity.Info ,"RobHttpClient", "New clientId for uri:{0}", uri);
				}
			}
			catch(Exception ex)
			{
				Logger.LogException(ex);
			}
		}

		/// <summary>
		/// Same flow as DoGet but cancellable, without the logout header handling. The token is
		/// passed only to GetAsync, not to the semaphore wait.
		/// </summary>
		public async Task<HttpResponseMessage> DoGet(string uri, CancellationToken ct)
		{
			try
			{
				await _semaphore.WaitAsync();

				HttpResponseMessage response = await _httpClient.GetAsync(uri, ct);
				if (!response.IsSuccessStatusCode)
				{
					await ReadHttpResponseMessage(response);
				}
				CheckCookie(uri);
				return response.EnsureSuccessStatusCode();
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Chooses the body by entity type: a key/value list is form-url-encoded, a string is sent
		/// as UTF-8 with a form content type, a Stream goes as raw content, and anything else, null
		/// included, sends an empty form body. Responses are returned without a status check, so
		/// callers must inspect failures themselves.
		/// </summary>
		public async Task<HttpResponseMessage> DoPost(HttpRequest request)
		{
			try
			{
				await _semaphore.WaitAsync();

				HttpRequestMessage rm = new HttpRequestMessage(HttpMethod.Post, request.GetURI());

				// Parameters added with HttpRequest.AddParameter come back from GetEntity as a
				// string, so they take the string branch. GetEntity re-encodes them on each call.
				if (request.GetEntity() is List<KeyValuePair<string, string>>)
				{
					List<KeyValuePair<string, string>> c = request.GetEntity() as List<KeyValuePair<string, string>>;
					rm.Content = new FormUrlEncodedContent(c);
					HttpContent content = rm.Content;

					HttpResponseMessage resp = await _httpClient.PostAsync(request.GetURI(), content);
					CheckCookie(request.GetURI());
					if (!resp.IsSuccessStatusCode)
					{
						await ReadHttpResponseMessage(resp);
					}
					return resp;
				}
				else if (request.GetEntity() is string)
				{
					string content = request.GetEntity() as string;
					rm.Content = new StringContent(content, Encoding.UTF8, "application/x-www-form-urlencoded");
					HttpContent ct = rm.Content;
					HttpResponseMessage resp = await _httpClient.PostAsync(request.GetURI(), ct);
					CheckCookie(request.GetURI());
					if (!resp.IsSuccessStatusCode)
					{
						await ReadHttpResponseMessage(resp);
					}
					return resp;
				}
				else if (request.GetEntity() is Stream)
				{
					Stream s = request.GetEntity() as Stream;
					StreamContent contet = new StreamContent(s);
					HttpResponseMessage resp = await _httpClient.PostAsync(request.GetURI(), contet);
					CheckCookie(request.GetURI());
					if (!resp.IsSuccessStatusCode)
					{
						await ReadHttpResponseMessage(resp);
					}
					return resp;
				}
				else
				{
					HttpResponseMessage resp = await _httpClient.PostAsync(request.GetURI(), new StringContent(string.Empty, Encoding.UTF8, "application/x-www-form-urlencoded"));
					CheckCookie(request.GetURI());
					if (!resp.IsSuccessStatusCode)
					{
						await ReadHttpResponseMessage(resp);
					}
					return resp;
				}
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// String and Stream entities return the response whatever its status. A null entity sends
		/// no body and throws on failure. Any other entity type sends nothing.
		/// </summary>
		public async Task<HttpResponseMessage> DoPut(HttpRequest request)
		{
			try
			{
				await _semaphore.WaitAsync();

				HttpRequestMessage httpRequestMsg = new HttpRequestMessage(HttpMethod.Put, request.GetURI());

				if (request.GetEntity() is string)
				{
					string data = request.GetEntity() as string;
					httpRequestMsg.Content = new StringContent(data, Encoding.UTF8, "application/x-www-form-urlencoded");
					HttpContent content = httpRequestMsg.Content;
					HttpResponseMessage resp = await _httpClient.PutAsync(request.GetURI(), content);
					CheckCookie(request.GetURI());
					if (!resp.IsSuccessStatusCode)
					{
						await ReadHttpResponseMessage(resp);
					}
					return resp;
				}
				else if (request.GetEntity() is Stream)
				{
					Stream data = (Stream)request.GetEntity();
					StreamContent content = new StreamContent(data);
					HttpResponseMessage resp = await _httpClient.PutAsync(request.GetURI(), content);
					CheckCookie(request.GetURI());
					if (!resp.IsSuccessStatusCode)
					{
						await ReadHttpResponseMessage(resp);
					}
					return resp;
				}
				else if (request.GetEntity() == null)
				{
					HttpResponseMessage resp = await _httpClient.PutAsync(request.GetURI(), null);
					CheckCookie(request.GetURI());
					if (!resp.IsSuccessStatusCode)
					{
						await ReadHttpResponseMessage(resp);
					}
					return resp.EnsureSuccessStatusCode();
				}
				// Reached only for an entity that is not a string, Stream or null: no request is
				// made.
				return null;
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Cancellable PUT that handles only string and Stream entities and throws on non-success.
		/// Any other entity, null included, returns null without sending.
		/// </summary>
		public async Task<HttpResponseMessage> DoPut(HttpRequest request, CancellationToken ct)
		{
			try
			{
				await _semaphore.WaitAsync();

				HttpRequestMessage rm = new HttpRequestMessage(HttpMethod.Put, request.GetURI());

				if (request.GetEntity() is string)
				{
					string data = request.GetEntity() as string;
					rm.Content = new StringContent(data, Encoding.UTF8, "application/x-www-form-urlencoded");
					HttpContent content = rm.Content;

					HttpResponseMessage response = await _httpClient.PutAsync(request.GetURI(), content, ct);
					CheckCookie(request.GetURI());

					if (!response.IsSuccessStatusCode)
					{
						await ReadHttpResponseMessage(response);
					}
					return response.EnsureSuccessStatusCode();
				}
				else if (request.GetEntity() is Stream)
				{
					Stream s = request.GetEntity() as Stream;
					StreamContent content = new StreamContent(s);
					HttpResponseMessage response = await _httpClient.PutAsync(request.GetURI(), content, ct);
					CheckCookie(request.GetURI());
					if (!response.IsSuccessStatusCode)
					{
						await ReadHttpResponseMessage(response);
					}
					return response.EnsureSuccessStatusCode();
				}
				return null;
			}
			finally
			{
				_semaphore.Release();
			}
		}

		public async Task<HttpResponseMessage> DoDelete(string uri)
		{
			try
			{
				await _semaphore.WaitAsync();
				HttpResponseMessage response = await _httpClient.DeleteAsync(uri);
				CheckCookie(uri);
				if (!response.IsSuccessStatusCode)
				{
					await ReadHttpResponseMessage(response);
				}
				return response.EnsureSuccessStatusCode();
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Built as a request message because HttpClient has no HEAD helper method.
		/// </summary>
		public async Task<HttpResponseMessage> DoHead(string uri)
		{
			try
			{
				await _semaphore.WaitAsync();

				HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Head, uri);
				HttpResponseMessage response = await _httpClient.SendAsync(request);
				CheckCookie(uri);
				if (!response.IsSuccessStatusCode)
				{
					await ReadHttpResponseMessage(response);
				}
				return response.EnsureSuccessStatusCode();
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// Does not take the semaphore, so it can run while another request is in flight.
		/// </summary>
		public async Task<HttpResponseMessage> DoOption(string uri)
		{
			
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Options, uri);
			HttpResponseMessage response = await _httpClient.SendAsync(request);
			CheckCookie(uri);
			if (!response.IsSuccessStatusCode)
			{
				await ReadHttpResponseMessage(response);
			}
			return response.EnsureSuccessStatusCode();
		}

		protected virtual void Dispose(bool disposing)
		{
			// The _disposed flag makes a second call do nothing. After disposal the nulled fields
			// leave the instance unusable.
			if (!_disposed)
			{
				if (disposing)
				{
					if (_semaphore != null)
					{
						_semaphore.Dispose();
						_semaphore = null;
					}
					if (_httpClient != null)
					{
						_httpClient.Dispose();
						_httpClient = null;
					}
					if (_httpClientHandler != null)
					{
						_httpClientHandler.Dispose();
						_httpClientHandler = null;
					}
				}

				_disposed = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// Suppress finalization since everything has been cleaned.
			GC.SuppressFinalize(this);
		}
	}
}
