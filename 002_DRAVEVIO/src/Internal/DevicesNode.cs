/*
 * Uncached browser node named DEVICES beneath a given parent.
 */
using System.ComponentModel;

namespace Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class DevicesNode : BrowserNode
	{
		public DevicesNode(BrowserNode parent)
			: base("DEVICES", parent)
		{
		}
	}
}
