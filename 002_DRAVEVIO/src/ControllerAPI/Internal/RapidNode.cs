/*
 * Uncached "RAPID" node whose children are fetched anew on each request.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal class RapidNode : BrowserNode
	{
		public RapidNode(BrowserNode parent) : base("RAPID", parent)
		{
		}
	}
}
