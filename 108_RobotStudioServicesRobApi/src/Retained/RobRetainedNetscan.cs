/*
 * Keeps an observable list of the controllers seen by the local network scan. Init subscribes to
 * scan events and then loads every controller currently known, and HandleNetscanEvent adds,
 * replaces or removes entries by scan id afterwards. Both methods hold the same one-slot
 * semaphore, so an event that arrives during the initial load waits until the load is done, and
 * changes to the list never interleave. Both methods are async void, so their exceptions go to the
 * host's internal exception handler.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;

namespace RobotStudio.Services.RobApi.Retained {
    public class RobRetainedNetscan {
        public RobRetainedNetscan() {
            Init();
        }

        private object _subscriptionToken;
        /// <summary>
        /// An initial count of 1 makes this an async lock that lets only one of Init or
        /// HandleNetscanEvent change the list at a time.
        /// </summary>
        private SemaphoreSlim _updateSemaphore = new SemaphoreSlim(1);

        ObservableCollection<IRobNetscanController> _controllerInfos = new ObservableCollection<IRobNetscanController>();
        public System.Collections.ObjectModel.ObservableCollection<IRobNetscanController> Controllers { get { return _controllerInfos; } }
        private async void Init() {
            await _updateSemaphore.WaitAsync();
            try {
                // Subscribing before loading means a controller that appears during the load is
                // still seen. Its event waits on the semaphore and then replaces any entry with
                // the same id.
                _subscriptionToken = RobNetscan.Local.Subscribe(HandleNetscanEvent);
                var controllers = (await RobNetscan.Local.GetAllControllersAsync()).Where(c => c != null);
                foreach (var info in controllers) {
                    _controllerInfos.Add(info);
                }
            } catch (Exception ex) {
                RobHostServices.OnInternalException(ex);
            } finally {
                _updateSemaphore.Release();
            }
        }

        async void HandleNetscanEvent(uint id, RobCtrlAvailability status, NetScanEventReason reason) {
            await _updateSemaphore.WaitAsync();
            try {
                if (status == RobCtrlAvailability.CtrlAvailable) {
                    var info = await RobNetscan.Local.GetControllerInfo(id);
                    if (info != null) {
                        // Removing and then re-adding replaces the info of a known controller
                        // instead of adding a second entry. SingleOrDefault throws into the catch
                        // below if two entries share the id.
                        var existing = _controllerInfos.SingleOrDefault(c => c.NetscanId == id);
                        if (existing != null) {
                            _controllerInfos.Remove(existing);
                        }
                        _controllerInfos.Add(info);
                    }
                } else if (status == RobCtrlAvailability.CtrlRemoved || status == RobCtrlAvailability.CtrlUnavailable) {
                    var info = _controllerInfos.SingleOrDefault(c => c.NetscanId == id);
                    if (info != null) {
                        _controllerInfos.Remove(info);
                    }
                }
            } catch (Exception ex) {
                RobHostServices.OnInternalException(ex);
            } finally {
                _updateSemaphore.Release();
            }
        }
    }
}
