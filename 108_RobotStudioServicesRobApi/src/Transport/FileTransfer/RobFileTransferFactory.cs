/*
 * Public entry points that build RWS file transfer objects, either from a URL with credentials or
 * from an existing connection's RWS client.
 */
using RobotStudio.Services.RobApi.Internal;
using RobotStudio.Services.RobApi.RobApi1;
using RobotStudio.Services.RobApi.RWS;
using RobotStudio.Services.RobApi.Transport.RWS;
using System;
using System.Net;
using System.Threading;

namespace RobotStudio.Services.RobApi.Transport.FileTransfer
{
    public static class RobFileTransferFactory
    {
        public static IRobFileTransfer CreateRwsFileTransfer(string url, NetworkCredential creds, SynchronizationContext ctx, Version robotWareVersion)
        {
            // Each call creates its own RwsXmlClient and logger. Virtual-root mode is enabled for
            // RobotWare 7.2 or later.
            return new RobFileTransferRWS(new RwsXmlClient(url, creds, ctx, new RobCommandLogger(url, true)), robotWareVersion >= new Version(7, 2));
        }

        /// <summary>
        /// The RWS client is found in the same order as in FileTransferHelper.CreateFileTransfer,
        /// but with no version check here.
        /// </summary>
        public static IRobFileTransfer CreateRwsFileTransfer(RobControllerConnection conn)
        {
            var rwsConn = conn as RobControllerConnectionRWS ??
                          (conn as RobControllerConnectionRobApi1)?.RwsConnection ??
                          conn.ParentRwsConnection;

            return new RobFileTransferRWS(rwsConn.RwsClient, conn.VirtualRoot);
        }
    }
}
