/*
 * Factory for a session's transports: the netscan provider, an async IRobCommServer connection
 * that reports state changes through a bool callback, an RWS client, a web socket built on that
 * client, and file transfer. CreateRwsWebSocket needs an IRwsClient, so CreateRwsClient must run
 * first.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.Transport
{
    public interface IRobApiContext
    {
        IRobNetscanProvider GetNetscan();
        Task<IRobCommServer> ConnectAsync(string systemId, Action<bool> connectionStateChanged);
        IRwsClient CreateRwsClient(string url, NetworkCredential creds, string systemId, SynchronizationContext synchronizationContext, RobCommandLogger cmdLogger);
        IRwsWebSocket CreateRwsWebSocket(IRwsClient client, SynchronizationContext synchronizationContext);
        IRobFileTransfer CreateFileTransfer(RobControllerConnection conn, NetworkCredential creds, bool isInternal);
    }
}
