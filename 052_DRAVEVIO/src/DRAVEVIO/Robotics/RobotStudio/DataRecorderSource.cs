using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.Robotics.RobotStudio
{
	#region events and arguments

	/// <summary>
	/// Adapter for the events let invoked when a source is added to a data recorder.
	/// </summary>
	public sealed class DataRecorderSourceAddedEventArgs : EventArgs
	{
		#region constructors

		internal DataRecorderSourceAddedEventArgs(DataRecorderSourceBase source) { Source = source; }

		#endregion

		#region properties

		/// <summary>
		/// Gets the value of the data recorder that is the source of the event.
		/// </summary>
		public DataRecorderSourceBase Source { get; private set; }

		#endregion
	}

	/// <summary>
	/// Adapter for the events let invoked when a source is removed from a data recorder.
	/// </summary>
	public sealed class DataRecorderSourceRemovedEventArgs : EventArgs
	{
		#region constructors

		internal DataRecorderSourceRemovedEventArgs(DataRecorderSourceBase source) { Source = source; }

		#endregion

		#region properties

		/// <summary>
		/// Gets the value of the data recorder that is the source of the event.
		/// </summary>
		public DataRecorderSourceBase Source { get; private set; }

		#endregion
	}

	#endregion

	/// <summary>
	/// Represents a collection of a value recorder's data sources.
	/// </summary>
	public sealed class DataRecorderSourceCollection : ICollection<DataRecorderSourceBase>
	{
		#region fields

		private DataRecorderBase _dataRecorder;
		private List<DataRecorderSourceBase> _list = new List<DataRecorderSourceBase>();

		#endregion

		#region constructors

		// constructs a collection
		internal DataRecorderSourceCollection(DataRecorderBase dataRecorder)
		{
			_dataRecorder = dataRecorder;
		}

		#endregion

		#region events

		/// <summary>
		/// Raised when a source is removed from the collection owner.
		/// </summary>
		public event EventHandler<DataRecorderSourceRemovedEventArgs> DataRecorderSourceRemoved;

		/// <summary>
		/// Raised when a source is added to the collection owner.
		/// </summary>
		public event EventHandler<DataRecorderSourceAddedEventArgs> DataRecorderSourceAdded;

		#endregion

		#region RsDataRecorderSourceCollection methods

		/// <summary>
		/// Add a new data source to the data recorder.
		/// </summary>
		/// <param name="item">An instance of class <see cref="DataRecorderSourceBase"/> or any of its derived classes.</param>
		/// <remarks>
		/// If a source with the same id is already assigned, an exception is thrown.
		/// If the source is already assigned to a data recorder, but not this, an exception is thrown.
		/// </remarks>
		public void Add(DataRecorderSourceBase item)
		{
			// A source can belong to only one recorder. It must have no recorder set before being
			// added.
			if (item.DataRecorder != null)
				throw new ArgumentException("The source has already been added.");

			// IDs are unique within the collection, and the check goes through the id indexer.
			if (Contains(item))
				throw new ArgumentException("The source with the same ID has already been added.");

			_list.Add(item);
			// The owner is set after insertion, and the event fires last, so handlers see a fully
			// added source.
			item.DataRecorder = _dataRecorder;

			if (DataRecorderSourceAdded != null)
				DataRecorderSourceAdded(_dataRecorder, new DataRecorderSourceAddedEventArgs(item));
		}

		public void Clear()
		{
			// Iterates over a copy, because Remove modifies _list during the loop. Each removal
			// raises its own event.
			foreach (DataRecorderSourceBase source in _list.ToArray())
				Remove(source);
		}

		public bool Contains(DataRecorderSourceBase item)
		{
			return Contains(item.Id);
		}
		public void CopyTo(DataRecorderSourceBase[] array, int arrayIndex)
		{
			((ICollection)_list).CopyTo(array, arrayIndex);
		}
		public int Count
		{
			get { return _list.Count; }
		}
		public bool IsReadOnly
		{
			get { return false; }
		}
		public bool Remove(DataRecorderSourceBase item)
		{
			DataRecorderSourceBase rsSource;
			// Looks up the stored instance by id, so any object carrying the same id can remove
			// it.
			rsSource = this[item.Id];

			if (rsSource == null)
				throw new ArgumentException("The source has not been added.");
			
			bool removed = _list.Remove(rsSource);
			// The owner is cleared whenever the item was found, so the source can be added to a
			// recorder again.
			rsSource.DataRecorder = null;

			// The removed event fires only when the list actually dropped the item.
			if (removed && DataRecorderSourceRemoved != null)
				DataRecorderSourceRemoved(_dataRecorder,
						new DataRecorderSourceRemovedEventArgs(rsSource));

			return removed;
		}
		public IEnumerator<DataRecorderSourceBase> GetEnumerator()
		{
			return _list.GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		#endregion

		#region indexer
		public DataRecorderSourceBase this[string id]
		{
			// Returns null when no match exists, which Contains and Remove rely on.
			get { return _list.FirstOrDefault(s => s.Id == id); }
		}
		public bool Contains(string id)
		{
			return this[id] != null;
		}
		#endregion
	}
}
