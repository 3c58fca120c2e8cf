/*
 * Wraps the COM network-scan object as one process-wide instance. The first constructor publishes
 * itself through a TaskCompletionSource, so Instance blocks until one has been built, and later
 * constructions do not replace it. The constructor subscribes to scan events, and each event is
 * parsed and forwarded on the thread pool to RobNetscan.Local. Shutdown unsubscribes and releases
 * the COM object; the identity and config properties cast that same object to other interfaces and
 * cache the result.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Interop;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.Desktop.Transport.DCom
{
    class RobNetscanCOM
    {
        static TaskCompletionSource<RobNetscanCOM> _instance = new TaskCompletionSource<RobNetscanCOM>();
        /// <summary>
        /// Reading Instance before any constructor has run blocks the calling thread on
        /// Task.Result.
        /// </summary>
        internal static RobNetscanCOM Instance => _instance.Task.Result;

        internal RobNetscanCOM(IRobNetScan netScan)
        {
            _netScan = netScan;
            _instance.TrySetResult(this);

            var subscriptions = (IRobNetScanSubscribe)_netScan;
            var eventParams = new RobEventParams
            {
                subscriptionType = 0,
                riid = Guids.IRobObjectEvents,
                pSink = new RobObjectEventCallbackInternalCOM(OnNetscanEvent),
                containData = RobContainData.Data
            };
            // The returned cookie is kept so Shutdown can unsubscribe with it.
            subscriptions.Subscribe(ref eventParams, out _subcriptionCookie);            
        }

        internal void Shutdown()
        {
            // Only the first call does any work, since _netScan is set to null at the end.
            if(_netScan != null)
            {
                ((IRobNetScanSubscribe)_netScan).Unsubscribe(_subcriptionCookie);
                _subcriptionCookie = 0;
                Marshal.ReleaseComObject(_netScan);
                _netScan = null;
            }
        }

        [Conditional("DEBUG")]
        static void VerifyMTAThread()
        {
            if(Thread.CurrentThread.GetApartmentState() != ApartmentState.MTA)
            {
                Debugger.Break();
            }
        }

        uint _subcriptionCookie;

        internal IRobCtrlIdentity4 RobCtrlIdentity
        {
            get
            {
                if (_ctrlIdentity == null)
                {
                    _ctrlIdentity = (IRobCtrlIdentity4)_netScan;
                }
                return _ctrlIdentity;
            }
        }

        internal IRobNetScanConfig RobNetScanConfig
        {
            get
            {
                if (_netScanConfig == null)
                {
                    _netScanConfig = (IRobNetScanConfig)_netScan;
                }
                return _netScanConfig;
            }
        }

        internal IRobNetScan RobNetScan => _netScan;

        void OnNetscanEvent(RobEventDataInternal data)
        {
            try
            {
                // The event data is three ';'-separated fields, e.g. "5;1;0" gives id 5,
                // availability 1 and reason 0; too few fields or a non-numeric field throws, and
                // the outer catch drops the event.
                var (netscanId, status, reason) = ((string)(data.Data)).Split(';') switch
                {
                    var a => (uint.Parse(a[0]), (RobCtrlAvailability)int.Parse(a[1]), (NetScanEventReason)int.Parse(a[2]))
                };
                // The move threads here are required to escape the callback in time (STA thread)
                Task.Run(() =>
                {
                    try
                    {
                        RobNetscan.Local.OnNetscanEvent(netscanId, status, reason);
                    }
                    catch (Exception e)
                    {
                        // Handler exceptions are passed to RobHostServices.OnInternalException
                        // rather than being lost on the thread pool.
                        RobHostServices.OnInternalException(e, true);
                    }
                });
            }
            catch
            {

            }
        }

        private IRobNetScan _netScan;
        private IRobCtrlIdentity4 _ctrlIdentity;
        private IRobNetScanConfig _netScanConfig;
    }
}
