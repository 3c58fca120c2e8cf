// Stand-in for a robot controller: one connection to the stand-in controller (see
// StandInController). Commands are answered at once on the caller's thread; events arrive on the
// thread pool.
using System;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi;
using RobotStudio.Services.RobApi.Internal;

namespace RobotController
{
    internal class StandInCommServer : IRobCommServer
    {
        private readonly StandInController _controller;
        private readonly Action<bool> _connectionStateChanged;
        private bool _disposed;

        internal StandInCommServer(StandInController controller, Action<bool> connectionStateChanged)
        {
            _controller = controller;
            _connectionStateChanged = connectionStateChanged;
        }

        public void SendCommand(uint uid, Action<RobApiResult> completeAction, string cmd, string url, string prop, string args, int timeout)
        {
            if (_disposed)
            {
                completeAction(new RobApiResult(unchecked((int)RobHResult.ROB_E_NOTCONNECTED), null));
                return;
            }
            completeAction(_controller.Execute(uid, cmd, url, prop, args));
        }

        public int GetMaxMessageSize(uint uid) => 20480;

        public uint Subscribe(uint uid, Action<RobApiResult> completeAction, string url, uint subscriptionType, uint pollTime, string prop, string propArg, ROBCTRL_EVENT_FILTER filter, RobContainData containData, Action<RobEventData> callback)
        {
            uint cookie = _controller.Subscribe(this, url, prop, propArg, callback);
            Task.Run(() => completeAction(new RobApiResult(0, string.Empty)));
            return cookie;
        }

        public void Unsubscribe(uint uid, Action<RobApiResult> completeAction, uint cookie, bool throwOnFail)
        {
            bool found = _controller.Unsubscribe(cookie);
            completeAction(found ? new RobApiResult(0, string.Empty) : new RobApiResult(unchecked((int)RobHResult.SYS_CTRL_E_INVALIDARG), "cookie " + cookie));
        }

        public Task DisposeAsync(uint uid)
        {
            _disposed = true;
            _controller.Disconnect(this, uid);
            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// RAPID inter-process messages are not part of this stand-in.
        /// </summary>
        public void SendIPCCommand(uint uid, ref RobEventParams rep, Action<RobApiResult> completeAction, string cmd, string url, string prop, string propArg, ref int proxy)
        {
            completeAction(new RobApiResult(unchecked((int)RobHResult.SYS_CTRL_E_SERVICE_NOT_SUPPORTED), cmd));
        }

        public void SendIPCMessage(uint uid, ref RobIPCHeaderInternal ipcHdr, byte[] data, Action<RobApiResult> completeAction)
        {
            completeAction(new RobApiResult(unchecked((int)RobHResult.SYS_CTRL_E_SERVICE_NOT_SUPPORTED), null));
        }

        /// <summary>
        /// There is no built-in login.
        /// </summary>
        public RobCredentials GetBuiltinCredentials() => null;

        /// <summary>
        /// Drops the connection as a broken network would, and restores it.
        /// </summary>
        internal void SetConnected(bool connected) => _connectionStateChanged?.Invoke(connected);
    }
}
