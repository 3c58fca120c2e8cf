/*
 * Uncached browser node named RAPID beneath a given parent.
 */
using System.ComponentModel;

namespace Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class RapidNode : BrowserNode
	{
		public RapidNode(BrowserNode parent)
			: base("RAPID", parent)
		{
		}
	}
}
