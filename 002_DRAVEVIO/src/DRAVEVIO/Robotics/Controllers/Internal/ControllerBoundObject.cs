using System;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /// <summary>
    /// Base class for all controller sub-systems.
    /// </summary>
    internal abstract class ControllerBoundObject : IDisposable, IControllerBoundObject
    {
        /// <summary>
        /// Initializes a new instance of the ControllerBoundObject class.
        /// </summary>
        /// <param name="controller">The controller.</param>
        public ControllerBoundObject(Controller controller)
        {
            _controller = controller;
        }
        /// <summary>
        /// Finalizer class.
        /// </summary>
        ~ControllerBoundObject()
        {
            try
            {
                // Exceptions from the finalizer path are only traced, since an exception thrown
                // from a finalizer would end the process.
                Dispose(false);
            }
            catch(Exception e)
            {
                CapiDebug.TraceException(e, "ControllerBoundObject.Finalize()");
            }
        }
        #region IDisposable Members
        /// <summary>
        /// Disposes the resources consumed by this object.
        /// </summary>
        public virtual void Dispose()
        {
            if(!_disposed)
            {
                Dispose(true);
                GC.SuppressFinalize(this);
                _disposed = true;
            }
            else
            {
                // As in the usual dispose pattern, a second call to Dispose does nothing.
                return;
            }
        }
        /// <summary>
        /// Creates the controller; must be called once before calling any other function.
        /// </summary>
        public virtual void Init()
        {
        }
        #endregion
        #region IControllerBoundObject Members
        /// <summary>
        /// Gets or sets the controller.
        /// </summary>
        /// <value>The controller.</value>
        public Controller Controller
        {
            get { return _controller; }
            set { _controller = value; }
        }
        /// <summary>
        /// Handles the logoff event
        /// </summary>
        /// <param name="completed">If set to <c>true</c>, the logoff has completed, otherwise the logoff has failed.</param>
        public virtual void HandleLogoff(bool completed)
        {
        }
        /// <summary>
        /// Handles the logon event
        /// </summary>
        /// <param name="completed">If set to <c>true</c>, the logon has completed, otherwise the logon has failed.</param>
        public virtual void HandleLogon(bool completed)
        {
        }
        /// <summary>
        /// Handles the connection changed event
        /// </summary>
        /// <param name="connected">If set to <c>true</c>, the connection has been established, otherwise it has been closed.</param>
        public virtual void HandleConnectionChanged(bool connected)
        {
        }
        #endregion
        /// <summary>
        /// Disposes the resources consumed by this object.
        /// </summary>
        /// <param name="disposing">If set to <c>true</c>, all known resources will be released.</param>
        protected virtual void Dispose(bool disposing)
        {
        }
        /// <summary>
        /// Issues a logon notification event wrt this instance and its sub-systems.
        /// </summary>
        /// <remarks>
        /// It is assumed that this instance has a _controller reference for naviagation
        /// of the sub-system list.
        /// </remarks>
        /// <param name="completed"></param>
        protected void NotifyLogon(bool completed)
        {
            // The controller itself is notified first, then each of its subsystems.
            this.Controller.HandleLogon(completed);
            foreach(IControllerBoundObject o in Controller.GetSubsystems())
            {
                o.HandleLogon(completed);
            }
        }

        protected void NotifyLogoff(bool completed)
        {
            this.Controller.HandleLogoff(completed);
            foreach (IControllerBoundObject o in Controller.GetSubsystems())
            {
                o.HandleLogoff(completed);
            }
        }


        // Member variables.
        private Controller _controller;
        private bool _disposed;

    }
}
