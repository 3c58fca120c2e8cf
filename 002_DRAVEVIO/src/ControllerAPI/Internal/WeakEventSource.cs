using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /// <summary>
    /// An event whose handlers are held weakly: a handler whose object was collected is
    /// dropped, so a subscriber need not unsubscribe to be collected. Handlers of compiler-made
    /// closures (which nothing else holds) and static handlers are held strongly.
    /// </summary>
    internal sealed class WeakEventSource<T> : IWeakEventSource where T : EventArgs
    {
        private sealed class Entry
        {
            public object Sender;
            public WeakReference Target;
            public object StrongTarget;
            public MethodInfo Method;
            public EventHandler<T> Handler;

            public bool Matches(EventHandler<T> handler)
            {
                return Method == handler.Method && ReferenceEquals(GetTarget(), handler.Target);
            }

            public object GetTarget()
            {
                return StrongTarget ?? Target?.Target;
            }

            public bool IsAlive
            {
                get { return Handler != null || Target.IsAlive; }
            }
        }

        private readonly List<Entry> _entries = new List<Entry>();

        /// <summary>
        /// Adds handler, first when priority is set; sender is the sender of the events it gets.
        /// Returns the number of subscribers.
        /// </summary>
        public int Subscribe(object sender, EventHandler<T> handler, bool priority)
        {
            if (handler == null)
                throw new ArgumentNullException("handler");
            Entry entry = new Entry { Sender = sender, Method = handler.Method };
            object target = handler.Target;
            if (target == null)
                entry.Handler = handler;
            else if (target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false))
                entry.StrongTarget = target;
            else
                entry.Target = new WeakReference(target);
            lock (_entries)
            {
                _entries.RemoveAll(e => !e.IsAlive);
                if (priority)
                    _entries.Insert(0, entry);
                else
                    _entries.Add(entry);
                return _entries.Count;
            }
        }

        /// <summary>
        /// Removes handler; returns the number of subscribers left.
        /// </summary>
        public int Unsubscribe(EventHandler<T> handler)
        {
            lock (_entries)
            {
                if (handler != null)
                {
                    int index = _entries.FindIndex(e => e.Matches(handler));
                    if (index >= 0)
                        _entries.RemoveAt(index);
                }
                _entries.RemoveAll(e => !e.IsAlive);
                return _entries.Count;
            }
        }

        public int NumberOfSubscribers
        {
            get
            {
                lock (_entries)
                {
                    _entries.RemoveAll(e => !e.IsAlive);
                    return _entries.Count;
                }
            }
        }

        /// <summary>
        /// Calls every live handler with args.
        /// </summary>
        public void Raise(T args)
        {
            Entry[] entries;
            lock (_entries)
                entries = _entries.ToArray();
            foreach (Entry entry in entries)
            {
                if (entry.Handler != null)
                {
                    entry.Handler(entry.Sender, args);
                    continue;
                }
                object target = entry.GetTarget();
                if (target == null)
                    continue;
                try
                {
                    entry.Method.Invoke(target, new object[] { entry.Sender, args });
                }
                catch (TargetInvocationException ex)
                {
                    throw ex.InnerException;
                }
            }
        }

        public void Clear()
        {
            lock (_entries)
                _entries.Clear();
        }
    }
}
