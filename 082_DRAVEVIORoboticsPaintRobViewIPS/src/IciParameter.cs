using System;
using DRAVEVIO.Robotics.Paint.Logging;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
    /// <summary>
    /// Exposes an ici.ips.Parameter as a parameter of the IPS.
    /// </summary>
    internal class IciParameter : Parameter
    {
        private readonly ici.ips.Parameter _parameter;

        public IciParameter(IPS ips, ici.ips.Parameter parameter)
            : base(ips, parameter.Name)
        {
            _parameter = parameter;
        }

        public override object Min
        {
            get { return _parameter.Info != null ? _parameter.Info.MinValue : null; }
        }

        public override object Max
        {
            get { return _parameter.Info != null ? _parameter.Info.MaxValue : null; }
        }

        public override string DeviceName
        {
            get { return _parameter.Owner.Name; }
        }

        /// <summary>
        /// The node number of the device's host ("NodeN"), -1 when it has none.
        /// </summary>
        public override int MacID
        {
            get { return _parameter.Owner.HostNode.NodeId ?? -1; }
        }

        public override string Unit
        {
            get { return _parameter.Unit; }
        }

        public override Type UnitType
        {
            get { return _parameter.UnitType; }
        }

        public override DateTime? Timestamp
        {
            get { return _parameter.TimeStamp; }
        }

        public override TimeSpan? Age
        {
            get { return _parameter.Age; }
        }

        public override object Value
        {
            get { return _parameter.Value; }
            set
            {
                // Like IciSignal, a refused write is logged and the value stays as the node has it.
                try
                {
                    _parameter.Value = value;
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }
        }

        private void _parameter_ValueChanged(ici.ips.SignalBase sender)
        {
            _value = _parameter.Value;
            FireValueChanged();
        }

        protected override void Subscribe()
        {
            _parameter.ValueChanged += _parameter_ValueChanged;
        }

        protected override void UnSubscribe()
        {
            _parameter.ValueChanged -= _parameter_ValueChanged;
        }
    }
}
