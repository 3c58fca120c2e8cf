using RobotStudio.Services.RobApi.Cached;
using RobotStudio.Services.RobApi.Internal;
using RobotStudio.Services.RobApi.Retained;
using RobotStudio.Services.RobApi.Transport;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.TestSupport
{
    /// <summary>
    /// Test context for unit test support
    /// </summary>
    public class RobApiTestContext : IRobApiContext
    {
        private RobControllerMock _robControllerMock = null;

        /// <summary>
        /// The static constructor registers the extensions once per domain, before any test context
        /// is used.
        /// </summary>
        static RobApiTestContext()
        {
            RobApiSetup.RegisterExtension<RobRetained>(conn => new RobRetained(conn));
            RobApiSetup.RegisterExtension<RobCached>(conn => new RobCached(conn));
            RobApiSetup.RegisterExtension<RobServices>(conn => new RobServices(conn));
        }

        public RobApiTestContext(RobControllerMock robControllerMock)
        {
            _robControllerMock = robControllerMock;
        }

        /// <summary>
        /// Gets the current netscan.
        /// </summary>
        /// <returns></returns>
        public IRobNetscanProvider GetNetscan()
        {
            return new RobPlatformNetscanTest();
        }

        /// <summary>
        /// Attempt to connect through system ID.
        /// </summary>
        /// <param name="systemId"></param>
        /// <param name="connectionStateChanged"></param>
        /// <returns></returns>
        public Task<IRobCommServer> ConnectAsync(string systemId, Action<bool> connectionStateChanged)
        {
            // The connection is made at once and returned as a completed task; systemId is ignored
            // and connectionStateChanged is never called.
            var result = new RobCommServerTest(_robControllerMock);
            result.Connect();
            return Task.FromResult<IRobCommServer>(result);
        }

        /// <summary>
        /// Creates a Rws client. Not supported by the test context.
        /// </summary>
        /// <param name="url">The url of the controller.</param>
        /// <param name="creds">Credentials to pass on.</param>
        /// <param name="systemId">The system ID.</param>
        /// <param name="synchronizationContext">SynchronizationContext for a UI thread to the keep GUI updated.</param>
        /// <param name="cmdLogger">The command logger.</param>
        /// <returns>The Rws client.</returns>
        public IRwsClient CreateRwsClient(string url, NetworkCredential creds, string systemId, SynchronizationContext synchronizationContext, RobCommandLogger cmdLogger)
        {
            // Any test path that reaches RWS client creation throws here.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets a Rws WebSocket object. Not supported by the test context.
        /// </summary>
        /// <param name="client">The RwsClient to base the websocket attempt on.</param>
        /// <param name="synchronizationContext">SynchronizationContext for a UI thread to the keep GUI updated.</param>
        /// <returns>The current web websocket implementation.</returns>
        public IRwsWebSocket CreateRwsWebSocket(IRwsClient client, SynchronizationContext synchronizationContext)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Creates an IRobFileTransfer implementation.
        /// </summary>
        /// <param name="conn">IRobController used for establishing a connection</param>
        /// <param name="creds">Credentials to pass on.</param>
        /// <param name="isInternal">Is it an internal connection.</param>
        /// <returns>The IRobFileTransfer object.</returns>
        public IRobFileTransfer CreateFileTransfer(RobControllerConnection conn, NetworkCredential creds, bool isInternal)
        {
            // Always returns a new test transfer object; conn, creds and isInternal are ignored.
            return new RobFileTransferTest();
        }
    }
}
