/*
 * Tracks event subscriptions and passes incoming events to their callbacks. Callers that ask for
 * the same Url, Prop and PropArg share one subscription, and each caller is told apart by its
 * cookie. RegisterEventId links a subscription to the event id it receives, and Send uses that id
 * to reach its callbacks, optionally dropping repeated values. One lock guards all three maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.Transport.RobAPI1Direct;

public class RobApi1DirectSubscribeParams
{
    // AGX_UID; rawmsg; SubscribeType; pollTime; prop; propArg
    public RobApi1DirectSubscribeParams(uint uid, string url, uint subscriptionType, uint pollTime, string prop,
        string propArg)
    {
        Uid = uid;
        Url = url;
        SubscriptionType = subscriptionType;
        PollTime = pollTime;
        Prop = prop;
        PropArg = propArg;
    }

    public uint Uid { get; }
    public string Url { get; }
    public string Prop { get; }
    public string PropArg { get; }
    public uint SubscriptionType { get; }
    public uint PollTime { get; }
    /// <summary>
    /// Only Url, Prop and PropArg form the key, so requests that differ only in SubscriptionType or
    /// PollTime share the first request's subscription.
    /// </summary>
    public string Key => Url + "_" + Prop + "_" + PropArg;
}

class RobApi1DirectSubscriptionStore
{
    class RobApi1DirectSubscription
    {
        public bool FilterDuplicateEvents;
        public RobEventData LastValue;
        public int EventId;
        public RobApi1DirectSubscribeParams Params;
        /// <summary>
        /// Maps each cookie to its callback; the subscription lives as long as this holds at least
        /// one entry.
        /// </summary>
        public Dictionary<uint, Action<RobEventData>> Callbacks = new Dictionary<uint, Action<RobEventData>>();
    }

    private readonly bool _filterDuplicateEvents;
    private uint _nextCookie = 1;
    private readonly object _lock = new object();

    private readonly Dictionary<uint, RobApi1DirectSubscription> _cookieSubscriptionMap =
        new Dictionary<uint, RobApi1DirectSubscription>();

    private readonly Dictionary<string, RobApi1DirectSubscription> _keyToSubscriptionMap =
        new Dictionary<string, RobApi1DirectSubscription>();

    private readonly Dictionary<int, RobApi1DirectSubscription> _eventIdToSubscriptionMap =
        new Dictionary<int, RobApi1DirectSubscription>();

    public RobApi1DirectSubscriptionStore(bool filterDuplicateEvents = false)
    {
        _filterDuplicateEvents = filterDuplicateEvents;
    }

    public uint AddSubscription(RobApi1DirectSubscribeParams subparams, bool filterDuplicates,
        Action<RobEventData> callback, out bool isNewSubscription)
    {
        lock (_lock)
        {
            var key = subparams.Key;
            // Every call gets a new cookie, also when it joins an existing subscription.
            var cookie = _nextCookie++;
            isNewSubscription = !_keyToSubscriptionMap.TryGetValue(key, out var sub);
            if (isNewSubscription)
            {
                // Duplicate filtering needs both the per-call flag and the store-wide flag, and it
                // is set only by the first caller for a key.
                sub = new RobApi1DirectSubscription()
                {
                    Params = subparams,
                    FilterDuplicateEvents = filterDuplicates && _filterDuplicateEvents,
                };
                _keyToSubscriptionMap.Add(key, sub);
            }

            _cookieSubscriptionMap.Add(cookie, sub);
            sub.Callbacks.Add(cookie, callback);
            return cookie;
        }
    }

    /// <summary>
    /// Returns true with the Url and event id only when the last callback of a subscription is
    /// removed. In every other case it returns false with null and 0 and writes an error log entry.
    /// </summary>
    public bool RemoveSubscription(uint cookie, out string url, out int eventId)
    {
        lock (_lock)
        {
            url = null;
            eventId = 0;
            if (_cookieSubscriptionMap.TryGetValue(cookie, out var sub))
            {
                _cookieSubscriptionMap.Remove(cookie);
                sub.Callbacks.Remove(cookie);
                if ((sub.Callbacks.Count == 0))
                {
                    _keyToSubscriptionMap.Remove(sub.Params.Key);
                    _eventIdToSubscriptionMap.Remove(sub.EventId);
                    url = sub.Params.Url;
                    eventId = sub.EventId;
                    return true; // Last callback -> remove subscription
                }
                RobApi1DirectCommon.LogError("Failed to remove subscription: " + cookie, "");
            }
            else
            {
                RobApi1DirectCommon.LogError("Failed to remove subscription: " + cookie, "");
            }
        }

        return false;
    }

    public void RegisterEventId(string key, int eventId)
    {
        lock (_lock)
        {
            if (_keyToSubscriptionMap.TryGetValue(key, out var sub))
            {
                sub.EventId = eventId;
                // Add throws if this event id is already mapped; GetAllSubscriptionsForResubscribe
                // clears the map so ids can be registered again.
                _eventIdToSubscriptionMap.Add(eventId, sub);
            }
            else
            {
                RobApi1DirectCommon.LogError("Failed to register eventId: " + eventId, "");
            }
        }
    }

    /// <summary>
    /// Sends the stored last value only to this cookie's callback, on the thread pool, and only if
    /// its Data is not null.
    /// </summary>
    public void MirrorLastValue(uint cookie)
    {
        lock (_lock)
        {
            if (_cookieSubscriptionMap.TryGetValue(cookie, out var sub))
            {
                var cbs = new[] { sub.Callbacks[cookie] };
                var last = sub.LastValue;
                if (last.Data != null)
                    Task.Run(() =>
                    {
                        foreach (var cb in cbs)
                        {
                            cb(last);
                        }
                    });
            }
        }
    }

    public IEnumerable<RobApi1DirectSubscribeParams> GetAllSubscriptionsForResubscribe()
    {
        lock (_lock)
        {
            // Clearing the event ids means Send drops every event until RegisterEventId is called
            // again for each returned subscription.
            _eventIdToSubscriptionMap.Clear();
            return _keyToSubscriptionMap.Values.Select(sub => sub.Params).ToList();
        }
    }

    public void Send(int eventId, RobEventData data)
    {
        RobApi1DirectCommon.LogTrace("Forwarding event with id: " + eventId, "");
        Action<RobEventData>[] cbs;
        lock (_lock)
        {
            if (_eventIdToSubscriptionMap.TryGetValue(eventId, out var sub))
            {
                // With filtering on, an event whose Data equals the stored value by != is dropped,
                // and LastValue is only updated for events that are forwarded.
                if (!sub.FilterDuplicateEvents || sub.LastValue.Data != data.Data)
                {
                    cbs = sub.Callbacks.Values.ToArray();
                    sub.LastValue = data;
                }
                else return;
            }
            else
            {
                RobApi1DirectCommon.LogError("Failed to find subscriber to eventId: " + eventId, "");
                return;
            }
        }

        // The callbacks were copied under the lock and run on the thread pool after it is
        // released.
        Task.Run(() =>
        {
            foreach (var cb in cbs)
            {
                cb(data);
            }
        });
    }
}
