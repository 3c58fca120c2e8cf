/*
 * Cached CONFIG node that builds its EIO child and passes ClearCache on to it.
 */
using System.ComponentModel;

namespace Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class ConfigNode : BrowserNode
	{
		private ConfigEIONode _eio;

		public ConfigNode(BrowserNode parent)
			: base("CONFIG", parent, true)
		{
			// Created after the base constructor has set this node's URL, which the cached child
			// reads at once.
			_eio = new ConfigEIONode(this);
		}

		public ConfigEIONode EIO
		{
			get
			{
				return _eio;
			}
		}

		public override void ClearCache()
		{
			base.ClearCache();
			_eio.ClearCache();
		}
	}
}
