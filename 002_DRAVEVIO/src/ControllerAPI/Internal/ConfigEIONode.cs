/*
 * Cached "EIO" node that owns cached "EIO_UNIT" and "EIO_SIGNAL" children and passes ClearCache on
 * to both, since neither is part of its fetched child array.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal class ConfigEIONode : BrowserNode
	{
		private ConfigEIOUnitNode _unit;
		private ConfigEIOSignalNode _signal;

		public ConfigEIONode(BrowserNode parent) : base("EIO", parent, true)
		{
			// Created after the base constructor has fixed this node's URL, which both children
			// read while building their own.
			this._unit = new ConfigEIOUnitNode(this);
			this._signal = new ConfigEIOSignalNode(this);
		}

		public ConfigEIOSignalNode Signal
		{
			get
			{
				return this._signal;
			}
		}

		public ConfigEIOUnitNode Unit
		{
			get
			{
				return this._unit;
			}
		}
        public override void ClearCache()
        {
			base.ClearCache();
			this._unit.ClearCache();
			this._signal.ClearCache();
        }
    }
}
