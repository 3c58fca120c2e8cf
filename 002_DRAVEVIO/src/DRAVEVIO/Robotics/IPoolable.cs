/*
 * Pooled objects attach to and detach from a pool and a target.
 */
using System;

namespace DRAVEVIO.Robotics
{
	public interface IPoolable<TBindArg> : IDisposable
	{
		void BindPool(IRecycle pool);
		void Bind(TBindArg target);
		void Unbind();
		void UnbindPool();
	}
}
