namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    #region 

    using DRAVEVIO.Robotics.RobApi2.Paint.Controller;
    using DRAVEVIO.Robotics.RobApi2.Paint.FileServices;
    using DRAVEVIO.Robotics.RobApi2.Paint.InfoStream;
    using DRAVEVIO.Robotics.RobApi2.Parser;
    using DRAVEVIO.Robotics.RobApi2.Paint.Rapid;
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    #endregion

    #region Interfaces

    /// <summary>
    /// HTTP client used for the requests to the controller.
    /// </summary>
    public interface IRobHttpClient : IDisposable
    {
        Task<HttpResponseMessage> DoDelete(string uri);

        Task<HttpResponseMessage> DoGet(string uri);

        Task<HttpResponseMessage> DoGet(string uri, CancellationToken ct);

        Task<HttpResponseMessage> DoHead(string uri);

        Task<HttpResponseMessage> DoOption(string uri);

        /// <summary>
        /// Post and put take an HttpRequest that carries the body. Get, delete, head and option
        /// take only a URI.
        /// </summary>
        Task<HttpResponseMessage> DoPost(HttpRequest request);

        Task<HttpResponseMessage> DoPut(HttpRequest request);

        Task<HttpResponseMessage> DoPut(HttpRequest request, CancellationToken ct);

        /// <summary>
        /// Exposes session cookies, for example so they can be handed to the websocket through
        /// SetCookie.
        /// </summary>
        CookieCollection GetCookies(Uri uri);
    }

    /// <summary>
    /// Transport factory using HTTP and Websocket instances.
    /// </summary>
    public interface ITransportFactory
    {
        /// <summary>
        /// Get a configured HttpClient instance.
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="password">Password</param>
        /// <param name="domain">Domain</param>
        /// <returns>
        /// A <see cref="IRobHttpClient"/> implementation that wraps a <see cref="HttpClient"/> instance
        /// </returns>
        IRobHttpClient GetHttpClient(string username, [System.Diagnostics.CodeAnalysis.SuppressMessage("DRAVEVIO.Robotics.RobApi2.Monitoring.Scripts.Rules", "SecurityRuleSet0007:DoNotUseHardcodedCredentials", Justification = "Placeholder for login credentials")] string password, string domain);
        /// <summary>
        /// The protocols are passed through to the websocket implementation.
        /// </summary>
        IWebSocket GetWebSocket(string wsUrl, params string[] protocols);
    }
    /// <summary>
    /// Callbacks for websocket events received from Websocket4Net/Websocket Sharp.
    /// </summary>
    public interface IWebSocket
    {
        event EventHandler OnOpen;

        event EventHandler<IErrorEventArgs> OnError;

        event EventHandler<IMessageEventArgs> OnMessage;

        event EventHandler<ICloseEventArgs> OnClose;

        bool IsAlive { get;}

        void Close();

        /// <summary>
        /// Must be called before Connect for the cookie to go with the handshake.
        /// </summary>
        void SetCookie(string name, string value);

        void Connect();

        /// <summary>
        /// With preAuth set, credentials go with the first request instead of waiting for a
        /// challenge.
        /// </summary>
        void SetCredentials(string username, string password, bool preAuth);
    }
    /// <summary>
    /// Callback interface for close events received from the websocket.
    /// </summary>
    public interface ICloseEventArgs
    {
        /// <summary>
        /// Close status code sent by the peer or set locally.
        /// </summary>
        ushort Code { get; }

        string Reason { get; }

        bool WasClean { get; }
    }
    /// <summary>
    /// Callback interface for error events received from Websocket4Net.
    /// </summary>
    public interface IErrorEventArgs
    {
        Exception Exception { get; }

        string Message { get; }
    }
    /// <summary>
    /// Callback interface to message events received from Websocket4Net.
    /// </summary>
    public interface IMessageEventArgs
    {
        string Data { get; }

        /// <summary>
        /// IsText and IsBinary tell whether Data or RawData holds the payload.
        /// </summary>
        bool IsBinary { get; }

        bool IsPing { get; }

        bool IsText { get; }

        byte[] RawData { get; }
    }


    /// <summary>
    /// One single receiver of log messages
    /// </summary>
    public interface LoggerListener
    {
        /// <summary>
        /// The severity is passed as an int holding a Severity value.
        /// </summary>
        void LogMessage(int severity, string source, string message);
    }
    #endregion

    #region Delegates

    #endregion
}
