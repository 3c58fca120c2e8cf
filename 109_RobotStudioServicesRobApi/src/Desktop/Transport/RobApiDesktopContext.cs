using RobotStudio.Services.RobApi.Desktop.Transport.DCom;
using RobotStudio.Services.RobApi.Interop;
using RobotStudio.Services.RobApi.Internal;
using RobotStudio.Services.RobApi.Transport;
using RobotStudio.Services.RobApi.Transport.FileTransfer;
using RobotStudio.Services.RobApi.Transport.RWS;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Desktop.Transport
{
    /// <summary>
    /// Provides support functions to robot applications.
    /// </summary>
    public class RobApiDesktopContext : IRobApiContext
    {
        /// <summary>
        /// Gets the netscan service.
        /// </summary>
        /// <returns>The netscan service.</returns>
        public IRobNetscanProvider GetNetscan() => _netscanTask.Result;

        /// <summary>
        /// Resolves the controller through netscan, creates a COM control server for it and
        /// completes only when the connect reply is the text "true".
        /// </summary>
        public Task<IRobCommServer> ConnectAsync(string systemId, Action<bool> connectionStateChanged)
        {
            return TaskUtils.Run<IRobCommServer>(delegate (TaskCompletionSource<IRobCommServer> tcs, List<Action> a)
            {
                // Blocks until the static netscan startup finishes, and rethrows its failure if
                // that startup failed.
                IRobNetscanController remoteController = GetNetscan().GetControllerInfoFromSystemId(systemId);
                IRobComCtrlServer2 robComCtrlServer = (IRobComCtrlServer2)_comCtrlServerFactoryTask.Result.CreateRobComCtrlServer(remoteController.IPAddress, remoteController.SystemId, remoteController.Type, remoteController.NetscanId, _netscanTask.Result.RobNetScan, typeof(IRobComCtrlServer2).GUID);
                var srv = new RobCommServerCOM(robComCtrlServer);
                Action<RobApiResult> completeAction = delegate (RobApiResult res)
                {
                    // Checked first because a timed-out result carries no meaningful status.
                    if (res.Timeout)
                    {
                        tcs.TrySetException(new RobApiException(RobResult.RESULT_EXE, "Timeout"));
                    }
                    else if (res.Status < 0)
                    {
                        tcs.TrySetException(new RobApiException(res.Status, res.Data));
                    }
                    else if (res.Data.ToLowerInvariant() != "true")
                    {
                        tcs.TrySetException(new RobApiException(RobResult.RESULT_ERR, res.Data));
                    }
                    else
                    {
                        // Subscribed only after a successful connect, so connectionStateChanged is
                        // never raised for a failed attempt.
                        srv.SubscribeOnNetworkEvent(delegate (RobEventData data)
                        {
                            connectionStateChanged(data.Status >= 0);
                        });
                        // SetResult instead of TrySetResult, so a second completion for the same
                        // connect would throw.
                        tcs.SetResult(srv);
                    }
                };
                srv.Connect(completeAction, remoteController.IPAddress, remoteController.Type);
            });

        }

        private static Task<IRobComCtrlServerFactory> _comCtrlServerFactoryTask;
        private static Task<RobNetscanProviderCOM> _netscanTask;

        /// <summary>
        /// Initializes a new instance of the <see cref="Transport.RobApiDesktopContext"/> class, connect to daemon via
        /// COM.
        /// </summary>
        static RobApiDesktopContext()
        {
            // Both startup tasks begin when the type is first used, so the daemon's COM server is
            // contacted in the background before any call needs it.
            _comCtrlServerFactoryTask = Task.Run(() =>
            {
                object classObject = Interop.Win32.CoGetClassObject(typeof(RobComCtrlServerClass).GUID, Interop.Win32.CLSCTX.CLSCTX_SERVER, IntPtr.Zero, typeof(IRobComCtrlServerFactory).GUID);
                var factoryServer = (IRobComCtrlServerFactory)classObject;
                // Wait for a while, the netscan started by daemon is not available immediately.
                Thread.Sleep(200);
                return factoryServer;
            });

            _netscanTask = Task.Run(() =>
            {
                IRobNetScan netscan = null;
                try
                {
                    // Blocks on the factory task; if the factory could not be obtained, that
                    // exception is logged and the single retry below meets it again.
                    netscan = (IRobNetScan)_comCtrlServerFactoryTask.Result.CreateNetScanServer(typeof(IRobNetScan).GUID);
                }
                catch (Exception ex)
                {
                    RobHostServices.OnInternalException(ex, false);
                }

                // Start the netscan server may cause netscan restart, try again.
                if (netscan == null)
                {
                    // Wait for a while, the netscan started by daemon is not available immediately.
                    Thread.Sleep(1000);
                    // The retry is not guarded, so a second failure faults the task and is
                    // rethrown by every later GetNetscan call.
                    netscan = (IRobNetScan)_comCtrlServerFactoryTask.Result.CreateNetScanServer(typeof(IRobNetScan).GUID);
                }
                return new RobNetscanProviderCOM(netscan);
            });
        }

        /// <summary>
        /// Create an RWS client instance.
        /// </summary>
        /// <param name="url">The base string for RWS urls.</param>
        /// <param name="creds">Credentials for the RWS connection.</param>
        /// <param name="synchronizationContext">The synchronization context for event callbacks.</param>
        /// <returns>An RWS client instance.</returns>
        public IRwsClient CreateRwsClient(string url, NetworkCredential creds, string systemId, SynchronizationContext synchronizationContext, RobCommandLogger cmdLogger)
        {
            return new RwsXmlClient(url, creds, synchronizationContext, cmdLogger);
        }

        /// <summary>
        /// Create an RWS websocket instance.
        /// </summary>
        /// <param name="client">The corresponding RWS client instance.</param>
        /// <param name="synchronizationContext">The synchronization context for event callbacks.</param>
        /// <returns>An RWS websocket instance</returns>
        public IRwsWebSocket CreateRwsWebSocket(IRwsClient client, SynchronizationContext synchronizationContext)
        {
            return new RwsSubscriptionWebSocket(client);
        }

        /// <summary>
        /// Create a file transfer instance.
        /// </summary>
        /// <param name="conn">Connection parameter.</param>
        /// <param name="creds">Credentials for the connection.</param>
        /// <param name="isInternal">true for internal file access; false for external file access.</param>
        /// <returns>A file transfer instance.</returns>
        public IRobFileTransfer CreateFileTransfer(RobControllerConnection conn, NetworkCredential creds, bool isInternal)
        {
            return FileTransferHelper.CreateFileTransfer(conn, creds, isInternal);
        }
    }
}
