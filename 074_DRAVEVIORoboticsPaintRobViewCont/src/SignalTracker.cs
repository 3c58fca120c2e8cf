/*
 * Keeps the samples from a sliding time window in a fixed-size ring buffer and reports that
 * window's minimum and maximum. Each NewValue call first drops entries older than the track time
 * from the oldest end, then appends the new sample stamped with the current time. Extremes are
 * updated incrementally, and the buffer is rescanned only when an expired entry held one. If the
 * buffer is full, the sample is logged and not stored.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using System;
namespace DRAVEVIO.Robotics.Paint.RobView.Controls.Gauge {
	public class SignalTracker {
		private struct SignalElement {
			public double Value;
			public DateTime TimeStamp;
		}
		private int _trackTimeMs;
		/// <summary>
		/// Sized to hold one track window of updates plus one slot. For example, 1000 ms at 100 ms
		/// gives 11 slots.
		/// </summary>
		private SignalElement[] _ringBuffer;
		/// <summary>
		/// _startIndex is the next slot to write, and _endIndex is the oldest stored element.
		/// </summary>
		private int _startIndex;
		private int _endIndex;
		private int _numberOfElements;
		/// <summary>
		/// -1 marks that no extreme is known, as when the buffer is empty.
		/// </summary>
		private int _minIndex = -1;
		private int _maxIndex = -1;
		private double _minValue;
		private double _maxValue;
		public double MinValue {
			get {
				return _minValue;
			}
		}
		public double MaxValue {
			get {
				return _maxValue;
			}
		}
		public SignalTracker(int trackTimeMs, int updateRateMs) {
			_trackTimeMs = trackTimeMs;
			_ringBuffer = new SignalElement[trackTimeMs / updateRateMs + 1];
		}
		public bool NewValue(double value) {
			bool expiryChangedExtreme = DeleteExpiredElements();
			bool insertChangedExtreme = InsertNewElement(value);
			return expiryChangedExtreme || insertChangedExtreme;
		}
		private bool DeleteExpiredElements() {
			bool result = false;
			// Removes from the oldest end until the buffer is empty or the oldest entry falls
			// inside the window.
			for (DateTime dateTime = _ringBuffer[_endIndex].TimeStamp.AddMilliseconds(_trackTimeMs); _numberOfElements > 0 && dateTime < DateTime.Now; dateTime = _ringBuffer[_endIndex].TimeStamp.AddMilliseconds(_trackTimeMs)) {
				// A rescan is needed only if the removed slot held a current extreme.
				if (_minIndex == _endIndex || _maxIndex == _endIndex) {
					result = true;
				}
				RingBufferDeleteElement();
			}
			if (result) {
				FindMinMaxValuesInRingBuffer();
			}
			return result;
		}
		private void FindMinMaxValuesInRingBuffer() {
			if (_numberOfElements == 0) {
				_minIndex = -1;
				_maxIndex = -1;
				return;
			}
			// Walks backward from the newest slot over exactly _numberOfElements entries, wrapping
			// from 0 to the last slot.
			int index = ((_startIndex - 1 >= 0) ? (_startIndex - 1) : (_ringBuffer.Length - 1));
			int minIndex = index;
			int maxIndex = index;
			for (int i = _numberOfElements; i > 0; i--) {
				if (_ringBuffer[index].Value < _ringBuffer[minIndex].Value) {
					minIndex = index;
				}
				if (_ringBuffer[index].Value > _ringBuffer[maxIndex].Value) {
					maxIndex = index;
				}
				index = ((index - 1 >= 0) ? (index - 1) : (_ringBuffer.Length - 1));
			}
			_minIndex = minIndex;
			_minValue = _ringBuffer[minIndex].Value;
			_maxIndex = maxIndex;
			_maxValue = _ringBuffer[maxIndex].Value;
		}
		private bool InsertNewElement(double value) {
			RingBufferInsertElement(value, DateTime.Now);
			return CheckIfNewValueIsMinMaxValue(value);
		}
		private bool CheckIfNewValueIsMinMaxValue(double value) {
			bool result = false;
			int newestIndex = ((_startIndex - 1 >= 0) ? (_startIndex - 1) : (_ringBuffer.Length - 1));
			// On a tie, the index moves to the newest copy, so the extreme outlives the older
			// copy's expiry without a rescan. The method reports a change only for strictly new
			// values.
			if (_minIndex == -1 || value <= _minValue) {
				if (value < _minValue) {
					result = true;
				}
				_minIndex = newestIndex;
				_minValue = value;
			}
			if (_maxIndex == -1 || value >= _maxValue) {
				if (value > _maxValue) {
					result = true;
				}
				_maxIndex = newestIndex;
				_maxValue = value;
			}
			return result;
		}
		private void RingBufferInsertElement(double value, DateTime timeStamp) {
			if (_numberOfElements < _ringBuffer.Length) {
				_ringBuffer[_startIndex].Value = value;
				_ringBuffer[_startIndex].TimeStamp = timeStamp;
				_startIndex = ++_startIndex % _ringBuffer.Length;
				_numberOfElements++;
			} else {
				Logger.Internal.LogMessage(Severity.Debug, "SignalTracker", "Ring buffer overflow");
			}
		}
		private void RingBufferDeleteElement() {
			if (_numberOfElements > 0) {
				_endIndex = ++_endIndex % _ringBuffer.Length;
				_numberOfElements--;
			} else {
				Logger.Internal.LogMessage(Severity.Debug, "SignalTracker", "Ring buffer underflow");
			}
		}
	}
}
