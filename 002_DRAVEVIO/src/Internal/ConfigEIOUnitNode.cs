/*
 * Cached browser node named EIO_UNIT placed beneath a given parent.
 */
using System.ComponentModel;

namespace Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class ConfigEIOUnitNode : BrowserNode
	{
		public ConfigEIOUnitNode(BrowserNode parent)
			: base("EIO_UNIT", parent, true)
		{
		}
	}
}
