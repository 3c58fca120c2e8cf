/*
 * Wraps an HTTP response and reads its body at most once. A successful body is cached and can be
 * parsed into an AppState, while an error body is read separately for logging. Disposing the
 * result disposes the response.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using DRAVEVIO.Robotics.RobApi2.Parser;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
	internal class TransportResult : IDisposable
	{
		/// <summary>
		/// Body of a successful response, cached by ReadContentAsync; it stays null for a
		/// non-success reply.
		/// </summary>
		private string _result;

		private string _resultError;

		public TransportResult(HttpResponseMessage httpResponseMessage)
		{
			HttpResponseMessage = httpResponseMessage;

			Logger.LogDebugMessage("TransportResult", $"result :{httpResponseMessage.StatusCode}", Severity.DebugLevel2);
		}

		public HttpResponseMessage HttpResponseMessage { get; private set; }

		public async Task<AppState> ResultToAppState()
		{
			var result = await ReadContentAsync();
			// Covers an empty body as well as a non-success status, because ReadContentAsync
			// returns null for the latter.
			if (string.IsNullOrWhiteSpace(result))
			{
				Logger.LogDebugMessage("TransportResult:ResultToAppState", "result :null", Severity.DebugLevel2);
				return null;
			}
			else
			{
				Logger.LogDebugMessage("TransportResult:ResultToAppState", $"result :{result}", Severity.DebugLevel2);
				return XHTMLAppStateParser.ToAppState(result);
			}
		}

		public string LocationHeader()
		{
			return HttpResponseMessage.Headers.Location.ToString();
		}

		public async Task<string> ReadContentAsync()
		{
			// After the first read, the cached string is returned without touching the content
			// stream again.
			if (_result == null && HttpResponseMessage != null)
			{
				if (HttpResponseMessage.IsSuccessStatusCode)
				{
					_result = await HttpResponseMessage.Content.ReadAsStringAsync();
				}
			}

			return _result;

		}


		public bool IsSuccessStatusCode
		{
			get
			{
				if (HttpResponseMessage != null)
				{
					return HttpResponseMessage.IsSuccessStatusCode;
				}
				return false;
			}


		}

		/// <summary>
		/// Throws HttpRequestException on a non-success status and otherwise returns the response.
		/// </summary>
		public HttpResponseMessage EnsureSuccessStatusCode()
		{
			return HttpResponseMessage.EnsureSuccessStatusCode();
		}

		public void Dispose()
		{
			if (HttpResponseMessage != null)
			{
				HttpResponseMessage.Dispose();
			}
		}

		internal async Task LogResponseError()
		{
			// Reads the body only if no successful body was cached; once read, later calls here or
			// in GetResponseError reuse _resultError.
			if (_result == null && HttpResponseMessage != null && _resultError == null)
			{

				_resultError = await HttpResponseMessage.Content.ReadAsStringAsync();
			}

			Logger.LogDebugMessage("TransportResult:LogResponseError", $"result :{_resultError}", Severity.DebugLevel2);

		}

        internal async Task<string> GetResponseError()
        {
			if (_result == null && HttpResponseMessage != null && _resultError == null)
			{

				_resultError = await HttpResponseMessage.Content.ReadAsStringAsync();
			}
			return _resultError;


		}
    }
}
