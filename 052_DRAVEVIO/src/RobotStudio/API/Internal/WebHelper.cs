namespace RobotStudio.API.Internal
{
    using System;
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Net;
    using System.Threading.Tasks;
    using System.Xml.Linq;

    /// <summary>
    /// Utility class for working with web downloads.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class WebHelper
    {
        private static bool _blockInternetAccess;

        static WebHelper()
        {
            Url = new RobotStudioUrl();
            var bia = ConfigurationManager.AppSettings["BlockInternetAccess"];
            // Any value other than "true" in any letter case, including a missing key, allows
            // internet access.
            _blockInternetAccess = string.Equals(bia, "true", StringComparison.OrdinalIgnoreCase);
        }

        #region Public interface

        /// <summary>
        /// Gets the web URLS.
        /// </summary>
        /// <value>The URL.</value>
        public static RobotStudioUrl Url { get; private set; }

        /// <summary>
        /// Initiates a task to download the document requested using web requests.
        /// The download is done using a web request sent by the current process through
        /// the system proxy.
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static Task<XDocument> DownloadXmlDocument(string url)
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    var webRequest = WebHelper.CreateWebRequest(url);
                    using (var reader = new StreamReader(webRequest.GetResponse().GetResponseStream()))
                    {
                        string s = reader.ReadToEnd();
                        try
                        {
                            // A parse failure logs a shortened form of the response and then
                            // rethrows, so the task faults with the parse exception.
                            return XDocument.Parse(s);
                        }
                        catch
                        {
                            if (string.IsNullOrEmpty(s))
                                s = "(empty)";
                            // Log the string somewhere
                            if (s.Length > 250)
                                s = s.Substring(0, 250) + "...";
                            s = s.Replace("\r", "").Replace("\n", " ");
                            DRAVEVIO.Robotics.RobotStudio.Diagnostics.ApplicationLogger.LogError("DownloadXmlDocument() parse error: " + s);
                            throw; 
                        }
                    }
                }
                catch (WebException wex)
                {
                    // The exception is always rethrown. HandleWebException only decides whether it
                    // is logged.
                    HandleWebException(wex);
                    throw;
                }
            });
        }

        private static void HandleWebException(WebException wex)
        {
            // Common non-serious exceptions are not logged.
            if (wex.Status == WebExceptionStatus.NameResolutionFailure ||
                wex.Status == WebExceptionStatus.Timeout ||
                wex.Status == WebExceptionStatus.ConnectionClosed ||
                wex.Status == WebExceptionStatus.ConnectFailure ||
                wex.Status == WebExceptionStatus.ReceiveFailure)
                return;

            // For server errors that are beyond our control, and also notifications of restricted Internet access, do not log.
            wex.Data["WebExceptionStatus"] = wex.Status.ToString();
            var httpResponse = wex.Response as HttpWebResponse;
            if (httpResponse != null)
            {
                if (httpResponse.StatusCode == HttpStatusCode.BadGateway ||
                    httpResponse.StatusCode == HttpStatusCode.GatewayTimeout ||
                    httpResponse.StatusCode == HttpStatusCode.ProxyAuthenticationRequired ||
                    httpResponse.StatusCode == HttpStatusCode.Forbidden)
                    return;

                wex.Data["ResponseStatusCode"] = httpResponse.StatusCode.ToString();
                wex.Data["StatusDescription"] = httpResponse.StatusDescription;
            }

            DRAVEVIO.Robotics.RobotStudio.Diagnostics.ApplicationLogger.LogException(wex, userVisible: false);
        }

        /// <summary>
        /// Creates a web request.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <returns>
        /// Web request
        /// </returns>
        public static WebRequest CreateWebRequest(string url)
        {
            var httpRequest = WebRequest.Create(url);
            var proxy = WebRequest.GetSystemWebProxy();
            // Default credentials let the request pass proxies that require Windows
            // authentication.
            proxy.Credentials = CredentialCache.DefaultCredentials;
            httpRequest.Proxy = proxy;

            // Imitate IE
            if (httpRequest is HttpWebRequest)
            {
                ((HttpWebRequest)httpRequest).UserAgent = "Mozilla/4.0 (compatible; MSIE 5.01; Windows NT 5.0)";
            }

            return httpRequest;
        }

        /// <summary>
        /// Gets a value indicating whether this instance has internet connectivity.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance has internet connectivity; otherwise, <c>false</c>.
        /// </value>
        public static bool HasInternetConnectivity
        {
            get
            {
                if (_blockInternetAccess)
                    return false;

                try
                {
                    Win32.InternetConnectionState flags = 0;
                    // The flags are passed but their value is not used. Only the boolean result
                    // counts.
                    return Win32.InternetGetConnectedState(ref flags, 0);
                }
                catch
                {
                    // If the native check throws, connectivity is assumed, so uploads are still
                    // tried and fail later in the upload loop.
                    return true;
                }
            }
        }
        #endregion
    }
}
