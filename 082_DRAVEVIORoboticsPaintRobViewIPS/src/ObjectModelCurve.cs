using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
    /// <summary>
    /// Exposes the curve of an IPS object model device (IPS.Base) as the curve of the device.
    /// </summary>
    internal class ObjectModelCurve : Curve
    {
        private readonly DRAVEVIO.Robotics.Paint.IPS.Base.Curve _curve;

        public ObjectModelCurve(DRAVEVIO.Robotics.Paint.IPS.Base.Curve curve)
        {
            _curve = curve;
        }

        private void _curve_CurveChanged(DRAVEVIO.Robotics.Paint.IPS.Base.Curve sender)
        {
            FireCurveChanged();
        }

        protected override void Subscribe()
        {
            _curve.CurveChanged += _curve_CurveChanged;
        }

        protected override void UnSubscribe()
        {
            _curve.CurveChanged -= _curve_CurveChanged;
        }

        public override string Name
        {
            get { return _curve.IPSDevice.Name; }
        }

        public override IList<float> CalPoints
        {
            get { return _curve.CalPoints; }
        }

        public override IList<float> DynPoints
        {
            get { return _curve.DynPoints; }
        }

        public override float MaxX
        {
            get { return _curve.MaxX; }
        }

        public override float MinX
        {
            get { return _curve.MinX; }
        }

        public override float Step
        {
            get { return _curve.Step; }
        }
    }
}
