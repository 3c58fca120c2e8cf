using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util
{
    /// <summary>
    /// Thread safe collection wrapping an underlying collection haveing a given notification strategy.
    /// </summary>
    public class DispatchingCollection<TCollection, TItem> : ICollection<TItem>, INotifyCollectionChanged
        where TCollection : ICollection<TItem>, INotifyCollectionChanged
    {
        #region Private fields

        /// <summary>
        /// Writes and change notifications are always carried out on this dispatcher's thread.
        /// </summary>
        private readonly Dispatcher _dispatcher;

        private readonly TCollection _underlyingCollection;

        /// <summary>
        /// Backing delegate for CollectionChanged, so subscribers are only ever called from
        /// OnCollectionChanged, on the dispatcher thread.
        /// </summary>
        private NotifyCollectionChangedEventHandler _invocationList;
        #endregion

        /// <summary>
        /// Gets the underlying collection.
        /// </summary>
        /// <value>The underlying collection.</value>
        protected TCollection UnderlyingCollection
        {
            get { return _underlyingCollection; }
        }

        /// <summary>
        /// Gets the dispatcher.
        /// </summary>
        /// <value>The dispatcher.</value>
        public Dispatcher Dispatcher
        {
            get { return _dispatcher; }
        }

        /// <summary>
        /// Gets the number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </summary>
        /// <returns>The number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1"/>.</returns>
        public int Count
        {
            get
            {
                // Reads go straight to the underlying collection on the calling thread and are not
                // marshalled to the dispatcher.
                TCollection localCol = _underlyingCollection;
                return localCol.Count;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.
        /// </summary>
        /// <returns>true if the <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only; otherwise, false.</returns>
        public bool IsReadOnly
        {
            get
            {
                TCollection localCol = _underlyingCollection;
                return localCol.IsReadOnly;
            }
        }

        /// <summary>
        /// CollectionChanged event forwarding events from the underlying collection.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { _invocationList += value; }
            remove { _invocationList -= value; }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="DispatchingCollection&lt;TCollection, TItem&gt;"/> class.
        /// </summary>
        /// <param name="underlyingCollection">The underlying collection.</param>
        /// <param name="dispatcher">The dispatcher.</param>
        public DispatchingCollection(TCollection underlyingCollection, Dispatcher dispatcher)
        {
            // Either argument being null throws ArgumentException before any field is set or any
            // handler is attached.
            if (underlyingCollection == null || dispatcher == null)
            {
                throw new ArgumentException("Arguments can not be null");
            }
            _underlyingCollection = underlyingCollection;
            _dispatcher = dispatcher;
            // Changes made directly on the underlying collection are also forwarded, with this
            // wrapper as the sender.
            _underlyingCollection.CollectionChanged += delegate(object sender, NotifyCollectionChangedEventArgs e) { OnCollectionChanged(e); };
        }

        /// <summary>
        /// Adds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Add(TItem item)
        {
            // Off the dispatcher thread, Add re-enters itself there synchronously at Send
            // priority, so the caller blocks until the item is added and the change event has been
            // raised.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(DispatcherPriority.Send, new AddHandler(Add), item);
            }
            else
            {
                TCollection localCol = _underlyingCollection;
                localCol.Add(item);
            }
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            if (!Dispatcher.CheckAccess())
            {
                // Same marshalling as Add: the caller blocks until the clear and its Reset
                // notification have run on the dispatcher thread.
                Dispatcher.Invoke(DispatcherPriority.Send, new ClearHandler(Clear));
            }
            else
            {
                TCollection localCol = _underlyingCollection;
                localCol.Clear();
            }
        }

        /// <summary>
        /// Determines whether the <see cref="T:System.Collections.Generic.ICollection`1"/> contains a specific value.
        /// </summary>
        /// <param name="item">The object to locate in the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
        /// <returns>
        /// true if <paramref name="item"/> is found in the <see cref="T:System.Collections.Generic.ICollection`1"/>; otherwise, false.
        /// </returns>
        public bool Contains(TItem item)
        {
            TCollection localCol = _underlyingCollection;
            return localCol.Contains(item);
        }

        /// <summary>
        /// Copies the elements of this <see cref="T:System.Collections.Generic.ICollection`1"/> to an <see cref="T:System.Array"/>, starting at a particular <see cref="T:System.Array"/> index.
        /// </summary>
        /// <param name="array">The one-dimensional <see cref="T:System.Array"/> that is the destination of the elements copied from  this <see cref="T:System.Collections.Generic.ICollection`1"/>. The <see cref="T:System.Array"/> must have zero-based indexing.</param>
        /// <param name="arrayIndex">The zero-based index in <paramref name="array"/> at which copying begins.</param>
        public void CopyTo(TItem[] array, int arrayIndex)
        {
            TCollection localCol = _underlyingCollection;
            localCol.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Removes the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public bool Remove(TItem item)
        {
            if (!Dispatcher.CheckAccess())
            {
                // Invoke returns the marshalled Remove result boxed as object, so it is cast back
                // to bool.
                return (bool) Dispatcher.Invoke(DispatcherPriority.Send, new RemoveHandler(Remove), item);
            }
            TCollection localCol = _underlyingCollection;
            return localCol.Remove(item);
        }

        /// <summary>Returns an enumerator that iterates through the collection.</summary>
        /// <returns>
        /// A <see cref="T:System.Collections.Generic.IEnumerator`1"></see> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<TItem> GetEnumerator()
        {
            TCollection localCol = _underlyingCollection;
            return localCol.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator"></see> object that can be used to iterate through the collection.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            // Relies on the underlying collection also implementing the non-generic ICollection.
            return (_underlyingCollection as ICollection).GetEnumerator();
        }

        /// <summary>
        /// A change raised on another thread is re-dispatched synchronously, so handlers always run
        /// on the dispatcher thread.
        /// </summary>
        private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_dispatcher.CheckAccess())
            {
                // With no subscribers the notification is simply dropped.
                if (_invocationList != null)
                {
                    _invocationList(this, e);
                }
            }
            else
            {
                _dispatcher.Invoke(DispatcherPriority.Send, new OnCollectionChangedHandler(OnCollectionChanged), e);
            }
        }

        /// <summary>
        /// Add handler.
        /// </summary>
        /// <param name="item">Item to add.</param>
        private delegate void AddHandler(TItem item);

        /// <summary>
        /// Clear handler.
        /// </summary>
        private delegate void ClearHandler();

        /// <summary>
        /// OnCollectionChanged handler.
        /// </summary>
        private delegate void OnCollectionChangedHandler(NotifyCollectionChangedEventArgs e);

        /// <summary>
        /// Remove handler.
        /// </summary>
        /// <param name="item">Item to remove.</param>
        /// <returns>true if the operation succeeded; otherwise false.</returns>
        private delegate bool RemoveHandler(TItem item);
    }
}
