using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobotStudio
{
	/// <summary>
	/// Base class of the providers of data recorder signals. A source offers its signals, is told
	/// which of them to subscribe while the recorder runs, and writes their values to the data
	/// recorder it is added to.
	/// </summary>
	public abstract class DataRecorderSourceBase
	{
		protected DataRecorderSourceBase(string id)
		{
			if (string.IsNullOrEmpty(id))
				throw new ArgumentException("A source needs an id.", nameof(id));
			Id = id;
			DisplayName = id;
		}

		/// <summary>
		/// The identity of the source, unique within a data recorder.
		/// </summary>
		public string Id { get; private set; }

		public string DisplayName { get; protected set; }

		/// <summary>
		/// The data recorder the source is added to, or null.
		/// </summary>
		public DataRecorderBase DataRecorder { get; internal set; }

		/// <summary>
		/// The signals the source offers now.
		/// </summary>
		public abstract ReadOnlyCollection<DataRecorderSignal> GetSignals();

		/// <summary>
		/// The key of the image to show for a display path.
		/// </summary>
		public virtual string GetImageKey(string displayPath)
		{
			return string.Empty;
		}

		protected abstract DataRecorderSubscribeSignalResult SubscribeSignals(IEnumerable<DataRecorderSignal> signals);

		protected abstract void UnsubscribeSignals(IEnumerable<DataRecorderSignal> signals);

		internal DataRecorderSubscribeSignalResult InternalSubscribeSignals(IEnumerable<DataRecorderSignal> signals)
		{
			return SubscribeSignals(signals) ?? new DataRecorderSubscribeSignalResult();
		}

		internal void InternalUnsubscribeSignals(IEnumerable<DataRecorderSignal> signals)
		{
			UnsubscribeSignals(signals);
		}

		/// <summary>
		/// Creates a signal of the source sourceId.
		/// </summary>
		protected DataRecorderSignal CreateSignal(string sourceId, string id, DataRecorderSignalInfo info, string displayPath)
		{
			return new DataRecorderSignal(sourceId, id, info, displayPath);
		}

		/// <summary>
		/// Writes a value of the signal signalId at time to the data recorder; without a data
		/// recorder the value is dropped.
		/// </summary>
		protected void WriteData(double time, string signalId, object value)
		{
			DataRecorder?.WriteData(time, signalId, value);
		}

		/// <summary>
		/// A source equals another with its id, and its id.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is string id)
				return id == Id;
			return obj is DataRecorderSourceBase other && other.Id == Id;
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}
	}

	/// <summary>
	/// A source whose subscriptions take time (e.g. a controller's); the data recorder waits for
	/// them.
	/// </summary>
	public abstract class DataRecorderSourceBaseAsync : DataRecorderSourceBase
	{
		protected DataRecorderSourceBaseAsync(string id)
			: base(id)
		{
		}

		protected abstract Task<DataRecorderSubscribeSignalResult> SubscribeSignalsAsync(IEnumerable<DataRecorderSignal> signals);

		protected abstract Task UnsubscribeSignalsAsync(IEnumerable<DataRecorderSignal> signals);

		protected sealed override DataRecorderSubscribeSignalResult SubscribeSignals(IEnumerable<DataRecorderSignal> signals)
		{
			return SubscribeSignalsAsync(signals).GetAwaiter().GetResult();
		}

		protected sealed override void UnsubscribeSignals(IEnumerable<DataRecorderSignal> signals)
		{
			UnsubscribeSignalsAsync(signals).GetAwaiter().GetResult();
		}

		internal async Task<DataRecorderSubscribeSignalResult> InternalSubscribeSignalsAsync(IEnumerable<DataRecorderSignal> signals)
		{
			return await SubscribeSignalsAsync(signals) ?? new DataRecorderSubscribeSignalResult();
		}

		internal Task InternalUnsubscribeSignalsAsync(IEnumerable<DataRecorderSignal> signals)
		{
			return UnsubscribeSignalsAsync(signals);
		}
	}
}
