/*
 * Shares one ControllerInternal among many Controller objects. Each Controller registered through
 * AddExternal is held by a weak reference, so the link counts as in use while at least one of them
 * is alive. Disposing the link disposes the shared controller once.
 */
using System;
using System.Collections.Generic;

using DRAVEVIO.Robotics.Controllers;

namespace Internal
{
    class ControllerLink : IDisposable
    {
        /// <summary>
        /// Dead references are pruned only once the list holds more than this many entries.
        /// </summary>
        private static int _cleanupThreashold = 8;
        #region FIELDS

        private ControllerInternal _ctrl;
        private bool _disposed;
        private string _id;
        private List<WeakReference<Controller>> _list = new List<WeakReference<Controller>>();

        #endregion

        #region CONSTRUCTORS

        public ControllerLink(ControllerInternal ctrl)
        {
            _ctrl = ctrl;
            _id = ctrl.Url.ToString();
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Registers a Controller without keeping it alive and hands back the shared controller;
        /// throws after disposal.
        /// </summary>
        public ControllerInternal AddExternal(Controller external)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(_id);
            }

            _list.Add(new WeakReference<Controller>(external));
            return _ctrl;
        }
        /// <summary>
        /// _disposed is set before the controller's Dispose, so the link stays disposed even if
        /// that throws; the exception is traced, not propagated.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (!_disposed)
                {
                    _list.Clear();
                    _disposed = true;
                    _ctrl.Dispose();
                }
            }
            catch (Exception x)
            {
                CapiDebug.TraceException(x, "[ControllerLink.Dispose()]");
            }
        }

        /// <summary>
        /// With 9 entries of which 3 are alive, this returns true and prunes the list to 3; with
        /// none alive it returns false without pruning.
        /// </summary>
        public bool InUse()
        {
            if (_disposed)
            {
                return false;
            }

            var inUse = InternalInUse();
            if (inUse && _list.Count > _cleanupThreashold)
            {
                RemoveDeadReferences();
            }

            return inUse;
        }

        private bool InternalInUse()
        {
            foreach (WeakReference<Controller> wr in _list)
            {
                Controller external;

                if (wr.TryGetTarget(out external))
                {
                    return true;
                }
            }
            return false;
        }

        private void RemoveDeadReferences()
        {
            var lastElem = _list.Count - 1;

            // Walks backwards so RemoveAt does not shift entries not yet visited.
            for (int i = lastElem; i >= 0; i--)
            {
                Controller external;

                if (!_list[i].TryGetTarget(out external))
                {
                    _list.RemoveAt(i);
                }
            }
        }
        #endregion

    }

}
