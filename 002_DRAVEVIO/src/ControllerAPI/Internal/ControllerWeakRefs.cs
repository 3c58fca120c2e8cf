using System;
using System.Collections.Generic;

using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /// <summary>
    /// Weak references let client handles be collected while this object still owns the shared
    /// connection.
    /// </summary>
    internal class ControllerWeakRefs : IDisposable
    {
        private static int _cleanupThreashold = 1;
        private ControllerInternal _ctrlInternal;
        private bool _disposed = false;
        private string _id;
        private List<WeakReference<Controller>> _weakRefs = new List<WeakReference<Controller>>();

        public ControllerWeakRefs(ControllerInternal ctrl)
        {
            _ctrlInternal = ctrl;
            // The connection URL names the object in ObjectDisposedException.
            _id = ctrl.Url.ToString();
        }

        /// <summary>
        /// Duplicates are matched by reference identity, not Equals. Dead entries met during the
        /// search are left in place for InUse to prune.
        /// </summary>
        public void AddWeakRef(Controller external)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(_id);
            }

            // Search the list for duplicates
            for (int i = _weakRefs.Count; i > 0; i--)
            {
                if (_weakRefs[i - 1].TryGetTarget(out Controller ext))
                {
                    if (ReferenceEquals(ext, external))
                    {
                        // Duplicate found, do nothing
                        return;
                    }
                }
            }

            // Ok, not present in list
            _weakRefs.Add(new WeakReference<Controller>(external));
        }

        public void Dispose()
        {
            // Any exception from disposing the connection is traced and swallowed, so Dispose
            // never throws to the caller.
            try
            {
                if (!_disposed)
                {
                    // The handle list is emptied before the connection is disposed, so it is
                    // cleared even if that Dispose throws.
                    _disposed = true;
                    _weakRefs.Clear();  // Clear the list
                    _ctrlInternal.Dispose();
                }
            }
            catch (Exception ex)
            {
                CapiDebug.TraceException(ex, "[ControllerLink.Dispose()]");
            }
        }

        // Are there  somone listening on this ControllerInternal
        public bool InUse()
        {
            if (_disposed)
            {
                return false;  // Make sure that we don´t count references on already disposed internal objects
            }

            bool usedFound = false;

            // Check the references, but do not remove them here as the iteration variable can´t be changed
            foreach (WeakReference<Controller> wr in _weakRefs)
            {
                if (wr.TryGetTarget(out Controller target))
                {
                    // A reference is found, no need to discover others
                    usedFound = true;
                    break;
                }
            }

            if (usedFound)
            {
                // Pruning runs only when the list holds more than one entry. For example, a single
                // live entry gives Count 1, which is not above 1, so nothing is scanned again.
                if (_weakRefs.Count > _cleanupThreashold)  // No sense to clean up stuff if no one else is alive
                {
                    RemoveDeadReferences();
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Walks from the end so that RemoveAt only shifts entries already visited and no live
        /// entry is skipped.
        /// </summary>
        private void RemoveDeadReferences()
        {
            int max = _weakRefs.Count - 1;
            for (int i = max; i >= 0; i--)
            {
                if (!_weakRefs[i].TryGetTarget(out Controller target))
                {
                    // This one is dead, remove it.
                    _weakRefs.RemoveAt(i);
                }
            }
        }

        public ControllerInternal Internal
        {
            get
            {
                return _ctrlInternal;
            }
        }
    }
}
