/*
 * Keeps event handlers per controller url for one event kind. Every Subscribe overload ends in one
 * of the two url-based ones. Those lock the Event only while finding or creating the Subscriber
 * for that url, then add the handler under the Subscriber's own lock. A Subscriber keeps internal
 * and external handlers in separate lists, calls its private Subscribe(priority) hook when the
 * first handler of either kind arrives, and calls Unsubscribe when the last one leaves.
 * Subscribers stay in the map after they empty, so a later subscription to the same url reuses the
 * same object.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics;
using Adapters = DRAVEVIO.Robotics.Controllers.Internal.Adapters;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    abstract class Event<TAdapter, TEventArgs>
            where TEventArgs : EventArgs, new()
    {
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification = "Adapter id, not disposable.")]
        Adapters.EventId _id;

        /// <summary>
        /// Map between robot system URLs and their subscribers.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The reason for storing event subscribers in a dictionary,
        /// instead of using non-static fields in the controller class,
        /// is memory management.
        /// </para>
        /// <para>
        /// Most .NET developers will probably agree that it makes little
        /// sense to define hard-coded fields for each event. To name a few,
        /// you would have to implement code tedious code for thread safety,
        /// and for managing event handlers.
        /// </para>
        /// <para>
        /// An alternative to hard-coded fields would be to have one generalized
        /// class that managed the subscribers. However, this class would then
        /// be static since there is only one RAPID structure. The problem with
        /// static memebers is that they are not instances that are allocated
        /// and collected with the system controller. Hence, static data could
        /// potentially remain in memory for some time.
        /// </para>
        /// <para>
        /// This eventhandling is required by the events to be proper .net events.
        /// </para>
        /// </remarks>
        Dictionary<Url, Subscriber> _map = new Dictionary<Url, Subscriber>();
        EventServer _server;

        /// <summary>
        /// server may be null; the Subscriber then leaves its controller null.
        /// </summary>
        protected Event(EventServer server, Adapters.EventId id)
        {
            _server = server;
            _id = id;
        }

        public void Subscribe(IUrlBoundObject urlObject,
                              object sender,
                              EventHandler<TEventArgs> handler,
                              bool @internal)

        {
            // Uses EventPriority.Normal; the priority only matters when this is the first handler
            // for the url.
            Subscribe(urlObject.Url, sender, handler, @internal, EventPriority.Normal);
        }

        public void Subscribe(IUrlBoundObject urlObject,
                             object sender,
                             EventHandler<TEventArgs> handler,
                             bool @internal,
                             EventPriority prio)

        {
            Subscribe(urlObject.Url, sender, handler, @internal, prio);
        }

        /// <summary>
        /// Subscribe public sender for a certain event.
        /// </summary>
        public void Subscribe(Url url,
                              object sender, 
                              EventHandler<TEventArgs> handler,
                              bool @internal)
        {
            Subscriber subscriber;
            // lock (this) on the Event serialises map access across all urls, so outside code
            // locking the same Event object would also block here.
            lock (this)
            {
                // true creates and stores a Subscriber when the url has none, so subscribing never
                // fails for an unknown url.
                subscriber = GetSubscriber(url, true);
            }
            // Called outside the Event lock; Subscriber.Add takes its own lock, so adding to one
            // url does not hold the lock used for other urls' lookups.
            subscriber.Add(sender, handler, @internal, EventPriority.Normal);
        }

        /// <summary>
        /// Subscribe public sender for a certain event.
        /// </summary>
        public void Subscribe(Url url,
                              object sender,
                              EventHandler<TEventArgs> handler,
                              bool @internal,
                              EventPriority prio)
        {
            Subscriber subscriber;
            lock (this)
            {
                subscriber = GetSubscriber(url, true);
            }
            subscriber.Add(sender, handler, @internal, prio);
        }

        /// <summary>
        /// Forwards to the url overload; the url-bound object only supplies its Url.
        /// </summary>
        public void Unsubscribe(IUrlBoundObject urlObject,
                                EventHandler<TEventArgs> handler,
                                bool @internal)
        {
            Unsubscribe(urlObject.Url, handler, @internal);
        }

        public void Unsubscribe(Url url,
                                EventHandler<TEventArgs> handler,
                                bool @internal)
        {
            Subscriber sub;
            lock (this)
            {
                // false looks up without creating, so an unknown url yields null and the
                // ArgumentException below names the url parameter.
                sub = GetSubscriber(url, false);
            }
            if (sub == null)
            {
                throw new ArgumentException(String.Empty, "url");
            }
            // The handler must be in the list chosen by @internal. A handler added as internal is
            // not found when removed as external, and Remove then throws.
            sub.Remove(handler, @internal);
        }

        /// <summary>
        /// Not locked itself: callers hold the Event lock, since the Dictionary is shared by all
        /// subscriptions of this Event.
        /// </summary>
        Subscriber GetSubscriber(Url url, bool addIfMissing)
        {
            Subscriber sub = null;
            bool existed = _map.ContainsKey(url);
            if (!existed && addIfMissing)
            {
                sub = new Subscriber(this, url);
                _map.Add(url, sub);
            }
            else if (existed)
            {
                sub = _map[url];
            }
            return sub;
        }


        class Subscriber
        {
            List<EventHandler> _extern = new List<EventHandler>();
            List<EventHandler> _intern = new List<EventHandler>();
            Event<TAdapter, TEventArgs> _event;
            Url _url;
            Controller _ctrl;

            public Subscriber(Event<TAdapter, TEventArgs> @event, Url url)
            {
                _event = @event;
                _url = url;
                _ctrl = @event._server != null ? @event._server.Controller : null;
            }

            public void Add(object sender, EventHandler<TEventArgs> handler, bool @internal)
            {
                Add(sender, handler, @internal, EventPriority.Normal);
            }

            public void Add(object sender, EventHandler<TEventArgs> handler, bool @internal, EventPriority priority)
            {
                EventHandler<TEventArgs> eventHandler = handler;
               
                // Locks the Subscriber, so the emptiness check, the add and the hook call happen
                // as one step against concurrent Add and Remove on the same url.
                lock (this)
                {
                    // Emptiness is read before the add, so the hook with the given priority fires
                    // only for the handler that makes the Subscriber non-empty; priorities passed
                    // later are ignored.
                    bool empty = this.IsEmpty();
                    List<Event<TAdapter,TEventArgs>.EventHandler> subscribers = this.GetList(@internal);
                    // Duplicates are allowed: adding the same handler twice stores two entries,
                    // and each Remove call takes out one.
                    subscribers.Add(new EventHandler(sender, eventHandler));
                    if (empty)
                    {
                        this.Subscribe(priority);
                    }
                }
            }

           public void Remove(EventHandler<TEventArgs> handler, bool @internal)
            {
                lock (this)
                {
                    List<Event<TAdapter, TEventArgs>.EventHandler> subscribers = this.GetList(@internal);
                    Remove(subscribers, handler);
                    // The Unsubscribe hook runs only once both lists are empty; removing the last
                    // external handler while internal ones remain keeps the subscription.
                    if (this.IsEmpty())
                    {
                        this.Unsubscribe();
                    }
                }
            }

           private List<Event<TAdapter, TEventArgs>.EventHandler> Clone(List<Event<TAdapter, TEventArgs>.EventHandler> source)
            {
                List<Event<TAdapter, TEventArgs>.EventHandler> list;
                lock (this)
                {
                    list = new List<Event<TAdapter, TEventArgs>.EventHandler>(source.Count);
                    list.AddRange(source);
                }
                return list;
            }

            static TEventArgs InitEventArgs(RawEventData data, TEventArgs args)
            {
                ControllerEventArgs eventArgs = args as ControllerEventArgs;
                if (eventArgs != null)
                {
                    eventArgs.Init(data);
                }
                return args;
            }

            bool IsEmpty()
            {
                return _intern.Count == 0 && _extern.Count == 0;
            }

            List<Event<TAdapter, TEventArgs>.EventHandler> GetList(bool @internal)
            {
                if (!@internal)
                {
                    return _extern;
                }
                return _intern;
            }

             /// <summary>
             /// Compares by delegate equality, ignores the sender and removes only the first match.
             /// With no match it throws ArgumentException naming handler and leaves the list
             /// unchanged.
             /// </summary>
             static void Remove(List<EventHandler> list, EventHandler<TEventArgs> handler)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].Handler.Equals(handler))
                    {
                        list.RemoveAt(i);
                        return;
                    }
                }
                throw new ArgumentException(String.Empty, "handler");
            }

            static void Raise(List<Event<TAdapter, TEventArgs>.EventHandler> list, TEventArgs e)
            {
                foreach (Event<TAdapter, TEventArgs>.EventHandler handler in list)
                {
                    handler.Raise(e);
                }
            }

            void Subscribe()
            {
                Subscribe(EventPriority.Normal);
            }

            void Subscribe(EventPriority priority)
            {
                
            }

            TEventArgs UnpackEventArgs(RawEventData data, TEventArgs args)
            {
                return args;
            }

            void Unsubscribe()
            {
               
            }
        }


        /// <summary>
        /// Pairs a handler with the sender given at subscription time. Raise passes that stored
        /// sender rather than the one raising the event, and Handler exposes the delegate for
        /// Remove's comparison.
        /// </summary>
        struct EventHandler
        {
            object _sender;
            EventHandler<TEventArgs> _handler;

            public EventHandler(object sender, EventHandler<TEventArgs> handler)
            {
                _sender = sender;
                _handler = handler;
            }

            public void Raise(TEventArgs e)
            {
                _handler(_sender, e);
            }

             public EventHandler<TEventArgs> Handler
            {
                get
                {
                    return _handler;
                }
            }
        }
    }
}
