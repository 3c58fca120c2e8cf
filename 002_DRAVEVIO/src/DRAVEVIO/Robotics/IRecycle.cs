/*
 * Takes objects handed back for reuse. IObjectPool extends this contract.
 */
namespace DRAVEVIO.Robotics
{
	public interface IRecycle
	{
		void Recycle(object obj);
	}
}
