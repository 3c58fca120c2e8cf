using System;
using System.Threading;

using Adapters;

namespace Internal
{
	internal abstract class FileSystemCmd : IAsyncResult
	{
		#region Protected constants

		protected const string WildCard = "*";

		#endregion

		#region Private fields

		private AsyncCallback _callback;
		private Exception _exception;
		private volatile bool _completed;
		private object _state;
		private CmdWaitHandle _waitHandle;
		private DRAVEVIO.Robotics.Controllers.ControllerContext _callerContext;

		#endregion

		#region Protected constructors

		protected FileSystemCmd()
		{
			_waitHandle = new CmdWaitHandle(this);
			// The caller's context is captured here, at construction, for later use by
			// CallerScope.
			_callerContext = DRAVEVIO.Robotics.Controllers.ControllerContext.Current;
		}

		#endregion

		#region Protected FileSystemCmd members

		public AsyncCallback Callback
		{
			get
			{
				return _callback;
			}
			set
			{
				_callback = value;
			}
		}

		public Exception Exception
		{
			get
			{
				return _exception;
			}
		}

		public object State 
		{
			get
			{
				return _state;
			}
			set 
			{
				_state = value;
			}
		}

		/// <summary>
		/// This sets the exception, then IsCompleted, before the callback runs and waiters are
		/// woken, so a caller that sees IsCompleted also sees the outcome.
		/// </summary>
		public void RaiseCallback(Exception ex)
		{
			_exception = ex;
			_completed = true;

			if (_callback != null)
			{
				_callback(this);
			}

			// Waiters in CmdWaitHandle block on this object's monitor, so PulseAll here wakes
			// them. The callback runs first and outside the lock.
			lock (this)
			{
				Monitor.PulseAll(this);
			}
		}
		#endregion

		#region IAsyncResult implements

		object IAsyncResult.AsyncState
		{
			get
			{
				return State;
			}
		}

		public WaitHandle AsyncWaitHandle
		{
			get
			{
				return _waitHandle;
			}
		}

		bool IAsyncResult.CompletedSynchronously
		{
			get
			{
				return false;
			}
		}

		public bool IsCompleted 
		{
			get
			{
				return _completed; 
			}
			set 
			{
				_completed = value;
			}
		}

		#endregion

		#region FileSystemCmd members

		public abstract void Execute(FileSystem filesystem);

		#endregion

		#region Private helpers

		private class CmdWaitHandle : WaitHandle
		{
			private FileSystemCmd _cmd;
			public CmdWaitHandle(FileSystemCmd cmd)
			{
				_cmd = cmd;
			}

			public override bool WaitOne()
			{
				return WaitOne(-1, false);
			}

			/// <summary>
			/// Waiting happens on the command's monitor rather than an OS handle. Once IsCompleted
			/// is true it returns at once with true; otherwise it returns false if the timeout
			/// passes first.
			/// </summary>
			public override bool WaitOne(int millisecondsTimeout, bool exitContext)
			{
				bool signaled = true;
				Monitor.Enter(_cmd);
				if (!_cmd.IsCompleted)
				{
					signaled = Monitor.Wait(_cmd, millisecondsTimeout, exitContext);
				}
				Monitor.Exit(_cmd);
				return signaled;
			}

			public override bool WaitOne(TimeSpan timeout, bool exitContext)
			{
				// TimeSpans longer than int.MaxValue milliseconds are clamped so the cast does not
				// overflow. The infinite value -1 ms stays -1.
				return WaitOne((int)Math.Min(timeout.TotalMilliseconds, int.MaxValue), exitContext);
			}
		}

		/// <summary>
		/// This scope applies the ControllerContext captured when the command was created, so
		/// Execute on another thread sees the caller's context. Dispose puts back the previous one.
		/// </summary>
		public struct CallerScope : IDisposable
		{
			private DRAVEVIO.Robotics.Controllers.ControllerContext _prev;

			public CallerScope(FileSystemCmd cmd)
			{
				_prev = DRAVEVIO.Robotics.Controllers.ControllerContext.Current;
				DRAVEVIO.Robotics.Controllers.ControllerContext.Use(cmd._callerContext);
			}

			void IDisposable.Dispose()
			{
				DRAVEVIO.Robotics.Controllers.ControllerContext.Use(_prev);
			}
		}

		#endregion
	}
}
