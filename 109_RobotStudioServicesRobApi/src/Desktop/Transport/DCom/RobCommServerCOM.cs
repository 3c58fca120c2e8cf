/*
 * Adapts a COM controller server object to IRobCommServer by turning each request into a
 * RobInParams block. Synchronous calls get a fixed 5000 ms timeout and no callback. Asynchronous
 * calls carry a RobApiCallbackCOM that wraps the caller's completion action, its timeout and a
 * semaphore shared by every async request of this instance. Event subscription cookies returned by
 * the server are kept in a set guarded by _lock, so DisposeAsync can unsubscribe each of them
 * before it disconnects and releases the COM object. Once DisposeAsync has started, _ctrlServer is
 * null and Unsubscribe returns without doing anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Interop;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.Desktop.Transport.DCom
{
    internal class RobCommServerCOM : IRobCommServer
    {
        public RobCommServerCOM(IRobComCtrlServer2 ctrlServer)
        {
            _ctrlServer = ctrlServer;

            // The same semaphore, created with 8 free slots out of a maximum of 8, is handed to
            // every RobApiCallbackCOM built by CreateAsyncInParams.
            _semaphore = new SemaphoreSlim(MaxNumSimultaneousRequests, MaxNumSimultaneousRequests);
        }

        public RobCredentials GetBuiltinCredentials()
        {
            // Any failure, from the COM call or from building the credentials, is reported as a
            // null result rather than an exception; the request uses cid 0.
            try
            {
                var inparams = CreateSyncInParams(0);
                _ctrlServer.GetFTPUserAndPassword(ref inparams, out string username, out string password);
                return new RobCredentials(username, password);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// uid becomes the call id cid, and timeout is given both to the callback object and, cast
        /// to unsigned, to timeOut; a negative timeout becomes a large unsigned value under the
        /// default unchecked conversion.
        /// </summary>
        RobInParams CreateAsyncInParams(Action<RobApiResult> completeAction, uint uid, int timeout)
        {
            return new RobInParams
            {
                callType = RobCallType.Async,
                pCallback = new RobApiCallbackCOM(completeAction, timeout, _semaphore),
                riid = Guids.IRobCallback,
                timeOut = (uint)timeout,
                cid = uid
            };
        }

        /// <summary>
        /// Sync params carry no callback object, and timeOut is fixed at 5000 ms whatever timeout
        /// the caller uses elsewhere.
        /// </summary>
        RobInParams CreateSyncInParams(uint uid)
        {
            return new RobInParams
            {
                cid = uid,
                callType = RobCallType.Sync,
                riid = Guids.IRobCallback,
                timeOut = 5000
            };
        }

        public void SendCommand(uint uid, Action<RobApiResult> completeAction, string cmd, string url, string prop, string args, int timeout)
        {
            var inparams = CreateAsyncInParams(completeAction, uid, timeout);
            _ctrlServer.SendCmd(ref inparams, cmd, url, prop, args);
        }

        public int GetMaxMessageSize(uint uid)
        {
            var inparams = CreateSyncInParams(uid);
            // The property value comes back as a string; a reply that is not a decimal integer
            // makes Int32.Parse throw to the caller.
            _ctrlServer.GetProperty(ref inparams, 1, out string maxMessageSize);
            return Int32.Parse(maxMessageSize);
        }

        const int DefaultTimeout = 20000;

        public Task DisposeAsync(uint uid)
        {
            // The work runs on the thread pool, so the caller can await the unsubscribe round
            // trips and the disconnect without blocking.
            return Task.Run(() =>
            {
                IRobComCtrlServer2 ctrlServer;
                // Swapping _ctrlServer to null under the lock lets only the first DisposeAsync
                // proceed; later DisposeAsync or Unsubscribe calls see null and return.
                lock(_lock)
                {
                    ctrlServer = _ctrlServer;
                    if (ctrlServer == null)
                    {
                        return;
                    }
                    _ctrlServer = null;
                }
                var processId = ProcessId;

                var tasks = new List<Task>();

                // The cookies are copied to an array so the loop does not enumerate the live set;
                // an unsubscribe that throws when issued is skipped and adds no task to wait for.
                foreach(uint cookie in _subscriptions.ToArray())
                {
                    try
                    {
                        var tcs = new TaskCompletionSource<object>();
                        // The completion ignores the result, so a failed unsubscribe still counts
                        // as finished.
                        var inparams = CreateAsyncInParams((_) => tcs.SetResult(null), uid, DefaultTimeout);
                        ctrlServer.UnsubscribeOnEvent(ref inparams, cookie, (uint)processId);
                        tasks.Add(tcs.Task);
                    }
                    catch
                    {
                    }
                }
                // Waits at most DefaultTimeout (20000 ms) for all unsubscribe callbacks, then
                // disconnects whether or not they all arrived.
                Task.WhenAll(tasks).Wait(DefaultTimeout);

                var disconnectParams = CreateSyncInParams(uid);
                // Unlike the unsubscribes, a failure here is not caught: it faults the returned
                // Task and the COM release below is not reached.
                ctrlServer.Disconnect(ref disconnectParams, processId);

                try
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(ctrlServer);
                }
                catch
                {

                }
            });
        }

        internal void SubscribeOnNetworkEvent(Action<RobEventData> callback)
        {
            // The completion action is empty; the event id returned below is recorded so
            // DisposeAsync unsubscribes it.
            var inparams = CreateAsyncInParams((r)=>{}, 0, DefaultTimeout);
            var eventParams = new RobEventParams
            {
                containData = RobContainData.Data,
                riid = Guids.IRobObjectEvents,
                pSink = new RobObjectEventCallbackCOM(callback)
            };
            _ctrlServer.SubscribeOnNetworkEvent(ref inparams, ref eventParams, out var evtId, (uint)ProcessId);
            lock(_lock)
            {
                _subscriptions.Add(evtId);
            }
        }

        public void Unsubscribe(uint uid, Action<RobApiResult> completeAction, uint cookie, bool throwOnFail)
        {
            lock(_lock)
            {
                if (_ctrlServer == null)
                {
                    return;
                }
                // The cookie leaves the set before the server call, so DisposeAsync never retries
                // it even if this unsubscribe fails.
                _subscriptions.Remove(cookie);
            }
            var inparams = CreateAsyncInParams(completeAction, uid, DefaultTimeout);
            try
            {
                _ctrlServer.UnsubscribeOnEvent(ref inparams, cookie, (uint)ProcessId);
            }
            catch when(!throwOnFail)
            {
            }
        }

        HashSet<uint> _subscriptions = new HashSet<uint>();
        private object _lock = new object();

        public void Connect(Action<RobApiResult> continuation, string ipAddress, RobCtrlType ctrlType)
        {
            // Any controller type other than VC is sent as "RC".
            var ctrlTypeStr = ctrlType == RobCtrlType.VC ? "VC" : "RC";
            var inparams = CreateAsyncInParams(continuation, 0, DefaultTimeout);
            _ctrlServer.Connect(ref inparams, ipAddress, ctrlTypeStr, ProcessId);
        }

        public void SendIPCCommand(uint uid, ref RobEventParams rep, Action<RobApiResult> completeAction, string cmd, string url, string prop, string propArg,
            ref int proxy)
        {
            // The cast throws InvalidCastException if the COM object does not implement the IPC
            // command interface.
            var ipcCtrl = (IRobComCtrlServerIPCCommand)_ctrlServer;
            var addr = CreateAsyncInParams(completeAction, uid, DefaultTimeout);
            ipcCtrl.SendIPCCmd(ref addr, ref rep, cmd, url, prop, propArg, ref proxy);
        }

        public void SendIPCMessage(uint uid, ref RobIPCHeaderInternal ipcHdr, byte[] data, Action<RobApiResult> completeAction)
        {
            var ipcCtrl = (IRobComCtrlServerIPCCommand)_ctrlServer;
            var addr = CreateAsyncInParams(completeAction, uid, DefaultTimeout);
            // The byte count passed is data.Length, so data must not be null.
            ipcCtrl.SendIPCMsg(ref addr, ref ipcHdr, data, data.Length);
        }

        public uint Subscribe(uint uid, Action<RobApiResult> completeAction, string url, uint subscriptionType, uint pollTime, string prop, string propArg, ROBCTRL_EVENT_FILTER filter, 
            RobContainData containData, Action<RobEventData> callback)
        {
            var eventParams = new RobEventParams
            {
                subscriptionType = subscriptionType,
                riid = Guids.IRobObjectEvents,
                pSink = new RobObjectEventCallbackCOM(callback),
                pollTime = pollTime,
                containData = containData
            };
            var inparams = CreateAsyncInParams(completeAction, uid, DefaultTimeout);
            // The id from the server is both recorded for DisposeAsync and returned to the caller,
            // who passes it back to Unsubscribe as the cookie.
            _ctrlServer.SubscribeOnEventUsingFilter(ref inparams, ref eventParams, url, prop, propArg, (uint)filter, out var evtId, (uint)ProcessId);
            lock(_lock)
            {
                _subscriptions.Add(evtId);
            }
            return evtId;
        }

        /// <summary>
        /// Looked up on each use; the id is sent with the connect, subscribe, unsubscribe and
        /// disconnect calls.
        /// </summary>
        static int ProcessId => System.Diagnostics.Process.GetCurrentProcess().Id;

        IRobComCtrlServer2 _ctrlServer;
        private SemaphoreSlim _semaphore;

        const int MaxNumSimultaneousRequests = 8;
    }
}
