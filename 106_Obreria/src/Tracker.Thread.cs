// The tracker's polling thread (thread_main of the C++/CLI class): connects to the tracker on the
// chosen COM port, reads its records and hands each buffer to receive_data until Terminate or
// Dispose asks it to end. The device calls are the native library's (stubs/PdiNative).
namespace Obreria
{
	using global::System.Threading;

	public partial class Tracker
	{
		private unsafe void thread_main()
		{
			byte[] buffer = new byte[1024];
			bool connected = false;
			while (!m_shutdown)
			{
				if (!Connected && !Module1.connect(m_pdi))
				{
					if (connected)
					{
						connected = false;
						raise_OnStateChanged(ChangeType.ConnectionChanged);
					}
					Thread.Sleep(500);
					continue;
				}
				if (!connected)
				{
					connected = true;
					raise_OnStateChanged(ChangeType.ConnectionChanged);
				}
				fixed (byte* pBuf = buffer)
				{
					uint size = Module1.read(m_pdi, pBuf, (uint)buffer.Length);
					if (size > 0)
					{
						receive_data(pBuf, size);
					}
				}
				Thread.Sleep(50);
			}
			Module1.disconnect(m_pdi);
		}
	}
}
