using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.Robotics.RobotStudio
{
	/// <summary>
	/// Describes the values of a data recorder signal: their type, how they are interpolated,
	/// the tag its source gives it, the quantity and the range.
	/// </summary>
	public sealed class DataRecorderSignalInfo
	{
		public DataRecorderSignalInfo(SignalDataType dataType, SignalInterpolationType interpolationType, string tag)
			: this(dataType, interpolationType, tag, BuiltinQuantity.Scalar, 0.0, 0.0)
		{
		}

		public DataRecorderSignalInfo(SignalDataType dataType, SignalInterpolationType interpolationType, string tag, double min, double max)
			: this(dataType, interpolationType, tag, BuiltinQuantity.Scalar, min, max)
		{
		}

		public DataRecorderSignalInfo(SignalDataType dataType, SignalInterpolationType interpolationType, string tag, BuiltinQuantity quantity, double min, double max)
		{
			DataType = dataType;
			InterpolationType = interpolationType;
			Tag = tag;
			Quantity = quantity;
			Min = min;
			Max = max;
		}

		public SignalDataType DataType { get; private set; }

		public SignalInterpolationType InterpolationType { get; private set; }

		public string Tag { get; private set; }

		public BuiltinQuantity Quantity { get; private set; }

		public double Min { get; private set; }

		public double Max { get; private set; }
	}

	/// <summary>
	/// A signal that a data recorder source offers. Its id is a path of parameters separated by
	/// backslashes (see <see cref="GetPathFromParameters"/>); two signals, or a signal and an id
	/// string, are equal when the ids are.
	/// </summary>
	public sealed class DataRecorderSignal
	{
		private const char Separator = '\\';

		internal DataRecorderSignal(string sourceId, string id, DataRecorderSignalInfo info, string displayPath)
		{
			if (string.IsNullOrEmpty(id))
				throw new ArgumentException("A signal needs an id.", nameof(id));
			SourceId = sourceId;
			Id = id;
			Info = info ?? throw new ArgumentNullException(nameof(info));
			DisplayPath = displayPath;
		}

		public string Id { get; private set; }

		public string SourceId { get; private set; }

		public DataRecorderSignalInfo Info { get; private set; }

		/// <summary>
		/// The path under which the signal is shown, e.g. "Controller\System\I/O\Unit\di1".
		/// </summary>
		public string DisplayPath { get; private set; }

		/// <summary>
		/// The value the signal has when it is enabled, or null when the source does not know it.
		/// </summary>
		public object InitialValue { get; set; }

		/// <summary>
		/// Joins the parameters into one path.
		/// </summary>
		public static string GetPathFromParameters(params string[] parameters)
		{
			return string.Join(Separator.ToString(), parameters ?? new string[0]);
		}

		/// <summary>
		/// Splits a path into its parameters (the inverse of <see cref="GetPathFromParameters"/>).
		/// </summary>
		public static string[] GetParametersFromPath(string path)
		{
			return string.IsNullOrEmpty(path) ? new string[0] : path.Split(Separator);
		}

		public override bool Equals(object obj)
		{
			if (obj is string id)
				return id == Id;
			return obj is DataRecorderSignal other && other.Id == Id;
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}

		public override string ToString()
		{
			return Id;
		}
	}

	/// <summary>
	/// What a source answers to a subscription: the signals it could not subscribe.
	/// </summary>
	public sealed class DataRecorderSubscribeSignalResult
	{
		public DataRecorderSubscribeSignalResult()
			: this(null)
		{
		}

		public DataRecorderSubscribeSignalResult(IEnumerable<DataRecorderSignal> failedSubscribedSignals)
		{
			FailedSubscribedSignals = (failedSubscribedSignals ?? Enumerable.Empty<DataRecorderSignal>()).ToArray();
		}

		public DataRecorderSignal[] FailedSubscribedSignals { get; private set; }
	}
}
