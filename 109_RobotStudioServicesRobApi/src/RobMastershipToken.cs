/*
 * Releases controller mastership when a holder is done with it, using a per-resource count shared
 * between tokens. Mastership is given up only when the count for a resource drops to zero or
 * below. Dispose hands the work to a background task, which takes the shared communication
 * semaphore, decrements the count of each held resource and releases mastership where needed. A
 * token from the parameterless constructor, or one whose connection is disconnected or whose
 * resource list is empty, does nothing on Dispose.
 */
using RobotStudio.Services.RobApi.Internal;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi
{
    internal class RobMastershipToken : IDisposable
    {
        private readonly RobControllerConnection        _connection;
        private readonly IEnumerable<RobMastershipResource> _heldResources;
        private readonly SemaphoreSlim                  _controllerCommunicationSemaphore;
        private readonly ConcurrentDictionary<RobMastershipResource,int> _mastershipResourceCounter;

        public RobMastershipToken()
        {
            
        }

        public RobMastershipToken(RobControllerConnection connection, ConcurrentDictionary<RobMastershipResource,int> mastershipResourceCounter, IEnumerable<RobMastershipResource> heldResources, SemaphoreSlim controllerCommunicationSemaphore)
        {
            _connection = connection;
            _heldResources = heldResources;
            _controllerCommunicationSemaphore = controllerCommunicationSemaphore;
            _mastershipResourceCounter = mastershipResourceCounter;
        }

        public void Dispose()
        {
            if (_connection == null || !_connection.IsConnected || _heldResources == null || !_heldResources.Any())
                return;

            // The work runs on the thread pool, so Dispose returns at once, before mastership is
            // actually released.
            Task.Run(()=>
            {
                // Orders the release with any other communication that waits on the same
                // semaphore.
                _controllerCommunicationSemaphore.Wait();
                try
                {
                    foreach (var heldResource in _heldResources)
                    {
                        // An absent resource is added with Int32.MinValue, so it counts as
                        // releasable. Otherwise a count of 2 drops to 1 and mastership is kept,
                        // while 1 drops to 0 and mastership is released.
                        var counter = _mastershipResourceCounter.AddOrUpdate(heldResource, Int32.MinValue,
                            (key, oldValue) => oldValue - 1);
                        // Only release mastership if no other tokens are expecting to hold mastership for this resource
                        if (counter <= 0)
                        {
                            // The wait gives up after at most 5000 ms. Any exception is reported,
                            // and the loop continues with the remaining resources.
                            try
                            {
               // we need a blocking wait here since this will be called from Dispose.
                                _connection.TryReleaseMastership(heldResource).Wait(5000);
                            }
                            catch (Exception e)
                            {
                                RobHostServices.OnInternalException(e);
                            }
                        }
                    }
                }
                finally
                {
                    // The semaphore is released in finally, so an exception inside the loop cannot
                    // leave other callers waiting on it.
                    _controllerCommunicationSemaphore.Release();
                }
            });
        }
    }
}
