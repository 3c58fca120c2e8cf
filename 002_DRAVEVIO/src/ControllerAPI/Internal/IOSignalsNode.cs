/*
 * Cached "IOSIGNALS" node whose URL is fixed at construction and whose children are kept weakly.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal class IOSignalsNode : BrowserNode
	{
		public IOSignalsNode(BrowserNode parent) : base("IOSIGNALS", parent, true)
		{
		}
	}
}
