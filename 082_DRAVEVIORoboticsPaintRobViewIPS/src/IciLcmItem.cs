/*
 * Adapts an ici.ips.LcmItem to the plugin's ILcmItem interface, passing each read-only property
 * and the ReadValue and Reset calls straight through to the wrapped item. NodeName is the one
 * value kept here rather than read from the item; the constructor sets it, and it can be
 * reassigned later.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;


namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
    public class IciLcmItem : ILcmItem
    {
        private ici.ips.LcmItem _item;

        public IciLcmItem(ici.ips.LcmItem item, string nodeName)
        {
            this.NodeName = nodeName;
            this._item = item;
        }

        /// <summary>
        /// Gives code in this assembly the underlying item, for calls the interface does not
        /// expose.
        /// </summary>
        internal ici.ips.LcmItem LcmItem
        {
            get { return _item; }
        }

        #region ILcmItem Members

        public string NodeName
        {
            get;
            set;
        }

        public string DeviceName
        {
            get { return this._item.DeviceName; }
        }

        public uint SignalNumber
        {
            get { return this._item.SignalNumber; }
        }

        public string Mode
        {
            get { return this._item.Mode; }
        }

        public string Variant
        {
            get { return this._item.Variant; }
        }

        public double Limit
        {
            get { return this._item.Limit; }
        }

        public string Unit
        {
            get { return this._item.Unit; }
        }

        public string SignalName
        {
            get { return this._item.SignalName; }
        }

        public double ReadValue()
        {
            double retval = 0;
            // The value comes back through the out parameter; the 0 it starts with is only a
            // definite-assignment default.
            this._item.ReadValue(out retval);
            return retval;
        }

        public void Reset()
        {
            this._item.Reset();
        }
        #endregion
    }
}
