/*
 * Uncached "INFOSTREAM" node; every child request queries the controller again.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal class InfoStreamNode : BrowserNode
	{
		public InfoStreamNode(BrowserNode parent) : base("INFOSTREAM", parent)
		{
		}
	}
}
