using System;

namespace DRAVEVIO.Robotics
{
	/// <summary>
	/// Delegate used by IObjectPool to create new objects when is needed.
	/// </summary>
	/// <typeparam name="TObject">Type of the resulting object.</typeparam>
	/// <typeparam name="TBindArg">Extra argument needed by the pool to fully manipulate the object.</typeparam>
	/// <param name="target">Extra argument.</param>
	public delegate TObject PoolFactory<TObject, TBindArg>(TBindArg target);

	/// <summary>
	/// A pool creates objects through a registered factory when none is free, and takes them back
	/// through Recycle.
	/// </summary>
	public interface IObjectPool<TObject, TBindArg> : IDisposable, IRecycle
	{
		TObject GetObject(TBindArg target);
		void RegisterFactory(PoolFactory<TObject, TBindArg> factory);
	}
}
