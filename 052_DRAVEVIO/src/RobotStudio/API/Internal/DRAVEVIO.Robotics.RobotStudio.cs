namespace RobotStudio.API.Internal
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Drawing;

	/// <summary>
	/// Enumerates the data of a chain of linked list items.
	/// </summary>
	internal sealed class ListSetEnumerator : System.Collections.IEnumerator, System.Collections.Generic.IEnumerator<object>
	{
		private RobotStudio.API.Internal.LinkedListItem _firstItem;
		private RobotStudio.API.Internal.LinkedListItem _lastItem;
		private RobotStudio.API.Internal.LinkedListItem _currentItem;

		/// <summary>
		/// Creates an enumerator over the items from first to last.
		/// </summary>
		/// <param name="first">First item</param>
		/// <param name="last">Last item</param>
		public ListSetEnumerator(RobotStudio.API.Internal.LinkedListItem first, RobotStudio.API.Internal.LinkedListItem last)
		{
			_firstItem = first;
			_lastItem = last;
			// The enumerator starts on the first item rather than before it, so Current is valid
			// before any MoveNext call.
			_currentItem = first;
		}

		/// <summary>
		/// Gets the element in the collection.
		/// </summary>
		/// <value>The element in the collection.</value>
		public object Current
		{
			get
			{
				// Throws if the enumerator was built with a null first item, because Current reads
				// the item directly.
				return _currentItem.Data;
			}
		}

		/// <summary>
		/// Advances the enumerator to the next element of the collection.
		/// </summary>
		/// <returns>True if the enumerator was successfully advanced to the next element.</returns>
		public bool MoveNext()
		{
			if (_currentItem.Next != null)
			{
				_currentItem = _currentItem.Next;
			}
			// Returns false once the last item is reached, so the last item's data is never
			// yielded after a MoveNext. With first == last, the first call stays put and returns
			// false. If the chain ends before last, MoveNext keeps returning true on the final
			// item.
			return !object.ReferenceEquals(_currentItem, _lastItem);
		}

		/// <summary>
		/// Sets the enumerator to its initial position, which is before the first element in the collection.
		/// </summary>
		public void Reset()
		{
			_currentItem = _firstItem;
		}

		#region GlobalMembers
		public void Dispose()
		{
		}

		#endregion GlobalMembers
	}

	/// <summary>
	/// Static utility class for creation of different list slices.
	/// </summary>
	public static class ListSlice
	{
		/// <summary>
		/// Creates a new <see cref="ListSlice{T}"/>.
		/// </summary>
		/// <param name="list">The source IList.</param>
		/// <param name="startIndex">The start index of the slice window in the source IList.</param>
		/// <param name="count">The length of the slice window.</param>
		/// <returns>A new ListSlice object.</returns>
		[System.Diagnostics.DebuggerStepThrough()]
		public static RobotStudio.API.Internal.ListSlice<T> Create<T>(IList<T> list, int startIndex, int count)
		{
			if (list == null)
			{
				throw new ArgumentNullException("list");
			}
			// startIndex equal to list.Count is allowed and gives an empty slice at the end. A
			// negative startIndex is not rejected here.
			if (startIndex > list.Count)
			{
				throw new ArgumentException("startIndex");
			}
			// The slice must fit inside the source list as it is now. Later changes to the source
			// list outside the slice do not update _count or _startIndex.
			if (count < 0 || count > list.Count - startIndex)
			{
				throw new ArgumentException("count");
			}
			return new RobotStudio.API.Internal.ListSlice<T>(list, startIndex, count);
		}
	}

	/// <summary>
	/// Represents a view of smaller IList.
	/// </summary>
	public class ListSlice<T> : System.Collections.Generic.IList<T>, System.Collections.Generic.ICollection<T>, System.Collections.Generic.IEnumerable<T>, System.Collections.IEnumerable
	{
		private IList<T> _list;
		private int _startIndex;
		private int _count;

		[System.Diagnostics.DebuggerStepThrough()]
		internal ListSlice(IList<T> list, int startIndex, int count)
		{
			_list = list;
			_startIndex = startIndex;
			_count = count;
		}

		public int Count
		{
			get
			{
				return _count;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return _list.IsReadOnly;
			}
		}

		public T this[int index]
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				return _list[InternalIndex(index)];
			}
			[System.Diagnostics.DebuggerStepThrough()]
			set
			{
				_list[InternalIndex(index)] = value;
			}
		}

		public int IndexOf(T item)
		{
			EqualityComparer<T> comparer = EqualityComparer<T>.Default;
			for (int i = 0; i < _count; i++)
			{
				if (comparer.Equals(_list[_startIndex + i], item))
				{
					return i;
				}
			}
			return -1;
		}

		public void Insert(int index, T item)
		{
			_list.Insert(InternalIndex(index), item);
			// Both the source list and the slice grow by one, so the slice window stays aligned
			// with the source.
			_count++;
		}

		public void RemoveAt(int index)
		{
			_list.RemoveAt(InternalIndex(index));
			_count--;
		}

		public void Add(T item)
		{
			// Add inserts right after the slice's last element, not at the end of the source list.
			// For example, with a slice of start 2 and count 3, the item goes to source index 5.
			_list.Insert(_startIndex + _count, item);
			_count++;
		}

		public void Clear()
		{
			// Removes from the highest index down, so the indices still to be removed do not
			// shift.
			for (int i = _startIndex + Count - 1; i >= _startIndex; i--)
			{
				_list.RemoveAt(i);
			}
			_count = 0;
		}

		public bool Contains(T item)
		{
			return IndexOf(item) != -1;
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			if (arrayIndex < 0)
			{
				throw new ArgumentOutOfRangeException("arrayIndex");
			}
			if (Count > array.Length - arrayIndex)
			{
				throw new ArgumentException("array");
			}
			for (int i = 0; i < _count; i++)
			{
				array[arrayIndex + i] = _list[_startIndex + i];
			}
		}

		public bool Remove(T item)
		{
			int index = IndexOf(item);
			if (index != -1)
			{
				// IndexOf returns a slice-relative index, so the start offset is added back to get
				// the source index.
				_list.RemoveAt(_startIndex + index);
				_count--;
				return true;
			}
			return false;
		}

		[System.Diagnostics.DebuggerStepThrough()]
		public IEnumerator<T> GetEnumerator()
		{
			for (int i = _startIndex; i < _startIndex + _count; i++)
			{
				yield return _list[i];
			}
		}

		[System.Diagnostics.DebuggerStepThrough()]
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Maps a slice index to a source index. It accepts only 0 up to _count - 1, so operations
		/// through an index cannot reach outside the window. Insert at index == Count is therefore
		/// rejected.
		/// </summary>
		private int InternalIndex(int i)
		{
			if (i < 0)
			{
				throw new IndexOutOfRangeException();
			}
			if (i >= _count)
			{
				throw new IndexOutOfRangeException();
			}
			return i + _startIndex;
		}

		/// <summary>
		/// The inverse of InternalIndex. It returns -1 for a source index outside the window.
		/// </summary>
		private int ExternalIndex(int i)
		{
			int index = i - _startIndex;
			if (index < 0 || index >= _count)
			{
				return -1;
			}
			return index;
		}
	}

	/// <summary>
	/// Abstract video encoder.
	/// </summary>
	public abstract class EncoderBase
	{
		/// <summary>
		/// Start encoding session.
		/// </summary>
		/// <param name="filename">Name of file to record to.
		/// This can also be a host and port in the form of "tcp:host:port" to stream via TCP after setup of a TCP listener. E.g., "tcp:203.0.113.10:1200".
		/// Encoded instances of the video must then be read from the TCP stream by the application at regular intervals.</param>
		/// <param name="size">Size of recorded frames.</param>
		/// <param name="compression">Compression mode to use.</param>
		/// <param name="frameRate">Expected frame rate.</param>
		public abstract bool Start(string filename, System.Drawing.Size size, string compression, int frameRate);

		/// <summary>
		/// Stop and finish encoding session.
		/// </summary>
		public abstract void Stop();

		/// <summary>
		/// Encode a single frame in the recorded video.
		/// </summary>
		/// <param name="bitmap">Bitmap with contents of frame.</param>
		public abstract void EncodeFrame(System.Drawing.Bitmap bitmap);
	}
}
