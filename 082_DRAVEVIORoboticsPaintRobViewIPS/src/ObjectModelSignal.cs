using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
    /// <summary>
    /// Exposes a signal of the IPS object model (IPS.Base, the command console) as a signal of the
    /// IPS. The console gives no bulk changes, so each change goes to bulk listeners alone.
    /// </summary>
    internal class ObjectModelSignal : IPSSignal
    {
        private readonly DRAVEVIO.Robotics.Paint.IPS.Base.Signal _signal;
        private bool _bulk;

        public ObjectModelSignal(IPS ips, ObjectModelDevice owner, DRAVEVIO.Robotics.Paint.IPS.Base.Signal signal)
            : base(ips, owner, signal.Name)
        {
            _signal = signal;
        }

        public override string Unit
        {
            get { return _signal.Unit; }
        }

        public override Type UnitType
        {
            get { return _signal.GetUnitType(); }
        }

        public override object Value
        {
            get { return _signal.Value; }
            set { _signal.Value = value; }
        }

        private void _signal_ValueChanged(DRAVEVIO.Robotics.Paint.IPS.Base.Signal sender)
        {
            _value = sender.Value;
            FireValueChanged();
            if (_bulk)
                FireValueBulkChanged(new[] { new DataChange(DateTime.Now, _value) });
        }

        protected override void Subscribe()
        {
            _signal.ValueChanged += _signal_ValueChanged;
        }

        protected override void UnSubscribe()
        {
            _signal.ValueChanged -= _signal_ValueChanged;
        }

        protected override void SubscribeBulk()
        {
            _bulk = true;
            _signal.ValueChanged += _signal_ValueChanged;
        }

        protected override void UnSubscribeBulk()
        {
            _bulk = false;
            _signal.ValueChanged -= _signal_ValueChanged;
        }
    }
}
