// Stand-in for the tracker's native polling thread (thread_main of the C++/CLI class, which reads
// the Polhemus PDI serial tracker, a device not served here). With no tracker on any port it
// reads nothing and only waits until Terminate or Dispose asks it to end.
namespace Obreria
{
	using global::System.Threading;

	public partial class Tracker
	{
		private void thread_main()
		{
			while (!m_shutdown)
			{
				Thread.Sleep(50);
			}
		}
	}
}
