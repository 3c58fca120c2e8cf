/*
 * Uncached "STREAMS" node; every child request queries the controller again.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal class StreamsNode : BrowserNode
	{
		public StreamsNode(BrowserNode parent) : base("STREAMS", parent)
		{
		}
	}
}
