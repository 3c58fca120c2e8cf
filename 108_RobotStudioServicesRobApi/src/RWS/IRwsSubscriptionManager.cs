/*
 * Internal contract for RWS event subscriptions over a connection: Subscribe registers a resource
 * with item and binary handlers on a SynchronizationContext and resolves to a uint, and
 * ConnectionClosed signals a dropped link.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RWS
{
    internal interface IRwsSubscriptionManager
    {
        event EventHandler ConnectionClosed;

        Task Connect();
        Task Disconnect();

        Task<uint> Subscribe(string resource, Action<IRwsResponseItem> eventHandler, SynchronizationContext syncCtx, RwsEventPriority prio, bool suppressInitialEvent, Action<byte[]> binaryHandler);

        Task Unsubscribe(uint id);
    }
}
