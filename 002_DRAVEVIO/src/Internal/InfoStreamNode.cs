/*
 * Uncached browser node named INFOSTREAM beneath a given parent.
 */
using System.ComponentModel;

namespace Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class InfoStreamNode : BrowserNode
	{
		public InfoStreamNode(BrowserNode parent)
			: base("INFOSTREAM", parent)
		{
		}
	}
}
