using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
    /// <summary>
    /// The curve of a device: calibration and dynamic points over one X range. The wrapped curve
    /// is watched only while CurveChanged has listeners.
    /// </summary>
    public abstract class Curve : ICurve
    {
        private CurveChangedDelegate _curveChanged;
        private readonly object _eventLock = new object();

        public event CurveChangedDelegate CurveChanged
        {
            add
            {
                lock (_eventLock)
                {
                    bool first = _curveChanged == null;
                    _curveChanged += value;
                    if (first)
                        Subscribe();
                }
            }
            remove
            {
                lock (_eventLock)
                {
                    _curveChanged -= value;
                    if (_curveChanged == null)
                        UnSubscribe();
                }
            }
        }

        protected abstract void Subscribe();

        protected abstract void UnSubscribe();

        public abstract string Name { get; }

        public abstract IList<float> DynPoints { get; }

        public abstract IList<float> CalPoints { get; }

        public abstract float MaxX { get; }

        public abstract float MinX { get; }

        public abstract float Step { get; }

        protected void FireCurveChanged()
        {
            CurveChangedDelegate handler = _curveChanged;
            if (handler != null)
                handler(this);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
