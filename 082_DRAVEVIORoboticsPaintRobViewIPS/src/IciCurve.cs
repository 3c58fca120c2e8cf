using System.Collections.Generic;
using ici.ips;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
    /// <summary>
    /// The curve of an ICI device from a pair of XY curves: the X curve gives the calibration
    /// points and the range, the Y curve the dynamic points.
    /// </summary>
    internal class IciCurve : Curve
    {
        private readonly XYCurve _xCurve;
        private readonly XYCurve _yCurve;

        public IciCurve(XYCurve xCurve, XYCurve yCurve)
        {
            _xCurve = xCurve;
            _yCurve = yCurve;
        }

        protected override void Subscribe()
        {
            XYCurve.CurveChanged += XYCurve_CurveChanged;
        }

        protected override void UnSubscribe()
        {
            XYCurve.CurveChanged -= XYCurve_CurveChanged;
        }

        private void XYCurve_CurveChanged(XYCurve curve)
        {
            if (curve == _xCurve || curve == _yCurve)
                FireCurveChanged();
        }

        public override string Name
        {
            get { return _xCurve._owner.Name; }
        }

        public override IList<float> CalPoints
        {
            get { return _xCurve.Points; }
        }

        public override IList<float> DynPoints
        {
            get { return _yCurve.Points; }
        }

        public override float MaxX
        {
            get { return _xCurve.MaxX; }
        }

        public override float MinX
        {
            get { return _xCurve.MinX; }
        }

        public override float Step
        {
            get { return _xCurve.Step; }
        }
    }
}
