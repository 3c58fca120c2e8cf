/*
 * Wraps a native tracker object and a background worker thread, turning binary record buffers into
 * position values, a timestamp and a distortion level. The constructor allocates and initializes
 * the native object, then starts the thread. Shutdown, Terminate and Dispose each set m_shutdown
 * and then join that thread. receive_data parses each buffer and raises the DataReceived change
 * for every record, while the properties read the latest parsed values and the native connection
 * flag.
 */
namespace Obreria
{
	using global::System;
	using global::System.Runtime.CompilerServices;
	using global::System.Runtime.InteropServices;
	using global::System.Threading;

	public partial class Tracker : IDisposable
	{
		public delegate void OnStateChangedDelegate(ChangeType changeType);

		public enum ChangeType
		{
			ConnectionChanged,
			DataReceived
		}

		public enum Distortion
		{
			None,
			Minor,
			Significant
		}

		private unsafe native_pdi* m_pdi;

		private Thread m_thread;

		private bool m_shutdown;

		private bool _dataReceived;

		private double[] m_data;

		private uint m_timestamp;

		private uint m_distortion;

		private OnStateChangedDelegate m_onStateChanged;

		public double[] PositionData => m_data;

		public uint PositionTimestamp => m_timestamp;

		public Distortion DataDistortion => (Distortion)m_distortion;

		public unsafe int Comport
		{
			get
			{
				return Module1.eg((CPDIser*)((byte*)m_pdi + 12));
			}
			set
			{
				native_pdi* ptr = m_pdi;
				CPDIser* ser = (CPDIser*)((byte*)ptr + 12);
				// Only a different port value is passed on, and the int at offset 20, which
				// Connected reads, is then cleared so the tracker reports disconnected.
				if (value != Module1.eg(ser))
				{
					Module1.eh(ser, value);
					*(int*)((byte*)ptr + 20) = 0;
				}
			}
		}

		public unsafe bool Connected => (*(int*)((byte*)m_pdi + 20) != 0) ? true : false;

		public bool NoData => !_dataReceived;

		private unsafe void receive_data(byte* pBuf, uint dwSize)
		{
			uint offset = 0u;
			if (0 < dwSize)
			{
				byte* wSize = pBuf + 6;
				do
				{
					if (dwSize - offset < 8u)
					{
						break;
					}
					// Each record has an 8-byte header whose byte at offset 6 gives the payload
					// length; parsing stops on a truncated header, or on a length under 8 or
					// beyond the remaining bytes.
					short payloadSize = wSize[(int)offset];
					offset += 8;
					if (payloadSize < 8 || (uint)payloadSize > dwSize - offset)
					{
						break;
					}
					byte* ptr = pBuf + (int)offset;
					// The payload holds a timestamp and a distortion word, then 4-byte floats, so
					// a 32-byte payload gives 32/4 - 2 = 6 values.
					int valueCount = (payloadSize >> 2) - 2;
					Array.Resize(ref m_data, valueCount);
					m_timestamp = (uint)(*(int*)ptr);
					ptr += 4;
					m_distortion = (uint)(*(int*)ptr);
					int index = 0;
					if (0 < valueCount)
					{
						byte* valuePtr = ptr + 4;
						do
						{
							float rawValue = *(float*)valuePtr;
							// The first three values are multiplied by 10; the rest are stored as
							// read.
							m_data[index] = ((index >= 3) ? ((double)rawValue) : ((float)(rawValue * 10.0)));
							index++;
							valuePtr += 4;
						}
						while (index < valueCount);
					}
					_dataReceived = true;
					OnStateChangedDelegate onStateChangedDelegate = this.m_onStateChanged;
					if (onStateChangedDelegate != null)
					{
						onStateChangedDelegate(ChangeType.DataReceived);
					}
					offset = (uint)payloadSize + offset;
				}
				while (offset < dwSize);
			}
		}

		public unsafe Tracker()
		{
			native_pdi* ptr = (native_pdi*)Module1.@new(32u);
			bool initialized = false;
			try
			{
				// If initialization throws, the finally block frees the 32 bytes and the exception
				// propagates; a null allocation leaves m_pdi null.
				ptr = ((ptr != null) ? Module1.bl(ptr) : null);
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					Module1.delete(ptr);
				}
			}
			m_pdi = ptr;
			Thread thread = (m_thread = new Thread(this.thread_main));
			m_shutdown = false;
			thread.Start();
		}

		private void Shutdown()
		{
			m_shutdown = true;
			m_thread.Join();
		}

		public void Terminate()
		{
			m_shutdown = true;
			m_thread.Join();
		}

		public event OnStateChangedDelegate OnStateChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onStateChanged = m_onStateChanged + value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onStateChanged = m_onStateChanged - value;
			}
		}

		[SpecialName]
		protected void raise_OnStateChanged(ChangeType changeType)
		{
			// Copying the delegate first keeps a concurrent remove from clearing it between the
			// null check and the call.
			OnStateChangedDelegate onStateChangedDelegate = this.m_onStateChanged;
			if (onStateChangedDelegate != null)
			{
				onStateChangedDelegate(changeType);
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				m_shutdown = true;
				m_thread.Join();
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
	}
}
