/*
 * Ties one ControllerInternal to the public Controller objects that use it, holding them only
 * through weak references. A Controller that has been garbage collected therefore stops counting
 * as a user without being removed explicitly. ControllerManager adds and removes references, asks
 * InUse, and calls Dispose, which also disposes the ControllerInternal. The list takes no lock of
 * its own; the manager calls it inside its own lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using DRAVEVIO.Robotics.Controllers;
    /// <summary>
    /// This is an internal interface and 
    /// should never be used in a customer developed application.
    /// </summary>
    internal class ControllerWeakRefList : IDisposable
    {
        /// <summary>
        /// InUse prunes dead references only when more than this many are stored.
        /// </summary>
        static int _cleanupThreashold = 1;

        List<WeakReference<Controller>> _weakRefs = new List<WeakReference<Controller>>();

        public ControllerWeakRefList(ControllerInternal ctrl)
        {
            _disposing = new SemaphoreSlim(1);
            this._ctrlInternal = ctrl;
            this._url = ctrl.Url.ToString();
        }

        /// <exception cref="ObjectDisposedException"/>
        public void AddWeakRef(Controller external)
        {
            if (this._disposed)
            {
                throw new ObjectDisposedException(this._url);
            }
            // Scans from newest to oldest. A live reference whose target equals external (compared
            // with ==) means the Controller is already registered, so no duplicate is added.
            for (int i = this._weakRefs.Count; i > 0; i--)
            {
                WeakReference<Controller> weakRef = this._weakRefs[i - 1];
                Controller _ref;
                if (weakRef.TryGetTarget(out _ref) && (_ref == external))
                {
                    return;
                }
            }
            this._weakRefs.Add(new WeakReference<Controller>(external));
        }

        /// <exception cref="ObjectDisposedException"/>
        public void RemoveWeakRef(Controller apiController)
        {
            if (this._disposed)
            {
                throw new ObjectDisposedException(this._url);
            }
            // Removes only the matching live reference. Dead references stay until
            // RemoveDeadReferences runs.
            for (int i = this._weakRefs.Count; i > 0; i--)
            {
                WeakReference<Controller> weakRef = this._weakRefs[i - 1];
                Controller _ref;
                if (weakRef.TryGetTarget(out _ref) && (_ref == apiController))
                {
                    this._weakRefs.RemoveAt(i - 1);
                    return;
                }
            }
        }

        public void Dispose()
        {
            try
            {
                // On the first call _disposed is false, so the semaphore is not touched. The
                // references are cleared, the ControllerInternal is disposed and _disposed is set.
                if (!_disposed || !_disposing.Wait(0))
                {
                    this._weakRefs.Clear();
                    this._ctrlInternal.Dispose();

                    this._disposed = true;
                }
            }
            catch (Exception e)
            {
                // The exception is traced and rethrown. If it comes from the ControllerInternal,
                // _disposed stays false.
                CapiDebug.TraceException(e, "[ControllerLink.Dispose()]");
                throw;
            }
            finally
            {
                //if we had a chance to lock (it is decremented)
                if (_disposing.CurrentCount == 0)
                    _disposing.Release();
            }
        }

        /// <summary>
        /// Returns false once the list is disposed, and true as soon as any target is still alive.
        /// Example: with three references and one alive, the result is true and the two dead ones
        /// are pruned because 3 &gt; 1. If every reference is dead, the result is false and nothing
        /// is pruned.
        /// </summary>
        public bool InUse()
        {
            if (this._disposed)
            {
                return false;
            }
            bool result = false;
            foreach (WeakReference<Controller> current in this._weakRefs)
            {
                Controller _ref;
                if (current.TryGetTarget(out _ref))
                {
                    result = true;
                    break;
                }
            }
            if (result && this._weakRefs.Count > _cleanupThreashold)
            {
                this.RemoveDeadReferences();
            }
            return result;
        }

        void RemoveDeadReferences()
        {
            // Walks backwards so that RemoveAt does not shift indexes that are still to be
            // visited.
            for (int i = this._weakRefs.Count - 1; i >= 0; i--)
            {
                Controller _ref;
                if (!this._weakRefs[i].TryGetTarget(out _ref))
                {
                    this._weakRefs.RemoveAt(i);
                }
            }
        }

        public ControllerInternal Internal
        {
            get
            {
                return this._ctrlInternal;
            }
        }

        ControllerInternal _ctrlInternal;
        bool _disposed;
        /// <summary>
        /// Kept as a string to name the object in ObjectDisposedException.
        /// </summary>
        string _url;
        private SemaphoreSlim _disposing;
    }
}
