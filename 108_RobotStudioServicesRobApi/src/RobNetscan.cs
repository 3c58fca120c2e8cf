using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Internal;
using RobotStudio.Services.RobApi.Transport;

namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// The controllers that netscan finds, through the netscan of an IRobApiContext (Local uses
    /// RobApiSetup.LocalContext), and the events the netscan provider reports.
    /// </summary>
    public class RobNetscan
    {
        private readonly Func<IRobApiContext> _context;
        private readonly object _lock = new object();
        private readonly List<Action<uint, RobCtrlAvailability, NetScanEventReason>> _handlers = new List<Action<uint, RobCtrlAvailability, NetScanEventReason>>();

        public static RobNetscan Local { get; } = new RobNetscan(() => RobApiSetup.LocalContext);

        public RobNetscan(Func<IRobApiContext> context)
        {
            _context = context;
        }

        private IRobNetscanProvider Provider => _context().GetNetscan();

        public Task<RobControllerInfo[]> GetAllControllersAsync()
        {
            return Task.Run(() => Provider.GetAllControllerInfos().Where(c => c != null).Select(ToInfo).ToArray());
        }

        /// <summary>
        /// The controller with this netscan id, or null when netscan does not list it.
        /// </summary>
        public Task<RobControllerInfo> GetControllerInfo(uint netscanId)
        {
            return Task.Run(() =>
            {
                var info = Provider.GetControllerInfoFromNetscanId(netscanId);
                return info == null ? null : ToInfo(info);
            });
        }

        public Task<uint> AddRemoteController(string ipAddress)
        {
            return Task.Run(() => Provider.AddRemoteController(ipAddress));
        }

        /// <summary>
        /// The netscan id for a controller url ("/system id" or an address); 0 when unknown.
        /// </summary>
        public Task<uint> GetNetscanIdFromURL(string url)
        {
            return Task.Run(() => Provider.GetNetscanIdFromUrl(url));
        }

        public Task<RobCtrlAvailability> GetControllerAvailability(uint netscanId)
        {
            return Task.Run(() => Provider.GetControllerAvailability(netscanId));
        }

        /// <summary>
        /// handler is called for each netscan event; the returned token unsubscribes it.
        /// </summary>
        public object Subscribe(Action<uint, RobCtrlAvailability, NetScanEventReason> handler)
        {
            lock (_lock)
                _handlers.Add(handler);
            return handler;
        }

        public void Unsubscribe(object token)
        {
            lock (_lock)
                _handlers.Remove(token as Action<uint, RobCtrlAvailability, NetScanEventReason>);
        }

        /// <summary>
        /// Called by a netscan provider when a controller appears, changes or goes away.
        /// </summary>
        internal void OnNetscanEvent(uint netscanId, RobCtrlAvailability status, NetScanEventReason reason)
        {
            Action<uint, RobCtrlAvailability, NetScanEventReason>[] handlers;
            lock (_lock)
                handlers = _handlers.ToArray();
            foreach (var handler in handlers)
                Helper.SafeCallback(() => handler(netscanId, status, reason));
        }

        private static RobControllerInfo ToInfo(IRobNetscanController info)
        {
            var result = new RobControllerInfo();
            result.Update(info);
            return result;
        }
    }

    /// <summary>
    /// Helpers for callers that hold a connection of either protocol.
    /// </summary>
    public static class RobApi1Helper
    {
        /// <summary>
        /// The uid of the RobApi1 login of the connection (through the RobApi1 connection of an
        /// RWS connection); 0 when there is none.
        /// </summary>
        public static uint GetUid(RobControllerConnection conn)
        {
            var robApi1 = conn as RobApi1.RobControllerConnectionRobApi1
                          ?? (conn as RWS.RobControllerConnectionRWS)?.RobApi1Connection;
            return robApi1?.Uid ?? 0;
        }

        /// <summary>
        /// The SWUPDATEINBOXSTATE environment variable as a RobSysInboxState; a name of the enum
        /// (any case) or its number.
        /// </summary>
        public static RobSysInboxState ParseInboxState(string value)
        {
            value = (value ?? string.Empty).Trim();
            if (Enum.TryParse(value, true, out RobSysInboxState state))
                return state;
            return RobSysInboxState.Undefined;
        }
    }
}
