/*
 * Wraps one HTTP response and caches its body text after the first successful read, so later reads
 * and ResultToAppState reuse it. A missing or non-success response gives null content. Disposing
 * the wrapper releases the response.
 */
using DRAVEVIO.Robotics.RobApi2.Parser;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobApi2
{
    internal class TransportResult : IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Stays null until a successful read; for a non-success response it remains null, so each
        /// call checks again and returns null.
        /// </summary>
        private string _result;

        #endregion

        #region Construction

        public TransportResult(HttpResponseMessage httpResponseMessage)
        {
            HttpResponseMessage = httpResponseMessage;
            // The response must be non-null here, because its StatusCode is read for logging.
            Logger.LogDebugMessage("TransportResult", string.Format("result :{0}", httpResponseMessage.StatusCode));
        }
        #endregion

        #region AutoProperties

        public HttpResponseMessage HttpResponseMessage { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// AppState object parser
        /// </summary>
        /// <returns>Task<AppState></returns>
        public async Task<AppState> ResultToAppState()
        {
            var result = await ReadContentAsync();
            // An empty or whitespace body, including the null returned for non-success responses,
            // gives null instead of being parsed.
            if (string.IsNullOrWhiteSpace(result))
            {
                Logger.LogDebugMessage("TransportResult:ResultToAppState", "result :null");
                return null;
            }
            Logger.LogDebugMessage("TransportResult:ResultToAppState", string.Format("result :{0}", result));
            return XHTMLAppStateParser.ToAppState(result);
        }

        /// <summary>
        /// ReadContent async Task 
        /// </summary>
        /// <returns>string</returns>
        public async Task<string> ReadContentAsync()
        {
            if (_result == null && HttpResponseMessage != null && HttpResponseMessage.IsSuccessStatusCode)
            {
                _result = await HttpResponseMessage.Content.ReadAsStringAsync();
            }
            return _result;
        }

        /// <summary>
        /// Successful status flag 
        /// </summary>
        public bool IsSuccessStatusCode
        {
            get { return (this.HttpResponseMessage != null) && this.HttpResponseMessage.IsSuccessStatusCode; }
        }

        /// <summary>
        /// Ensure successful status flag 
        /// </summary>
        public HttpResponseMessage EnsureSuccessStatusCode()
        {
            // Unlike IsSuccessStatusCode, this has no null check; a non-success status throws
            // HttpRequestException, otherwise the same message is returned.
            return this.HttpResponseMessage.EnsureSuccessStatusCode();
        }

        public void Dispose()
        {
            // The null-conditional call lets dispose tolerate a null response.
            HttpResponseMessage?.Dispose();
        }

        #endregion
    }
}
