/*
 * Matches responses to waiting callers by request ID. SendAndWait registers an entry holding a
 * semaphore that starts at zero, runs the send callback, then blocks until Release stores the
 * matching response and signals it, or until the timeout. Abort signals every pending entry so
 * waiters wake early. The shared list is guarded by locking on itself.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace RobICI.NET.JsonRpc
{
	internal class RequestPool
	{
		private class request_info
		{
			public readonly int id;
			public Response rsp;
			public Semaphore sem;

			public request_info(int id)
			{
				this.id=id;
				this.rsp=null;
				this.sem=new Semaphore(0,1);
			}
		}

		private List<request_info> m_requests=new List<request_info>();

		public RequestPool()
		{
		}

		// this shuts down all the waiting SendAndWait() calls
		public void Abort()
		{
			lock (m_requests)
			{
				foreach (var info in m_requests)
				{
					info.sem.Release();
				}
			}
		}

		public bool Release(Response response)
		{
			if (response!=null)
			{
				lock (m_requests)
				{
					foreach (var info in m_requests)
					{
						// Only the first entry with a matching ID gets the response, so other
						// entries with the same ID keep waiting.
						if (info.id==response.Id)
						{
							info.rsp=response;
							info.sem.Release();
							return true;
						}
					}
				}
				Log.LogMessage("Release:Request","no request found for response ID:"+response.Id);
			}
			return false;
		}

		public Response SendAndWait(int id, Func<bool> sendFunc, TimeSpan timeout)
		{
			var info=new request_info(id);
			lock (m_requests)
			{
				m_requests.Add(info);
			}
			try
			{
				var ok=sendFunc.Invoke();
				if (ok)
				{
					// After Abort this returns true with rsp still null, so the caller receives
					// null just as on timeout.
					var status=info.sem.WaitOne(timeout);
					if (status)
						return info.rsp;
					else
						Log.LogMessage("SendAndWait:Response","timeout waiting for ID:"+id);
				}
				else
					Log.LogMessage("SendAndWait","failed sending ID:"+id);
			}
			finally
			{
				// The entry is removed whether the send fails, times out or throws.
				lock (m_requests)
				{
					m_requests.Remove(info);
				}
			}
			return null;
		}
	}
}
