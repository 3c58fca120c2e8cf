/*
 * An async lock built on a one-slot SemaphoreSlim. LockAsync returns a task whose disposable frees
 * the slot, so callers hold the lock until they dispose it. The same Releaser, cached in an
 * already completed task, is handed out on every acquire.
 */
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
	public sealed class AsyncLock
	{
		private readonly Task<System.IDisposable> m_releaser;
		private readonly System.Threading.SemaphoreSlim m_semaphore = new System.Threading.SemaphoreSlim(1, 1);

		public AsyncLock()
		{
			m_releaser = Task.FromResult((System.IDisposable)new Releaser(this));
		}

		public Task<System.IDisposable> LockAsync()
		{
			var wait = m_semaphore.WaitAsync();
			// When the wait finishes at once, the cached task is returned and nothing new is
			// allocated; otherwise a continuation hands back the same releaser once the slot
			// frees.
			return wait.IsCompleted ?
				m_releaser :
				wait.ContinueWith((_, state) => (System.IDisposable)state,
					m_releaser.Result, System.Threading.CancellationToken.None,
					TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
		}

		private sealed class Releaser : System.IDisposable
		{
			private readonly AsyncLock m_toRelease;

			internal Releaser(AsyncLock toRelease) 
			{ 
				m_toRelease = toRelease; 
			} 
			public void Dispose() 
			{ 
				m_toRelease.m_semaphore.Release(); 
			} 
		} 
	} 
}
