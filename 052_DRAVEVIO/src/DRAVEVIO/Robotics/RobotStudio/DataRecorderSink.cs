using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.Robotics.RobotStudio
{
	/// <summary>
	/// Base class of the receivers of data recorder values. A sink added to a data recorder adds
	/// the signals it wants; while the recorder runs and the sink is enabled it is told when they
	/// are enabled and disabled and gets their values.
	/// </summary>
	public abstract class DataRecorderSinkBase
	{
		protected DataRecorderSinkBase()
		{
			Enabled = true;
		}

		public bool Enabled { get; set; }

		/// <summary>
		/// The data recorder the sink is added to, or null.
		/// </summary>
		public DataRecorderBase DataRecorder { get; internal set; }

		/// <summary>
		/// Asks the data recorder for the values of signal.
		/// </summary>
		public void AddSignal(DataRecorderSignal signal)
		{
			if (DataRecorder == null)
				throw new InvalidOperationException("The sink has not been added to a data recorder.");
			DataRecorder.AddSignal(this, signal);
		}

		/// <summary>
		/// No longer asks for the values of signal.
		/// </summary>
		public void RemoveSignal(DataRecorderSignal signal)
		{
			if (DataRecorder == null)
				throw new InvalidOperationException("The sink has not been added to a data recorder.");
			DataRecorder.RemoveSignal(this, signal);
		}

		protected virtual void OnStart() { }

		protected virtual void OnStop(double time) { }

		protected virtual void OnSignalEnabled(double time, DataRecorderSignal signal) { }

		protected virtual void OnSignalDisabled(double time, DataRecorderSignal signal) { }

		protected abstract void OnData(double time, DataRecorderSignal signal, object value);

		internal void InternalOnStart() => OnStart();

		internal void InternalOnStop(double time) => OnStop(time);

		internal void InternalOnSignalEnabled(double time, DataRecorderSignal signal) => OnSignalEnabled(time, signal);

		internal void InternalOnSignalDisabled(double time, DataRecorderSignal signal) => OnSignalDisabled(time, signal);

		internal void InternalOnData(double time, DataRecorderSignal signal, object value) => OnData(time, signal, value);
	}

	/// <summary>
	/// A sink that is told of signals enabled and disabled together, in one call.
	/// </summary>
	public abstract class DataRecorderSinkBase2 : DataRecorderSinkBase
	{
		protected abstract void OnSignalsEnabled(double time, IEnumerable<DataRecorderSignal> signals);

		protected abstract void OnSignalsDisabled(double time, IEnumerable<DataRecorderSignal> signals);

		internal void InternalOnSignalsEnabled(double time, IEnumerable<DataRecorderSignal> signals) => OnSignalsEnabled(time, signals);

		internal void InternalOnSignalsDisabled(double time, IEnumerable<DataRecorderSignal> signals) => OnSignalsDisabled(time, signals);
	}

	/// <summary>
	/// Represents the collection of a data recorder's sinks.
	/// </summary>
	public sealed class DataRecorderSinkCollection : ICollection<DataRecorderSinkBase>
	{
		private readonly DataRecorderBase _dataRecorder;
		private readonly List<DataRecorderSinkBase> _list = new List<DataRecorderSinkBase>();

		internal DataRecorderSinkCollection(DataRecorderBase dataRecorder)
		{
			_dataRecorder = dataRecorder;
		}

		/// <summary>
		/// Adds a sink; a sink belongs to one data recorder at a time.
		/// </summary>
		public void Add(DataRecorderSinkBase item)
		{
			if (item.DataRecorder != null)
				throw new ArgumentException("The sink has already been added.");
			_list.Add(item);
			item.DataRecorder = _dataRecorder;
		}

		public void Clear()
		{
			foreach (DataRecorderSinkBase sink in _list.ToArray())
				Remove(sink);
		}

		public bool Contains(DataRecorderSinkBase item) => _list.Contains(item);

		public void CopyTo(DataRecorderSinkBase[] array, int arrayIndex) => _list.CopyTo(array, arrayIndex);

		public int Count => _list.Count;

		public bool IsReadOnly => false;

		public bool Remove(DataRecorderSinkBase item)
		{
			if (!_list.Remove(item))
				return false;
			item.DataRecorder = null;
			return true;
		}

		public IEnumerator<DataRecorderSinkBase> GetEnumerator() => _list.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();
	}
}
