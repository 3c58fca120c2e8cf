using System;
using System.Collections.Generic;


namespace DRAVEVIO.Robotics.Controllers.Internal
{
	/// <summary>
	/// Shares one internal Controller among public Controller objects, held as weak references so
	/// the link counts as in use only while at least one of them is still alive. ControllerManager
	/// polls InUse and disposes links that are no longer in use.
	/// </summary>
	internal class ControllerLink : IDisposable
	{
		public ControllerLink(Controller ctrl)
		{
			_ctrl = ctrl;
			_id = ctrl.Url.ToString();
		}

		public Controller AddExternal(DRAVEVIO.Robotics.Controllers.Controller external)
		{
			// A disposed link refuses new external users instead of handing out a Controller it
			// has already disposed.
			if (_disposed)
				throw new ObjectDisposedException(_id);

			_list.Add(new WeakReference(external));
			return _ctrl;
		}

		public void Dispose()
		{
			try
			{
				// Repeated calls do nothing; an exception from disposing the controller is traced
				// and not rethrown.
				if (!_disposed)
				{
					_disposed = true;
					_list.Clear();
					_ctrl.Dispose();
				}
			}
			catch (Exception exc)
			{
				CapiDebug.TraceException(exc, "[ControllerLink.Dispose()]");
			}
		}

		public bool InUse()
		{
			if (_disposed)
				return false;

			bool alive = InternalInUse();
			// Dead references are pruned only when the link is still alive and holds more than 8
			// entries; an unused link is left as it is, since it will be disposed anyway.
			if (alive && _list.Count > _cleanupThreashold)
			{
				RemoveDeadReferences();
			}

			return alive;
		}

		private bool InternalInUse()
		{
			foreach (WeakReference wr in _list)
			{
				if (wr.IsAlive)
					return true;
			}
			return false;
		}

		private void RemoveDeadReferences()
		{
			int lastIndex = _list.Count - 1;
			// Walks backwards so that RemoveAt does not shift the indexes still to be checked.
			for (int index = lastIndex; index >= 0; index--)
			{
				if (!_list[index].IsAlive)
					_list.RemoveAt(index);
			}
		}

        private static int _cleanupThreashold = 8;
		private Controller _ctrl;
		private bool _disposed;
		private string _id;
        private List<WeakReference> _list = new List<WeakReference> ();
	}
}
