using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Internal;
using RobotStudio.Services.RobApi.Transport.FileTransfer;
using RobotStudio.Services.RobApi.Transport.RobAPI1Direct;
using RobotStudio.Services.RobApi.Transport.RWS;

namespace RobotStudio.Services.RobApi.Transport
{
    /// <summary>
    /// Reaches controllers over the network without a local daemon: netscan by UDP
    /// (RobApi1DirectNetscanClient), RobApi1 over TCP (RobApi1DirectClient), RWS over HTTP(S) and
    /// its websocket, and the file transfer FileTransferHelper picks.
    /// </summary>
    public class DefaultLocalRobApiContext : IRobApiContext
    {
        private const int ReconnectDelay = 2000; // ms
        private readonly IRobNetscanProvider _netscan;
        private readonly List<RobApi1DirectClient> _clients = new List<RobApi1DirectClient>();

        /// <summary>
        /// startNetscan starts this context's own netscan; a subclass that gets its netscan
        /// elsewhere passes false and overrides GetNetscan.
        /// </summary>
        public DefaultLocalRobApiContext(bool startNetscan)
        {
            if (startNetscan)
                _netscan = new RobApi1DirectNetscanClient();
        }

        public virtual IRobNetscanProvider GetNetscan() => _netscan;

        /// <summary>
        /// Opens a RobApi1 connection to the address and port netscan reports for systemId. After
        /// a lost connection the client connects again until it is disposed.
        /// </summary>
        public Task<IRobCommServer> ConnectAsync(string systemId, Action<bool> connectionStateChanged)
        {
            return TaskUtils.Run<IRobCommServer>((tcs, actions) =>
            {
                var ctrl = GetNetscan().GetControllerInfoFromSystemId(systemId);
                if (ctrl == null)
                {
                    tcs.TrySetException(new RobApiException(RobHResult.ROBAPI_E_NOTFOUND, "Controller not found in netscan: " + systemId));
                    return;
                }
                bool useTls = ctrl.RobotWareVersion != null && ctrl.RobotWareVersion.Major >= 7;
                var client = new RobApi1DirectClient(c => OnDisconnect(c, ctrl.IPAddress, ctrl.RobApi1PortNumber), connectionStateChanged, useTls);
                client.Connect(ctrl.IPAddress, ctrl.RobApi1PortNumber);
                lock (_clients)
                    _clients.Add(client);
                tcs.TrySetResult(client);
            });
        }

        private async void OnDisconnect(RobApi1DirectClient client, string ipAddress, int port)
        {
            await Task.Delay(ReconnectDelay).ConfigureAwait(false);
            if (client.IsDisposed)
            {
                lock (_clients)
                    _clients.Remove(client);
                return;
            }
            client.Reconnect(ipAddress, port);
        }

        public IRwsClient CreateRwsClient(string url, NetworkCredential creds, string systemId, SynchronizationContext synchronizationContext, RobCommandLogger cmdLogger)
        {
            return new RwsXmlClient(url, creds, synchronizationContext, cmdLogger);
        }

        public IRwsWebSocket CreateRwsWebSocket(IRwsClient client, SynchronizationContext synchronizationContext)
        {
            return new RwsSubscriptionWebSocket(client);
        }

        public IRobFileTransfer CreateFileTransfer(RobControllerConnection conn, NetworkCredential creds, bool isInternal)
        {
            return FileTransferHelper.CreateFileTransfer(conn, creds, isInternal);
        }
    }
}
