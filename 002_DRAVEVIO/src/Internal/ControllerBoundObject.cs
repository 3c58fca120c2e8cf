using System;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;

namespace Internal
{
	internal abstract class ControllerBoundObject : IDisposable, IControllerBoundObject
	{
		private ControllerInternal _controller;
		private bool _disposed;

		public ControllerBoundObject(ControllerInternal controller)
		{
			_controller = controller;
		}

		/// <summary>
		/// Exceptions in the finalizer are traced and swallowed so the finalizer thread is not
		/// brought down.
		/// </summary>
		~ControllerBoundObject()
		{
			try
			{
				Dispose(false);
			}
			catch (Exception ex)
			{
				CapiDebug.TraceException(ex, "ControllerBoundObject.Finalize()");
			}
		}
		#region IControllerBoundObject Members

		public ControllerInternal Controller
		{
			get
			{
				return _controller;
			}
			set
			{
				_controller = value;
			}
		}

		#endregion

		#region IDisposable Members

		public virtual void Dispose()
		{
			if (!_disposed)
			{
				Dispose(true);
				GC.SuppressFinalize(this);
				_disposed = true;
			}
			else
			{
				// A second Dispose does nothing.
				return;
			}
		}

		#endregion

        #region IControllerBoundObject Members

        public virtual void Init()
        {
        }

        public virtual void HandleLogoff(bool completed)
        {
        }

        public virtual void HandleLogon(bool completed)
        {
        }

		#endregion

        #region IControllerBoundObject Members

        public virtual void HandleConnectionChanged(bool connected)
        {
        }

        #endregion

		protected virtual void Dispose(bool disposing)
		{
		}

        /// <summary>
        /// The controller is notified first, then each of its subsystems in the order GetSubsystems
        /// returns them.
        /// </summary>
        protected void NotifyLogon(bool completed)
        {
            Controller.HandleLogon(completed);

		    foreach (IControllerBoundObject subsystem in Controller.GetSubsystems())
		    {
		        subsystem.HandleLogon(completed);
		    }
        }

        protected void NotifyLogoff(bool completed)
        {
            Controller.HandleLogoff(completed);
            foreach (IControllerBoundObject subsystem in Controller.GetSubsystems())
            {
                subsystem.HandleLogoff(completed);
            }
        }
	}
}
