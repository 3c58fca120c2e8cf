/*
 * Cached EIO node that builds fixed unit and signal child nodes and clears their caches along with
 * its own.
 */
using System.ComponentModel;

namespace Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class ConfigEIONode : BrowserNode
	{
		private ConfigEIOUnitNode _unit;
		private ConfigEIOSignalNode _signal;

		public ConfigEIONode(BrowserNode parent)
			: base("EIO", parent, true)
		{
			_unit = new ConfigEIOUnitNode(this);
			_signal = new ConfigEIOSignalNode(this);
		}

		public ConfigEIOSignalNode Signal
		{
			get
			{
				return _signal;
			}
		}

		public ConfigEIOUnitNode Unit
		{
			get
			{
				return _unit;
			}
		}

		/// <summary>
		/// Those children sit in fields, not in the browsed child array, so base.ClearCache alone
		/// would not reach them.
		/// </summary>
		public override void ClearCache()
		{
			base.ClearCache();
			_unit.ClearCache();
			_signal.ClearCache();
		}
	}
}
