using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS
{
    /// <summary>
    /// The delegate for curve change events
    /// </summary>
    /// <param name="curve">The curve that changed</param>
    public delegate void CurveChangedDelegate(ICurve curve);

    /// <summary>
    /// Represents a curve of a device
    /// </summary>
    public interface ICurve
    {
        /// <summary>
        /// Event that is triggered when the curve changes
        /// </summary>
        event CurveChangedDelegate CurveChanged;

        /// <summary>
        /// The name of the curve
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The dynamic points of the curve
        /// </summary>
        IList<float> DynPoints { get; }

        /// <summary>
        /// The calibration points of the curve
        /// </summary>
        IList<float> CalPoints { get; }

        /// <summary>
        /// The maximum x value of the curve
        /// </summary>
        float MaxX { get; }

        /// <summary>
        /// The minimum x value of the curve
        /// </summary>
        float MinX { get; }

        /// <summary>
        /// The step between the points of the curve
        /// </summary>
        float Step { get; }
    }
}
