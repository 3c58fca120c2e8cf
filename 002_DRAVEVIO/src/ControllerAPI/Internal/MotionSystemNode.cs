/*
 * Uncached "MOTIONSYSTEM" node whose children are fetched anew on each request.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal class MotionSystemNode : BrowserNode
	{
		public MotionSystemNode(BrowserNode parent) : base("MOTIONSYSTEM", parent)
		{
		}
	}
}
