/*
 * Base for objects tied to one controller. It stores the controller, offers empty virtual hooks
 * for init, logon, logoff and connection changes, and implements the dispose pattern. It also lets
 * a subclass broadcast logon or logoff to the controller first and then to each of its subsystems.
 */
using System;
using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics.Controllers.Internal {
	internal abstract class ControllerBoundObject : IDisposable, IControllerBoundObject {
		
		private bool _disposed;
		
		internal ControllerBoundObject(ControllerInternal controller) {
			this.ControllerInternal = controller;
		}
		
		~ControllerBoundObject() {
			// Exceptions from Dispose(false) are traced rather than allowed to escape on the
			// finalizer thread.
			try {
				Dispose(false);
			} catch (Exception e) {
				CapiDebug.TraceException(e, "ControllerBoundObject.Finalize()");
			}
		}
		
		public ControllerInternal ControllerInternal {
			get;
			private set;
		}
		
		/// <summary>
		/// A second Dispose does nothing.
		/// </summary>
		public virtual void Dispose() {
			if (!_disposed) {
				Dispose(true);
				GC.SuppressFinalize(this);
				// Set only after Dispose(true) returns, so if that call throws, a later Dispose
				// tries again and the finalizer still runs.
				_disposed = true;
			}
		}
		
		public virtual void Init() {
		}

		public virtual void HandleLogoff(bool completed) {
		}
		
		public virtual void HandleLogon(bool completed) {
		}
		
		public virtual void HandleConnectionChanged(bool connected) {
		}
		
		protected virtual void Dispose(bool disposing) {
		}

		protected void NotifyLogon(bool completed) {
			this.ControllerInternal.HandleLogon(completed);
			foreach (IControllerBoundObject subsystem in ControllerInternal.GetSubsystems()) {
				subsystem.HandleLogon(completed);
			}
		}
		
		protected void NotifyLogoff(bool completed) {
			this.ControllerInternal.HandleLogoff(completed);
			foreach (IControllerBoundObject subsystem in ControllerInternal.GetSubsystems()) {
				subsystem.HandleLogoff(completed);
			}
		}
	}
}
